/*
 * Keeps a set of struFPGtime time slots (a type label, start and end "H:m" strings, an order
 * number and an hour count), sorts them by start time, stores them in and reloads them from
 * 抄表_峰平谷时段设置 through dataConection.Data, and merges their boundaries into one comma list saved as
 * the plan row '峰平谷抄表计划' of 抄表_计划. createTimeArray relies on that plan row: it expands the
 * boundary list over a date range into one slot per boundary pair per day, labels each slot from
 * the stored slots, and takes meter readings at each slot's start and end from 抄表_数据. FPGtj then
 * totals those reading differences by label. Without a plan row, createTimeArray returns an empty
 * array.
 */
using System;

namespace Autometer
{
    class CFpg
    {
        /// <summary>
        /// Sorts x in place by start hour, then start minute, both compared as integers, so "9:30"
        /// sorts before "12:0" even though it is larger as text. Equal start times are never
        /// swapped, so they keep their relative order. Every sttime needs a ':' and numeric parts,
        /// or timeAnlyse or Convert.ToInt16 throws.
        /// </summary>
        public void FPGsort(struFPGtime[] x)
        {
            struFPGtime temp;
            int i, j;
            // h and m hold the parts of the left neighbour's start, hx and mx those of the right
            // neighbour.
            String h = "", m = "", hx = "", mx = "";
            //按起始时间冒泡排序
            for (i = x.Length; i > 1; i--)
            {
                for (j = 1; j < i; j++)
                {
                    timeAnlyse(x[j - 1].sttime, ref h, ref m);
                    timeAnlyse(x[j].sttime, ref hx, ref mx);
                    bool tp = false;
                    // Example: "15:0" against "9:30" compares 15 with 9, so the pair is swapped;
                    // "9:45" against "9:30" ties on hours and swaps on minutes, 45 > 30.
                    if ((Convert.ToInt16(h) > Convert.ToInt16(hx)))
                    {
                        tp = true;
                    }
                    else if (Convert.ToInt16(h) == Convert.ToInt16(hx))
                    {
                        if (Convert.ToInt16(m) > Convert.ToInt16(mx))
                        {
                            tp = true;
                        }
                    }
                    if (tp)
                    {//前值大于后值交换
                        temp = x[j];
                        x[j] = x[j - 1];
                        x[j - 1] = temp;
                    }
                }
            }
            //顺序号
            for (i = 0; i < x.Length; i++)
            {
                // sx is rewritten to each entry's sorted index, and FPGsave writes it to the 顺序
                // column.
                x[i].sx = i;
            }

        }


        public bool FPGanlyse(struFPGtime[] x)
        {
            return false;
        }

        /// <summary>
        /// 对是否有空时段没有检测
        /// </summary>
        public void FPGsave(struFPGtime[] x)
        {
            // Replaces the whole table: one statement deletes every row, then each element is
            // inserted by its own statement in array order, so a failure partway through leaves
            // only the rows inserted before it. Single quotes in the text fields are doubled so
            // they stay inside the SQL literals; sx goes in unquoted as a number.
            String sql;
            sql = "delete from 抄表_峰平谷时段设置";
            dataConection.Data.ExecuteNoneQuery(sql);
            for (int i = 0; i < x.Length; i++)
            {

                sql = "insert into 抄表_峰平谷时段设置 " +
                    "(时间类型,起始时间,结束时间,顺序) " +
                    " values('" + (x[i].lx + "").Replace("'", "''") + "','" + (x[i].sttime + "").Replace("'", "''") + "','" + (x[i].edtime + "").Replace("'", "''") + "'," + x[i].sx + ")";
                dataConection.Data.ExecuteNoneQuery(sql);
            }
        }

