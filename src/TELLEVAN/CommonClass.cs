/*
 * Grid and date helpers. One writes running row numbers into a grid's first fixed column. The
 * others turn today, a yyyy-MM month or a yyyy-MM-dd day into the first and last moment of that
 * period.
 */
using System;
using System.Globalization;
using C1.Win.C1FlexGrid;

namespace TELLEVAN.CommonClass
{
    public class Common
    {
        /// <summary>
        /// 在固定列中写入行号
        /// </summary>
        public void addSequenceC1(C1FlexGrid grid)
        {
            // Without a fixed column, column 0 holds data and would be overwritten.
            if (grid.Cols.Fixed == 0)
            {
                return;
            }
            for (int i = grid.Rows.Fixed; i < grid.Rows.Count; i++)
            {
                // Numbering starts at 1 on the first non-fixed row: with one fixed row, row 1 gets
                // 1 and row 2 gets 2.
                grid.Rows[i][0] = i - grid.Rows.Fixed + 1;
            }
        }
    }

    /// <summary>
    /// 查询时间范围
    /// </summary>
    public class ModCommon
    {
        /// <summary>
        /// 按时间段查询的默认起始时间：当天零点
        /// </summary>
        public static DateTime ShouldShowMachiningBeginDate
        {
            get { return DateTime.Today; }
        }

        /// <summary>
        /// 按时间段查询的默认结束时间：当天最后一分钟
        /// </summary>
        public static DateTime ShouldShowMachiningEndDate
        {
            // Midnight of the next day minus one minute is 23:59:00, so a time such as 23:59:30
            // falls after this end.
            get { return DateTime.Today.AddDays(1).AddMinutes(-1); }
        }

        /// <summary>
        /// 月的第一天零点，月份格式 yyyy-MM
        /// </summary>
        public static DateTime get_SingleMonthFinanceBeginDate(string month)
        {
            // Gives the first day at 00:00. Any text not exactly in yyyy-MM form makes ParseExact
            // throw a FormatException.
            return DateTime.ParseExact(month, "yyyy-MM", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 月的最后一秒
        /// </summary>
        public static DateTime get_SingleMonthFinanceEndDate(string month)
        {
            // Next month's first day minus one second is 23:59:59 on the last day, so AddMonths
            // takes care of month lengths and leap years.
            return get_SingleMonthFinanceBeginDate(month).AddMonths(1).AddSeconds(-1);
        }

        /// <summary>
        /// 日的零点，日期格式 yyyy-MM-dd
        /// </summary>
        public static DateTime get_SingleDayFinanceBeginDate(string day)
        {
            return DateTime.ParseExact(day, "yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 日的最后一秒
        /// </summary>
        public static DateTime get_SingleDayFinanceEndDate(string day)
        {
            // The next day's midnight minus one second gives 23:59:59 of the given day.
            return get_SingleDayFinanceBeginDate(day).AddDays(1).AddSeconds(-1);
        }
    }
}
