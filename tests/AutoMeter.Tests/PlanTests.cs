/*
 * Exercises the main window's plan list, the plan screen in new and modify modes, deleting a plan,
 * ticking a plan's meters and the scheduled reading. xUnit builds a new PlanTests for each test,
 * so the constructor empties the plan, plan-meter, data and meter tables first. OpenPlan opens
 * frmTimeSeting with a mode, id and plan name set before Show, and Plan fetches a plan row by name
 * or null when there is none.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Autometer;
using Xunit;

namespace AutoMeter.Tests
{
    /// <summary>The start, reading plans, their meters and the scheduled reading.</summary>
    public class PlanTests
    {
        public PlanTests()
        {
            Db.Clear("抄表_计划", "抄表_计划任务电表", "抄表_数据", "抄表_电表编号");
        }

        static frmTimeSeting OpenPlan(string lx, int id, string jhmc)
        {
            var form = new frmTimeSeting { lx = lx, id = id, jhmc = jhmc };
            form.Show();
            return form;
        }

        static DataRow Plan(string name)
        {
            DataTable dt = Db.Table("select * from 抄表_计划 where 计划名称='" + name + "'");
            return dt.Rows.Count == 0 ? null : dt.Rows[0];
        }

        [Fact]
        public void MainWindowListsPlansAndOpensTheModifyScreen()
        {
            Db.Exec("insert into 抄表_计划 (计划名称,方式,次数,天,时间) values('早班','天',1,'','08:00')");
            Ui.Run(() =>
            {
                frmMain main = frmMain.DefInstance;
                try
                {
                    main.Show();
                    var grid = Ui.Get<ZhiBanCommon.MyC1FlexGrid>(main, "c1FlexGrid1");
                    // One seeded plan plus the header row.
                    Assert.Equal(2, grid.Rows.Count);
                    Assert.Equal("早班", grid.Rows[1]["计划名称"].ToString());

                    grid.Row = 1;
                    // menuItem2 on the selected row is expected to open frmTimeSeting in modify
                    // mode carrying that plan's name and database id.
                    Ui.Click(main, "menuItem2");
                    frmTimeSeting opened = (frmTimeSeting)Application.OpenForms["frmTimeSeting"];
                    Assert.Equal("修改", opened.lx);
                    Assert.Equal("早班", opened.jhmc);
                    Assert.Equal(Convert.ToInt32(Plan("早班")["id"]), opened.id);
                    opened.Close();
                }
                finally
                {
                    // Disposed even when an assertion above fails.
                    main.Dispose();
                }
            });
        }

        [Fact]
        public void NewPlanSavesEachMode()
        {
            Ui.Run(() =>
            {
                var form = OpenPlan("新增", 0, "");
                Ui.Get<TextBox>(form, "txtJihuaname").Text = "每月计划";
                // Month entries are day then time; the full-width colon in 8：30 is accepted and
                // stored as 08:30, while 8点 is refused with the format message.
                Ui.Get<TextBox>(form, "txtMonTime").Text = "26 8：30";
                Ui.Click(form, "button3");
                Ui.Get<TextBox>(form, "txtMonTime").Text = "26 8点";
                Ui.Click(form, "button3");
                // Day 5 is padded to 05 in the saved 天 field.
                Ui.Get<TextBox>(form, "txtMonTime").Text = "5 17:00";
                Ui.Click(form, "button3");
                Ui.Get<TextBox>(form, "txtMonTime").Text = "9 9:00";
                Ui.Click(form, "button3");
                // Row 3 is the 9 9:00 entry, the third accepted one, so button4 removes it and
                // only two entries are saved.
                Ui.Get<ZhiBanCommon.MyC1FlexGrid>(form, "c1FlexGrid1").Row = 3;
                Ui.Click(form, "button4");
                Ui.Click(form, "button1");
                // The refused 8点, then the month plan's save.
                Assert.Equal(new[] { "输入格式不正确", "保存完成" }, Ui.Messages);

                form = OpenPlan("新增", 0, "");
                Ui.Get<TextBox>(form, "txtJihuaname").Text = "每周计划";
                // Monday and Sunday ticked with one time: 天 becomes 1,0 and the time is repeated
                // once per ticked day.
                Ui.Get<RadioButton>(form, "radweek").Checked = true;
                Ui.Get<CheckBox>(form, "chkWeekone").Checked = true;
                Ui.Get<CheckBox>(form, "chkWeeksun").Checked = true;
                Ui.Get<TextBox>(form, "txtWeekTime").Text = "07:30";
                Ui.Click(form, "button1");

                form = OpenPlan("新增", 0, "");
                Ui.Get<TextBox>(form, "txtJihuaname").Text = "每天计划";
                Ui.Get<RadioButton>(form, "radday").Checked = true;
                Ui.Get<TextBox>(form, "dayTime").Text = "8:00";
                Ui.Click(form, "button6");
                // The full-width colon is accepted again (20:15); the empty time is refused as
                // Messages[3], after the month refusal, month save and week save.
                Ui.Get<TextBox>(form, "dayTime").Text = "20：15";
                Ui.Click(form, "button6");
                Ui.Get<TextBox>(form, "dayTime").Text = "";
                Ui.Click(form, "button6");
                Ui.Click(form, "button1");
                Assert.Equal("输入格式不正确", Ui.Messages[3]);

                form = OpenPlan("新增", 0, "");
                Ui.Get<TextBox>(form, "txtJihuaname").Text = "分钟计划";
                Ui.Get<RadioButton>(form, "radmin").Checked = true;
                // A 15-minute interval is stored as one entry, 15.
                Ui.Get<TextBox>(form, "txtMin").Text = "15";
                Ui.Click(form, "button1");

                form = OpenPlan("新增", 0, "");
                Ui.Get<TextBox>(form, "txtJihuaname").Text = "每零分钟";
                Ui.Get<RadioButton>(form, "radmin").Checked = true;
                // A zero interval is refused (Messages[6]) and no plan is written.
                Ui.Get<TextBox>(form, "txtMin").Text = "0";
                Ui.Click(form, "button1");
                Assert.Equal("输入格式不正确", Ui.Messages[6]);
                form.Close();
            });
            Assert.Null(Plan("每零分钟"));
            DataRow month = Plan("每月计划"), week = Plan("每周计划"), day = Plan("每天计划"), minute = Plan("分钟计划");
            Assert.Equal(new object[] { "月", 2, "26,05", "08:30,17:00" }, new[] { month["方式"], month["次数"], month["天"], month["时间"] });
            Assert.Equal(new object[] { "周", 2, "1,0", "07:30,07:30" }, new[] { week["方式"], week["次数"], week["天"], week["时间"] });
            Assert.Equal(new object[] { "天", 2, "08:00,20:15" }, new[] { day["方式"], day["次数"], day["时间"] });
            Assert.Equal(new object[] { "分钟", 1, "15" }, new[] { minute["方式"], minute["次数"], minute["时间"] });
        }

        [Fact]
        public void NewPlanRefusesAnEmptyOrTakenName()
        {
            Db.Exec("insert into 抄表_计划 (计划名称,方式,次数,天,时间) values('早班','天',1,'','08:00')");
            Ui.Run(() =>
            {
                var form = OpenPlan("新增", 0, "");
                Ui.Get<RadioButton>(form, "radmin").Checked = true;
                Ui.Get<TextBox>(form, "txtMin").Text = "5";
                // No name yet, so it is refused first; then the existing name 早班 is refused as a
                // duplicate, and the screen stays open.
                Ui.Click(form, "button1");
                Ui.Get<TextBox>(form, "txtJihuaname").Text = "早班";
                Ui.Click(form, "button1");
                Assert.Equal(new[] { "计划名称不能为空", "已经有同名的计划，请重新输入计划名称" }, Ui.Messages);
                Assert.True(form.Visible);
                form.Close();
            });
            Assert.Equal(1, Db.Table("select * from 抄表_计划").Rows.Count);
        }

        [Fact]
        public void ModifyPlanLoadsItUpdatesItAndRenamesItsMeters()
        {
            Db.Exec("insert into 抄表_计划 (计划名称,方式,次数,天,时间) values('早班','天',2,'','08:00,09:00')",
                "insert into 抄表_计划任务电表 (计划名称,电表编号) values('早班','M1')");
            int id = Convert.ToInt32(Plan("早班")["id"]);
            Ui.Run(() =>
            {
                var form = OpenPlan("修改", id, "早班");
                // Loading the daily plan selects the day mode and lists its two times, 09:00 in
                // row 2.
                Assert.True(Ui.Get<RadioButton>(form, "radday").Checked);
                Assert.Equal("09:00", Ui.Get<ZhiBanCommon.MyC1FlexGrid>(form, "c1FlexGrid2").Rows[2]["时间"].ToString());
                Ui.Get<TextBox>(form, "txtJihuaname").Text = "白班";
                Ui.Get<TextBox>(form, "dayTime").Text = "10:00";
                Ui.Click(form, "button6");
                // button6 appends 10:00 and button7 saves the changes under the new name.
                Ui.Click(form, "button7");
                Assert.Equal(new[] { "修改完成" }, Ui.Messages);
            });
            // The rename keeps the id, appends the time (count 2 becomes 3) and carries the name
            // over to the plan's meter link, so 早班 is gone everywhere.
            Assert.Null(Plan("早班"));
            DataRow plan = Plan("白班");
            Assert.Equal(id, Convert.ToInt32(plan["id"]));
            Assert.Equal("08:00,09:00,10:00", plan["时间"]);
            Assert.Equal(3, plan["次数"]);
            Assert.Equal("白班", Db.Table("select 计划名称 from 抄表_计划任务电表").Rows[0][0]);
        }

        [Fact]
        public void DeletePlanRemovesItAndItsMeters()
        {
            Db.Exec("insert into 抄表_计划 (计划名称,方式,次数,天,时间) values('早班','天',1,'','08:00')",
                "insert into 抄表_计划 (计划名称,方式,次数,天,时间) values('晚班','天',1,'','20:00')",
                "insert into 抄表_计划任务电表 (计划名称,电表编号) values('早班','M1')",
                "insert into 抄表_计划任务电表 (计划名称,电表编号) values('晚班','M1')");
            Ui.Run(() =>
            {
                var form = OpenPlan("修改", Convert.ToInt32(Plan("早班")["id"]), "早班");
                // button2 on the modify screen deletes 早班 and its meter link; 晚班's plan and its
                // link to the same meter M1 are left.
                Ui.Click(form, "button2");
                Assert.Equal(new[] { "删除完成" }, Ui.Messages);
                form.Close();
            });
            Assert.Null(Plan("早班"));
            Assert.NotNull(Plan("晚班"));
            Assert.Equal("晚班", Db.Table("select 计划名称 from 抄表_计划任务电表").Rows[0][0]);
        }

        [Fact]
        public void PlanMetersAreTickedAndSaved()
        {
            Db.Meter("M1", "一号表", "001", "1", 1, 0);
            Db.Meter("M2", "二号表", "001", "1", 1, 0);
            Db.Meter("M3", "三号表", "001", "1", 1, 0);
            Db.Exec("insert into 抄表_计划任务电表 (计划名称,电表编号) values('早班','M2')");
            Ui.Run(() =>
            {
                frmSetJihuaMeter form = frmSetJihuaMeter.DefInstance;
                form.JihuaName = "早班";
                form.Show();
                var grid = Ui.Get<ZhiBanCommon.MyC1FlexGrid>(form, "c1FlexGrid1");
                // The meter grid is expected to have 15 columns ending with 备注.
                Assert.Equal(15, grid.Cols.Count);
                Assert.Equal("备注", grid.Cols[14].Name);
                for (int i = 1; i < grid.Rows.Count; i++)
                {
                    // Only M2, already linked to 早班, starts ticked; the loop then inverts every
                    // tick.
                    Assert.Equal(grid.Rows[i]["电表编号"].ToString() == "M2", (bool)grid.Rows[i]["选择"]);
                    grid.Rows[i]["选择"] = grid.Rows[i]["电表编号"].ToString() != "M2";
                }
                Ui.Click(form, "button1");
                Assert.Equal(new[] { "保存完成" }, Ui.Messages);
                form.Close();
            });
            DataTable saved = Db.Table("select 电表编号 from 抄表_计划任务电表 where 计划名称='早班' order by 电表编号");
            // Saving leaves exactly the ticked meters linked: M1 and M3, with M2 dropped.
            Assert.Equal(new object[] { "M1", "M3" }, new[] { saved.Rows[0][0], saved.Rows[1][0] });
        }

        [Fact]
        public void ScheduledReadingRecordsTheMetersOfDuePlansOnly()
        {
            // The daily plan is due two hours from now, so only the every-minute plan counts as
            // due when readMeters runs.
            string later = DateTime.Now.AddHours(2).ToString("HH:mm");
            Db.Meter("M1", "一号表", "001", "1", 2, 100);
            Db.Meter("M2", "二号表", "001", "1", 1, 50);
            Db.Exec("insert into 抄表_计划 (计划名称,方式,次数,天,时间) values('每分钟','分钟',1,'','1')",
                "insert into 抄表_计划 (计划名称,方式,次数,天,时间) values('稍后','天',1,'','" + later + "')",
                "insert into 抄表_计划任务电表 (计划名称,电表编号) values('每分钟','M1')",
                "insert into 抄表_计划任务电表 (计划名称,电表编号) values('稍后','M2')");
            Ui.Run(() =>
            {
                frmMain main = frmMain.DefInstance;
                try { Ui.Call(main, "readMeters"); }
                finally { main.Dispose(); }
            });
            DataTable data = Db.Table("select * from 抄表_数据");
            Assert.Equal(1, data.Rows.Count);
            // M1, set up with 2 and 100, is expected as 200 under the minute plan; M2 under the
            // later plan gets no row.
            Assert.Equal(new object[] { "每分钟", "M1", 200.0 }, new[] { data.Rows[0]["计划名称"], data.Rows[0]["电表编号"], data.Rows[0]["电表度数"] });
        }
    }
}
