/*
 * Checks the usage statistics screen filtered by date, by department and by meter group. The
 * constructor rebuilds a department tree of 001 with children 001001 and 001002, and three meter
 * groups of which group 3 has bDel set. It sets up M1 with 001001 and 1 and M2 with 001002 and 2,
 * with readings giving M1 130-100=30 and M2 15-10=5 on the fixed day.
 */
using System;
using System.Windows.Forms;
using Autometer;
using Xunit;

namespace AutoMeter.Tests
{
    /// <summary>Usage statistics by department and by meter group.</summary>
    public class ReportTests
    {
        static readonly DateTime Day = new DateTime(2026, 11, 2);

        public ReportTests()
        {
            Db.Clear("抄表_数据", "抄表_电表编号", "sb_MeterGroup");
            Db.Exec("delete from 部门 where 部门编号<>'001'",
                "insert into 部门 (部门编号,部门名称,上级编号) values('001001','一车间','001')",
                "insert into 部门 (部门编号,部门名称,上级编号) values('001002','二车间','001')",
                "insert into sb_MeterGroup (ID,FaID,cName,cCode,bDel) values(1,0,'照明',1,0)",
                "insert into sb_MeterGroup (ID,FaID,cName,cCode,bDel) values(2,0,'动力',2,0)",
                "insert into sb_MeterGroup (ID,FaID,cName,cCode,bDel) values(3,0,'停用',3,1)");
            Db.Meter("M1", "一号表", "001001", "1", 1, 0);
            Db.Meter("M2", "二号表", "001002", "2", 1, 0);
            foreach (var r in new[] { new object[] { "M1", "08:00", 100 }, new object[] { "M1", "18:00", 130 }, new object[] { "M2", "08:00", 10 }, new object[] { "M2", "12:00", 15 } })
                Db.Exec("insert into 抄表_数据 (计划名称,电表编号,电表度数,时间,抄表时间) values('早班','" + r[0] + "'," + r[2] + ",getdate(),'" + Day.ToString("yyyy-MM-dd") + " " + r[1] + "')");
        }

        /// <summary>
        /// Depth-first search for the first node whose NodeID matches, or null when none does.
        /// </summary>
        static TELLEVAN.Windows.Forms.TreeNode Node(TreeNodeCollection nodes, string id)
        {
            foreach (TELLEVAN.Windows.Forms.TreeNode node in nodes)
            {
                if (node.NodeID == id) return node;
                var found = Node(node.Nodes, id);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>
        /// Builds one entry per data row, skipping header row 0, as first-column:meter=usage; e.g.
        /// 1:M1=30;.
        /// </summary>
        static string Usage(ZhiBanCommon.MyC1FlexGrid grid)
        {
            string s = "";
            for (int i = 1; i < grid.Rows.Count; i++) s += grid.Rows[i][0] + ":" + grid.Rows[i]["电表编号"] + "=" + grid.Rows[i]["用电量"] + ";";
            return s;
        }

        [Fact]
        public void UsageByMonthDayDepartmentAndGroup()
        {
            Ui.Run(() =>
            {
                FrmYongDianTongJi form = FrmYongDianTongJi.DefInstance;
                form.Show();
                var total = Ui.Get<ZhiBanCommon.MyC1FlexGrid>(form, "c1FlexGrid1");
                form.DateTimePicker1.Value = Day;
                Ui.Click(form, "Button1");
                Assert.Equal("1:M1=30;2:M2=5;", Usage(total));
                Assert.Equal(5, Ui.Get<ZhiBanCommon.MyC1FlexGrid>(form, "c1FlexGrid2").Rows.Count);

                form.RadioButton2.Checked = true;
                // With RadioButton2 and the second picker on the next day, both meters are
                // expected to show zero usage.
                form.DateTimePicker2.Value = Day.AddDays(1);
                Ui.Click(form, "Button1");
                Assert.Equal("1:M1=0;2:M2=0;", Usage(total));

                form.DateTimePicker2.Value = Day;
                // Only 001001 stays ticked after 001002 is ticked and unticked, so only M1 is
                // counted.
                Node(form.TreeView1.Nodes, "001").Checked = false;
                Node(form.TreeView1.Nodes, "001001").Checked = true;
                Node(form.TreeView1.Nodes, "001002").Checked = true;
                Node(form.TreeView1.Nodes, "001002").Checked = false;
                Ui.Click(form, "Button1");
                Assert.Equal("1:M1=30;", Usage(total));

                Ui.Get<RadioButton>(form, "radioButton5").Checked = true;
                // Group 3 has bDel set and is expected to be absent from the group tree; with only
                // group 2 ticked, only M2 is counted.
                Assert.Null(Node(form.TreeView2.Nodes, "3"));
                Node(form.TreeView2.Nodes, "0").Checked = false;
                Node(form.TreeView2.Nodes, "2").Checked = true;
                Node(form.TreeView2.Nodes, "1").Checked = true;
                Node(form.TreeView2.Nodes, "1").Checked = false;
                Ui.Click(form, "Button1");
                Assert.Equal("1:M2=5;", Usage(total));

                // With radioButton4 and no department ticked, the query is refused with 请选择部门。
                Ui.Get<RadioButton>(form, "radioButton4").Checked = true;
                Node(form.TreeView1.Nodes, "001001").Checked = false;
                Ui.Click(form, "Button1");
                Assert.Equal(new[] { "请选择部门。" }, Ui.Messages);
                form.Close();
            });
        }
    }
}