        /// <summary>
        /// 只有当有数据的时候才会返回数据库中的数据，不然返回的是空值
        /// </summary>
        public struFPGtime[] FPGread()
        {
            // Builds one entry per row. When the table has no rows it returns a one-element array
            // whose strings are null and whose hours are 0, so callers get Length 1, not 0.
            string sql;
            sql = "select * from 抄表_峰平谷时段设置";
            struFPGtime[] x;
            System.Data.DataTable dt = dataConection.Data.GetDataTable(sql);
            if (dt.Rows.Count > 0)
            {
                x = new struFPGtime[dt.Rows.Count];
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    x[i].lx = dt.Rows[i]["时间类型"].ToString();
                    x[i].sttime = dt.Rows[i]["起始时间"].ToString();
                    x[i].edtime = dt.Rows[i]["结束时间"].ToString();
                    // An end of "00:00" means the slot runs up to midnight. Example: start 22:00,
                    // end 00:00 gives start minus end = 22 hours, and 24 - 22 = 2.
                    if (x[i].edtime == "00:00")
                    {
                        TimeSpan times = Convert.ToDateTime(dt.Rows[i]["起始时间"]) - Convert.ToDateTime(dt.Rows[i]["结束时间"]);
                        x[i].hours = 24 - (float)times.TotalHours;
                    }
                    else
                    {
                        // Example: end 12:00 minus start 9:30 gives 2.5 hours. Any other end
                        // earlier than its start gives negative hours.
                        TimeSpan times = Convert.ToDateTime(dt.Rows[i]["结束时间"]) - Convert.ToDateTime(dt.Rows[i]["起始时间"]);
                        x[i].hours = (float)times.TotalHours;
                    }

                }
                return x;
            }
            x = new struFPGtime[1];
            return x;
        }

        /// <summary>
        /// 生成一个总的时段信息不重复，排顺序
        /// </summary>
        public string FPGgenralTimeStr(struFPGtime[] x)
        {
            // Sorts x in place (sx is renumbered too), so the caller's array is reordered.
            FPGsort(x);
            int i;
            string str = "";
            for (i = 0; i < x.Length; i++)
            {
                string sttime = x[i].sttime;
                string edtime = x[i].edtime;
                if (str != "")
                {
                    str = str + "," + sttime + "," + edtime;
                }
                else
                {
                    str = sttime + "," + edtime;
                }
            }
            string temp;
            string[] times;
            temp = "";
            // Example: slots 9:30–12:0 and 12:0–15:0 join to "9:30,12:0,12:0,15:0", which splits
            // into four items.
            times = str.Split(new Char[] { ',' });
            for (i = 0; i < times.Length; i++)
            {
                // temp is the last value kept, and blanked items do not update it, so only a value
                // equal to the kept value just before it is dropped. A repeat further back stays.
                if ((temp != "") && (temp == times[i]))
                {
                    times[i] = "";
                }
                if (times[i] != "")
                {
                    temp = times[i];
                }
            }
            // Rejoins the kept items. In the example the result is "9:30,12:0,15:0".
            str = "";
            for (i = 0; i < times.Length; i++)
            {
                if (times[i] != "")
                {
                    if (str == "")
                    {
                        str = times[i];
                    }
                    else
                    {
                        str = str + "," + times[i];
                    }
                }
            }
            return str;
        }
        /// <summary>
        /// 对时间的小时和分钟进行分解
        /// </summary>
        public void timeAnlyse(string x, ref string h, ref string m)
        {
            // Returns the parts before and after the first ':'; anything after a second ':' is
            // ignored, and a string without ':' throws IndexOutOfRangeException at tx[1].
            string[] tx;
            tx = x.Split(new Char[] { ':' });
            h = tx[0];
            m = tx[1];

        }

