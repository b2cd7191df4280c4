/*
 * Pins down, one fact per test, the behaviour the application's screens depend on. The TreeView
 * builds a node hierarchy from a flat table, and ModCommon turns month and day strings into
 * inclusive date bounds. Data composes and runs SQL, answers pings and hashes strings, while CFpg
 * orders and totals tariff periods. Several tests use the live test database through Db and the
 * static Data connection settings. They therefore rely on the assembly-wide setting that stops
 * tests from running in parallel.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using Autometer;
using dataConection;
using TELLEVAN.CommonClass;
using Xunit;

namespace AutoMeter.Tests
{
    /// <summary>The rules the screens rest on: the tree, the date bounds, the SQL helpers, CFpg, ping and MD5.</summary>
    public class RuleTests
    {
        [Fact]
        public void TreeHangsNodesUnderTheirParentsWhateverTheRowOrder()
        {
            var table = new DataTable();
            table.Columns.Add("NodeID");
            table.Columns.Add("ParentNodeID");
            table.Columns.Add("NodeText");
            // The child row comes before its parent, so the tree must wait to attach it until row
            // 001 is read. Row 009 names a parent 008 that has no row, and the assertions expect
            // it to become a second root rather than be dropped.
            table.Rows.Add("001001", "001", "一车间");
            table.Rows.Add("001", "", "全厂");
            table.Rows.Add("009", "008", "无上级");
            var tree = new TELLEVAN.Windows.Forms.TreeView { NodeIDColName = "NodeID", ParentNodeIDColName = "ParentNodeID", NodeTextColName = "NodeText" };
            tree.DataSource = table;
            // Expected: two roots, the 001 node and the orphan 009, with 001001 nested as the
            // first child of the first root.
            Assert.Equal(2, tree.Nodes.Count);
            Assert.Equal("全厂", tree.Nodes[0].Text);
            Assert.Equal("001001", ((TELLEVAN.Windows.Forms.TreeNode)tree.Nodes[0].Nodes[0]).NodeID);
            Assert.Equal("009", ((TELLEVAN.Windows.Forms.TreeNode)tree.Nodes[1]).NodeID);
        }

        [Fact]
        public void MonthAndDayBoundsCoverTheWholeCalendarPeriod()
        {
            // 2024 is a leap year, so the month end must land on 29 February at 23:59:59. The day
            // bounds on 31 December check that nothing rolls over into the next year.
            Assert.Equal(new DateTime(2024, 2, 1), ModCommon.get_SingleMonthFinanceBeginDate("2024-02"));
            Assert.Equal(new DateTime(2024, 2, 29, 23, 59, 59), ModCommon.get_SingleMonthFinanceEndDate("2024-02"));
            Assert.Equal(new DateTime(2026, 12, 31), ModCommon.get_SingleDayFinanceBeginDate("2026-12-31"));
            Assert.Equal(new DateTime(2026, 12, 31, 23, 59, 59), ModCommon.get_SingleDayFinanceEndDate("2026-12-31"));
        }

        [Fact]
        public void ComposerBuildsInsertAndUpdate()
        {
            // The composer keeps its pending columns in static state on Data, so InitcomposeStr
            // must run first to drop columns left by any earlier composition.
            Data.InitcomposeStr();
            Data.SetTxtValue("计划名称", "早班");
            Data.SetNumValue("次数", 2);
            // The expected text shows SetValue turning "True" into 1, SetTxtValue passing the text
            // null through unquoted, and SetNumValue writing the number bare.
            Data.SetValue("启用", "True");
            Data.SetTxtValue("天", "null");
            Assert.Equal("insert into 抄表_计划 ( 计划名称,次数,启用,天) values( '早班',2 ,1 ,null ) ", Data.ComposetoStr("insert", "抄表_计划", ""));
            // The same pending columns yield both statements; the third argument is the where
            // clause and is empty for insert.
            Assert.Equal("update 抄表_计划 set 计划名称='早班',次数=2 ,启用=1 ,天=null  where id=1", Data.ComposetoStr("update", "抄表_计划", "id=1"));

            Data.InitcomposeStr();
            // A single quote inside text must be doubled to '' so the value stays one SQL literal.
            Data.SetTxtValue("计划名称", "张'三");
            Assert.Equal("insert into 抄表_计划 ( 计划名称) values( '张''三') ", Data.ComposetoStr("insert", "抄表_计划", ""));
        }

        [Fact]
        public void MultiStatementRollsBackWhenOneFails()
        {
            Db.Clear("抄表_计划任务电表");
            // The second statement targets a table that does not exist, so the whole batch must
            // fail with SqlException and the first insert must be rolled back. The later single
            // insert then leaves M2 as the only row.
            Assert.Throws<SqlException>(() => Data.ExecuteNoneQueryMulti(new ArrayList { "insert into 抄表_计划任务电表 (计划名称,电表编号) values('早班','M1')", "insert into 没有的表 values(1)" }));
            Data.ExecuteNoneQueryMulti("insert into 抄表_计划任务电表 (计划名称,电表编号) values('早班','M2')");
            Assert.Equal("M2", Data.GetOneResult("select 电表编号 from 抄表_计划任务电表"));
        }

        [Fact]
        public void MultiStatementReportsTheFailedConnectionItself()
        {
            // Server and Timeout are static, so the real server is saved and restored in finally
            // to keep later tests on the test database. Loopback port 1 with a one-second timeout
            // makes the connection fail quickly.
            string server = Data.Server;
            Data.Server = "127.0.0.1,1";
            Data.Timeout = 1;
            try
            {
                // The list, table and single-string overloads must each let the connection's own
                // SqlException reach the caller.
                Assert.Throws<SqlException>(() => Data.ExecuteNoneQueryMulti(new ArrayList { "select 1" }));
                Assert.Throws<SqlException>(() => Data.ExecuteNoneQueryMulti(new Hashtable { { 1, "select 1" } }));
                Assert.Throws<SqlException>(() => Data.ExecuteNoneQueryMulti("select 1"));
            }
            finally
            {
                Data.Server = server;
                Data.Timeout = 0;
            }
            // The same failure through the overloads that take the server as an argument, leaving
            // the static settings untouched.
            Assert.Throws<SqlException>(() => Data.ExecuteNoneQueryMulti(new ArrayList { "select 1" }, "127.0.0.1,1", null, null, null, "1"));
            Assert.Throws<SqlException>(() => Data.ExecuteNoneQueryMulti(new Hashtable { { 1, "select 1" } }, "127.0.0.1,1", null, null, null, "1"));
        }

        [Fact]
        public void TimeStringIsSortedWithSharedEndsOnce()
        {
            // Three periods are given out of order. The joined string must be sorted and must list
            // each end shared by two periods only once, so the six ends yield four times.
            var periods = new struFPGtime[3];
            periods[0].sttime = "12:00"; periods[0].edtime = "18:00";
            periods[1].sttime = "00:00"; periods[1].edtime = "08:00";
            periods[2].sttime = "08:00"; periods[2].edtime = "12:00";
            Assert.Equal("00:00,08:00,12:00,18:00", new CFpg().FPGgenralTimeStr(periods));
            // The call sorts the array in place, so afterwards periods[0] is the 00:00 period and
            // sx numbers the periods 0, 1, 2 in time order.
            Assert.Equal(new[] { 0, 1, 2 }, new[] { periods[0].sx, periods[1].sx, periods[2].sx });
            Assert.Equal("00:00", periods[0].sttime);
        }

        [Fact]
        public void HoursOfAPeriodEndingAtMidnightRunTo24()
        {
            Db.Clear("抄表_峰平谷时段设置");
            // The 22:00 to 00:00 period must count as 2 hours, with its end read as 24:00, and
            // 08:30 to 11:00 as 2.5 hours. So checkFpg over what FPGread loads must total 4.5.
            Db.Exec("insert into 抄表_峰平谷时段设置 (时间类型,起始时间,结束时间) values('谷','22:00','00:00')",
                "insert into 抄表_峰平谷时段设置 (时间类型,起始时间,结束时间) values('峰','08:30','11:00')");
            var fpg = new CFpg();
            Assert.Equal(4.5f, fpg.checkFpg(fpg.FPGread()));
        }

        [Fact]
        public void PingAnswersInWords()
        {
            // CmdPing answers with text rather than a bool: a fixed word for a reachable host, and
            // for an unresolvable name a fixed message followed by the host name.
            Assert.Equal("连接", Data.CmdPing("127.0.0.1"));
            Assert.Equal("找不到主机nosuchhost.invalid", Data.CmdPing("nosuchhost.invalid"));
        }

        [Fact]
        public void Md5TakesTheMiddleEightBytes()
        {
            // The expected value is 16 hex digits in upper case, that is 8 of the 16 bytes of the
            // MD5 digest of abc.
            Assert.Equal("3CD24FB0D6963F7D", Data.GetMd5Str("abc"));
        }
    }
}
