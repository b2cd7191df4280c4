/*
 * Decides which meter-reading plans are due right now, and stores, changes and deletes those plans
 * in the database. getStruJihua loads every row of 抄表_计划 into StruMeterSetTime values. isJihua
 * then takes that array by reference and handles each plan in turn: getTimestru expands the plan's
 * comma lists into StruTime slots, the slots are compared with the current clock, and the result
 * is written into that element's bzhi field. saveStruJihua and delStruJihua write plans back
 * through dataConection.Data and keep the plan name in 抄表_计划任务电表 in step with 抄表_计划.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Collections;
using C1.Win;
using C1.Win.C1FlexGrid;

namespace Autometer
{
    #region 抄表计划结构体
    /// <summary>
    /// One plan row. day and time hold comma-separated lists that are read in parallel by index,
    /// and sum is the number of slots getTimestru builds from them. bzhi is written only by isJihua
    /// and is not stored by saveStruJihua.
    /// </summary>
    public struct StruMeterSetTime
    {
        public String jihuaName;//计划名称
        public String fanshi;//天月周
        public int sum;//次数
        public String day;//天
        public String time;//时间
        public bool bzhi;//是否到时，停止标志
        /// <summary>
        /// Database key of the row; the update branch of saveStruJihua selects its row by this
        /// value, while delStruJihua selects by plan name.
        /// </summary>
        public int id;
    }
    /// <summary>
    /// A single trigger slot; in isJihua an empty string in month, week, day or time matches any
    /// value of that field.
    /// </summary>
    public struct StruTime
    {
        public String month;//月
        public String week;//周
        public String day;//天
        public String time;//时
        public String hour;//分
        public String second;//秒
    }
    #endregion 

    struct struFPGtime
    {
        public string lx;
        public string sttime;
        public string edtime;
        public int sx;
        public string sttimea;
        public string edtimea;
        public string stNum;
        public string edNum;
        public float num;
        public float hours;
    }

    public struct struMeter
    {
        public string meterName;
        public string meterNumber;
        public string bumen;
        public float currentNum;
    }

    class Cmeter
    {
        /// <summary>
        /// A plan is due when at least one of its slots matches the current moment. Month and day
        /// are compared as numbers, so "05" matches 5. Week is compared as text against the
        /// DayOfWeek number, where Sunday is "0". Time is compared as text against the first five
        /// characters of TimeOfDay, so 08:05:30.12 gives "08:05" and stored times must be two-digit
        /// HH:mm.
        /// </summary>
        public void isJihua(ref StruMeterSetTime[] x)
        {
            StruTime t;
            DateTime dt=DateTime.Now;
            StruTime[] ts;
            t.month = dt.Month.ToString();
            t.day = dt.Day.ToString();
            t.time = dt.TimeOfDay.ToString();
            t.week = Convert.ToInt16(dt.DayOfWeek).ToString();
            t.time = t.time.Substring(0, 5);

            bool bz;
            for (int i = 0; i < x.Length; i++)
            {
                ts=getTimestru(x[i]);
                bz = false;
                for (int j = 0; j < ts.Length; j++)
                {
                    bool bz1 = true;
                    if (ts[j].month!="" && Convert.ToInt16(ts[j].month) != Convert.ToInt16(t.month))
                    {
                        bz1 = false;
                    }
                    if (ts[j].week != "" && ts[j].week != t.week)
                    {
                        bz1 = false;
                    }
                    if (ts[j].day != "" && Convert.ToInt16(ts[j].day) != Convert.ToInt16(t.day))
                    {
                        bz1 = false;
                    }
                    if (ts[j].time != "" && ts[j].time != t.time)
                    {
                        bz1 = false;
                    }
                    if (bz1)
                    {
                        bz = true;
                    }
                }

                // For the minute mode the slot result is discarded and time is read as an interval
                // in minutes. At 10:30 there are 630 whole minutes since midnight, and with time
                // "15" the remainder is 0, so the plan is due for that whole minute. A time of "0"
                // makes the modulo throw DivideByZeroException.
                if (x[i].fanshi == "分钟")
                {
                    dt = dt.AddMilliseconds(-dt.Millisecond);
                    TimeSpan ts1 = dt - dt.Date;
                    int minutes = (int)Math.Floor(ts1.TotalMinutes);
                    int shenyu = minutes % Convert.ToInt16(x[i].time);
                    bz = false;
                    if (shenyu == 0)
                    {
                        bz = true;
                    }

                }
                if (bz)
                {
                    x[i].bzhi = true;
                }
                else
                {
                    x[i].bzhi = false;
                }
            }
        }

        /// <summary>
        /// Builds x.sum slots according to the mode: 月 fills day and time, 周 fills week and time,
        /// and 天 fills only time. For example, a 天 plan with time "08:00,20:00" and sum 2 matches
        /// at those two times every day. The lists must have at least as many entries as the loop
        /// reads, or indexing throws IndexOutOfRangeException; an unrecognised mode returns slots
        /// whose fields are all null.
        /// </summary>
        private StruTime[] getTimestru(StruMeterSetTime x)
        {
            string[] day;
            string[] time;
            StruTime[] ts=new StruTime[x.sum];
            if (x.fanshi == "月")
            {
                day = x.day.Split(',');
                time = x.time.Split(',');
                for (int i = 0; i < day.Length; i++)
                {
                    ts[i].month = "";
                    ts[i].week = "";
                    ts[i].day = day[i];
                    ts[i].time = time[i];
                }
            }
            if (x.fanshi == "周")
            {
                string[] week;
                week = x.day.Split(',');
                time =x.time.Split(',');
                for (int i = 0; i < x.sum; i++)
                {
                    ts[i].month = "";
                    ts[i].week = week[i];
                    ts[i].day = "";
                    ts[i].time = time[i];
                }
            }
            if (x.fanshi == "天")
            {
                time = x.time.Split(',');
                for (int i = 0; i < x.sum; i++)
                {
                    ts[i].month = "";
                    ts[i].week = "";
                    ts[i].day = "";
                    ts[i].time = time[i];
                }
            }
            // Minute plans get one slot with every field empty, which matches any moment; isJihua
            // then replaces that result with its interval test.
            if (x.fanshi == "分钟")
            {
                ts = new StruTime[1];
                ts[0].month = "";
                ts[0].week = "";
                ts[0].day = "";
                ts[0].time = "";
            }
            return ts;
        }

        /// <summary>
        /// Reads every plan row into a new array, one element per row in query order; an empty
        /// table gives an empty array. 次数 and id go through Convert.ToInt16, which throws on DBNull
        /// or on values outside the Int16 range.
        /// </summary>
        public StruMeterSetTime[] getStruJihua()
        {
            StruMeterSetTime[] x;
            DataTable dt;
            string sql = "select * from 抄表_计划 ";
            dt = dataConection.Data.GetDataTable(sql);
            x = new StruMeterSetTime[dt.Rows.Count];
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                x[i].jihuaName = dt.Rows[i]["计划名称"].ToString();
                x[i].fanshi = dt.Rows[i]["方式"].ToString();
                x[i].sum = Convert.ToInt16(dt.Rows[i]["次数"]);
                x[i].day = dt.Rows[i]["天"].ToString();
                x[i].time = dt.Rows[i]["时间"].ToString();
                x[i].id = Convert.ToInt16(dt.Rows[i]["id"]);

            }
            return x;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal; null becomes
        /// an empty string.
        /// </summary>
        private static string sqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// When lx is "修改", the row with x.id is updated and rows in 抄表_计划任务电表 are renamed from the
        /// old name jihuaName to x.jihuaName, with both statements passed together to
        /// ExecuteNoneQueryMulti. Any other lx inserts a new plan row with no id column given.
        /// </summary>
        public void saveStruJihua(StruMeterSetTime x, string lx, string jihuaName)
        {
            string sql;
            ArrayList sqls = new ArrayList();
            if (lx == "修改")
            {
                sql = "update 抄表_计划 set  计划名称='" + sqlText(x.jihuaName) + "',方式='" + sqlText(x.fanshi) + "',次数='" + x.sum.ToString() +
                                                 "', 天='" + sqlText(x.day) + "',时间='" + sqlText(x.time) + "'  where id=" + x.id + "";
                sqls.Add(sql);
                sql = "update 抄表_计划任务电表 set 计划名称='" + sqlText(x.jihuaName) + "' where 计划名称='" + sqlText(jihuaName) + "'";
                sqls.Add(sql);
            }
            else
            {
                sql = "insert into 抄表_计划 (计划名称,方式,次数,天,时间) values('" + sqlText(x.jihuaName) + "','" + sqlText(x.fanshi) + "','" + x.sum.ToString() +
                                                "','" + sqlText(x.day) + "','" + sqlText(x.time) + "')";
                sqls.Add(sql);
            }


            dataConection.Data.ExecuteNoneQueryMulti(sqls);
        }

        /// <summary>
        /// Removes the plan and its rows in 抄表_计划任务电表 with two separate calls, unlike the batched
        /// update; every plan sharing that name is deleted.
        /// </summary>
        public void delStruJihua(string x)
        {
            string  sql = "delete from 抄表_计划  where 计划名称 =" + "'"+sqlText(x) +"'";
            dataConection.Data.ExecuteNoneQuery(sql);
            sql = "delete from 抄表_计划任务电表  where 计划名称 =" + "'" + sqlText(x) + "'";
            dataConection.Data.ExecuteNoneQuery(sql);
        }

    }


}