        /// <summary>
        /// 把设置好的抄表计划保存到抄表计划中去
        /// </summary>
        public void saveFPGjh()
        {
            string timeStr;
            struFPGtime[] fpch;
            // An empty table yields one entry with null times, which FPGgenralTimeStr turns into
            // "", so the plan row gets 时间 '' and 次数 1.
            fpch = FPGread();
            FPGsort(fpch);
            timeStr = FPGgenralTimeStr(fpch);
            string[] tx;
            tx = timeStr.Split(new Char[] { ',' });
            string sql;
            sql = "delete from 抄表_计划 where 计划名称='峰平谷抄表计划'"; 
            dataConection.Data.ExecuteNoneQuery(sql);

            // 次数 is the count of boundaries, e.g. 3 for "9:30,12:0,15:0"; timeStr is inserted as
            // stored, without quote doubling.
            sql = "insert into 抄表_计划 (计划名称,方式,次数,时间) values('峰平谷抄表计划','天'," + tx.Length 
                +",'" + timeStr + "')";
            dataConection.Data.ExecuteNoneQuery(sql);
        }


        /// <summary>
        /// FPGarr中各时段小时数的总和
        /// 9：30，12：0
        /// 12：0，15：0
        /// 15：0，9：30；是不统计的
        /// 时间要加起来是一天
        /// 可以有间隔时间加起来小于一天
        /// </summary>
        public float checkFpg(struFPGtime[] x)
        {
            // Adds up hours over all slots. Gaps between slots add nothing, so a total below 24
            // means part of the day is not covered; e.g. 9:30–12:0 and 12:0–15:0 give 2.5 + 3 =
            // 5.5.
            int i;
            float s = 0;
            for (i = 0; i < x.Length; i++)
            {
                s = (x[i].hours) + s;
            }
            return s;
        }

        /// <summary>
        /// 从某天开始到某天的峰平谷电量
        /// </summary>
        public struFPGtime[] createTimeArray(string bh, string strq, string edrq)
        {
            //求起始时间和结束时间中的抄表时间段
            struFPGtime[] times;
            DateTime dt1 = Convert.ToDateTime(strq);
            DateTime dt2 = Convert.ToDateTime(edrq);
            // Clears hour, minute and second of both dates, so ts.Days counts whole calendar days
            // from strq's day up to, but not including, edrq's day.
            dt1 = dt1.AddHours(-dt1.Hour);
            dt1 = dt1.AddMinutes(-dt1.Minute);
            dt1 = dt1.AddSeconds(-dt1.Second);
            dt2 = dt2.AddHours(-dt2.Hour);
            dt2 = dt2.AddMinutes(-dt2.Minute);
            dt2 = dt2.AddSeconds(-dt2.Second);
            TimeSpan ts = dt2.Subtract(dt1);
            int dayNum = ts.Days;

            string sql;
            string jh = "";
            sql = "select * from  抄表_计划 where 计划名称='峰平谷抄表计划' ";
            System.Data.DataTable dt = dataConection.Data.GetDataTable(sql);
            if (dt.Rows.Count > 0)
            {
                jh = dt.Rows[0]["时间"].ToString();
            }
            string[] jhs;
            jhs = jh.Split(new Char[] { ',' });
            // n boundaries give n - 1 slots per day. Example: "9:30,12:0,15:0" over 3 days gives 2
            // × 3 = 6 entries. With no plan row jh is "", jhs has one item, and dayNum is 0. No
            // slot joins the last boundary back to the first.
            dayNum = ts.Days * (jhs.Length - 1);
            times = new struFPGtime[dayNum];
            //峰平谷数据初始化
            DateTime temp_edrq;
            temp_edrq = dt1;
            // x moves to the first slot of each day, y fills that day's slots, and temp_edrq
            // advances one day per block.
            for (int x = 0; x < dayNum; x = x + jhs.Length - 1)
            {
                {
                    for (int y = 0; y < jhs.Length - 1; y++)
                    {
                        times[x + y].lx = "";
                        times[x + y].sttime = jhs[y];
                        times[x + y].edtime = jhs[y + 1];
                        // sttimea and edtimea are full "yyyy-MM-dd H:m" strings, used below for
                        // the range checks and as exact keys into 抄表_数据.
                        times[x + y].sttimea = temp_edrq.Date.ToString("yyyy-MM-dd") + " " + jhs[y];
                        // A boundary of "24:00" or "00:00" is written as midnight of the next day.
                        if (jhs[y + 1] == "24:00" || jhs[y + 1] == "00:00")
                        {
                            times[x + y].edtimea = temp_edrq.Date.AddDays(1).ToString("yyyy-MM-dd") + " 00:00";
                        }
                        else
                        {
                            times[x + y].edtimea = temp_edrq.Date.ToString("yyyy-MM-dd") + " " + jhs[y + 1];
                        }

                    }
                    temp_edrq = temp_edrq.AddDays(1);
                }
            }
            //取出数据库中峰平谷的抄表时间
            struFPGtime[] temps;
            temps = FPGread();
            // A label is copied only when both start and end strings match exactly; if several
            // stored slots match, the last one wins.
            for (int x = 0; x < temps.Length; x++)
            {
                for (int y = 0; y < times.Length; y++)
                {
                    if (temps[x].sttime == times[y].sttime & temps[x].edtime == times[y].edtime)
                    {
                        times[y].lx = temps[x].lx;
                    }

                }
            }

            for (int x = 0; x < times.Length; x++)
            {
                // Slots starting before strq or ending after edrq are marked "空". This runs before
                // the "" check, so those slots stay "空", and FPGtj adds them to no total.
                if (Convert.ToDateTime(times[x].sttimea) < Convert.ToDateTime(strq))
                {
                    times[x].lx = "空";
                }
                if (Convert.ToDateTime(times[x].edtimea) > Convert.ToDateTime(edrq))
                {
                    times[x].lx = "空";
                }
                // Unlabelled slots inside the range default to "平".
                if (times[x].lx == "")
                {
                    times[x].lx = "平";
                }
            }

            for (int x = 0; x < times.Length; x++)
            {
                // The reading is looked up by exact text match of 抄表时间 against sttimea. When no
                // row matches, "0" is used, so num is the full end reading; e.g. start missing and
                // end 1500 gives num 1500.
                sql = "select * from 抄表_数据 where  抄表时间='" + times[x].sttimea + "' and 电表编号='" + (bh + "").Replace("'", "''") + "' ";
                dt = dataConection.Data.GetDataTable(sql);
                string cell;
                cell = "0";
                if (dt.Rows.Count > 0)
                {
                    cell = dt.Rows[0]["电表度数"].ToString();
                }
                times[x].stNum = cell;
                sql = "select * from 抄表_数据 where  抄表时间='" + times[x].edtimea + "' and 电表编号='" + (bh + "").Replace("'", "''") + "'";
                dt = dataConection.Data.GetDataTable(sql);
                cell = "0";
                if (dt.Rows.Count > 0)
                {
                    cell = dt.Rows[0]["电表度数"].ToString();
                }
                times[x].edNum = cell;
                // num is the end reading minus the start reading, so it is negative when the end
                // reading is lower or missing.
                times[x].num = (float)(Convert.ToDouble(times[x].edNum) - Convert.ToDouble(times[x].stNum));
            }
            return times;
        }

        /// <summary>
        /// Resets all three totals. Negative num values are set to 0 inside x itself, then each num
        /// is added to the total whose label matches exactly; slots with any other label, such as
        /// "空", are skipped.
        /// </summary>
        public void FPGtj(struFPGtime[] x, ref float feng, ref float ping, ref float gu)
        {
            feng = 0;
            ping = 0;
            gu = 0;
            for (int i = 0; i < x.Length; i++)
            {
                if (x[i].num < 0)
                {
                    x[i].num = 0;
                }
                if (x[i].lx == "峰")
                {
                    feng = feng + x[i].num;
                }
                if (x[i].lx == "平")
                {
                    ping = ping + x[i].num;
                }
                if (x[i].lx == "谷")
                {
                    gu = gu + x[i].num;
                }
            }
        }
    }
}
