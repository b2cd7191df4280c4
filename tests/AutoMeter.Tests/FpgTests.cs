/*
 * Exercises the period settings screen, the per-meter reading save, the analysis screen with its
 * export and copy, the data entry screen and a period ending at midnight. xUnit builds a new
 * FpgTests for each test, so the constructor empties the plan, period, data and meter tables
 * before every one. Periods and Reading seed the shared fixtures, and the expected numbers below
 * follow from those readings.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Autometer;
using Xunit;

namespace AutoMeter.Tests
{
    /// <summary>Peak/flat/valley periods, readings, the analysis screen and the data entry screen.</summary>
    public class FpgTests
    {
        static readonly DateTime Day = new DateTime(2026, 11, 2);

        public FpgTests()
        {
            Db.Clear("抄表_计划", "抄表_峰平谷时段设置", "抄表_数据", "抄表_电表编号");
        }

        static void Periods()
        {
            // Valley 00:00-08:00, peak 08:00-12:00 and flat 12:00-18:00, leaving 18:00-24:00 in no
            // period; saveFPGjh runs once they are in place.
            Db.Exec("insert into 抄表_峰平谷时段设置 (时间类型,起始时间,结束时间) values('谷','00:00','08:00')",
                "insert into 抄表_峰平谷时段设置 (时间类型,起始时间,结束时间) values('峰','08:00','12:00')",
                "insert into 抄表_峰平谷时段设置 (时间类型,起始时间,结束时间) values('平','12:00','18:00')");
            new CFpg().saveFPGjh();
        }

        static void Reading(string meter, DateTime day, string time, double value)
        {
            // Readings are stored under the 峰平谷抄表计划 plan with a yyyy-MM-dd HH:mm time text, the
            // form the data entry test queries by.
            Db.Exec("insert into 抄表_数据 (计划名称,电表编号,电表度数,时间,抄表时间) values('峰平谷抄表计划','" + meter + "'," + value + ",getdate(),'" + day.ToString("yyyy-MM-dd") + " " + time + "')");
        }

        [Fact]
        public void PeriodsAreAddedDeletedAndTurnedIntoThePlan()
        {
            Ui.Run(() =>
            {
                frmFPGseting form = frmFPGseting.DefInstance;
                form.Show();
                // 0:00 and 8:00 are expected back padded as 00:00 and 08:00 in the plan.
                foreach (var period in new[] { new[] { "谷", "0:00", "8:00" }, new[] { "峰", "08:00", "11:30" } })
                {
                    Ui.Get<ComboBox>(form, "cmbLx").SelectedItem = period[0];
                    Ui.Get<TextBox>(form, "txtSttime").Text = period[1];
                    Ui.Get<TextBox>(form, "txtEdtime").Text = period[2];
                    Ui.Click(form, "button1");
                }
                // An empty start time is expected to be refused with the format message rather
                // than added.
                Ui.Get<TextBox>(form, "txtSttime").Text = "";
                Ui.Click(form, "button1");
                // 8 hours of valley plus 3.5 of peak give 11.5, and the plan lists each distinct
                // boundary time once.
                Assert.Equal("计划总小时数：11.5", Ui.Get<Label>(form, "labinfo").Text);
                Assert.Equal("00:00,08:00,11:30", Db.Table("select 时间 from 抄表_计划 where 计划名称='峰平谷抄表计划'").Rows[0][0]);

                var grid = Ui.Get<ZhiBanCommon.MyC1FlexGrid>(form, "c1FlexGrid1");
                grid.Row = 1;
                // Double-clicking row 1 loads the valley period back into the editors, and button2
                // then deletes it.
                Ui.Call(form, "c1FlexGrid1_DoubleClick", grid, EventArgs.Empty);
                Assert.Equal("00:00", Ui.Get<TextBox>(form, "txtSttime").Text);
                Assert.Equal("谷", Ui.Get<ComboBox>(form, "cmbLx").Text);
                Ui.Click(form, "button2");
                Assert.Equal(new[] { "添加完成", "添加完成", "输入格式不正确", "删除完成" }, Ui.Messages);
                Assert.Equal("计划总小时数：3.5", Ui.Get<Label>(form, "labinfo").Text);
                form.Close();
            });
            // With only 08:00-11:30 left, the plan holds two times.
            DataTable plan = Db.Table("select 次数,时间 from 抄表_计划 where 计划名称='峰平谷抄表计划'");
            Assert.Equal(new object[] { 2, "08:00,11:30" }, new[] { plan.Rows[0][0], plan.Rows[0][1] });
        }

        [Fact]
        public void ReadingIsScaledByTheMeterFactorAndStampedWithTheMinute()
        {
            // M1 is set up with 3 and its reading of 10 is expected as 30; M9 is not set up here
            // and its 10 is expected unchanged.
            Db.Meter("M1", "一号表", "001", "1", 3, 0);
            string before = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
            Ui.Run(() =>
            {
                frmFPGseting.DefInstance.saveMeterdata("早班", "M1", 10);
                frmFPGseting.DefInstance.saveMeterdata("早班", "M9", 10);
            });
            DataTable data = Db.Table("select * from 抄表_数据 order by 电表编号");
            Assert.Equal(new object[] { "早班", "M1", 30.0 }, new[] { data.Rows[0]["计划名称"], data.Rows[0]["电表编号"], data.Rows[0]["电表度数"] });
            Assert.Equal(10.0, data.Rows[1]["电表度数"]);
            // The reading time is text to the minute, so it must fall between the minutes taken
            // before and after the calls.
            Assert.InRange((string)data.Rows[0]["抄表时间"], before, DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
            Assert.IsType<DateTime>(data.Rows[0]["时间"]);
        }

        [Fact]
        public void AnalysisTotalsAndDetailsAndCopy()
        {
            Periods();
            Db.Meter("M1", "一号表", "001", "1", 1, 0);
            Db.Meter("M2", "二号表", "001", "1", 1, 0);
            // M1 reads 100, 110, 130 and 135 through the day, then 140 at the next midnight and
            // 150 at 08:00; M2 has only one reading, on the day before the range.
            Reading("M1", Day, "00:00", 100);
            Reading("M1", Day, "08:00", 110);
            Reading("M1", Day, "12:00", 130);
            Reading("M1", Day, "18:00", 135);
            Reading("M1", Day.AddDays(1), "00:00", 140);
            Reading("M1", Day.AddDays(1), "08:00", 150);
            Reading("M2", Day.AddDays(-1), "12:00", 7);
            Ui.Run(() =>
            {
                frmFPGbrowse form = frmFPGbrowse.DefInstance;
                form.Show();
                Ui.Get<DateTimePicker>(form, "txtStrq").Value = Day;
                Ui.Get<DateTimePicker>(form, "txtEdrq").Value = Day.AddDays(1);
                Ui.Click(form, "button1");
                var grid = Ui.Get<ZhiBanCommon.MyC1FlexGrid>(form, "c1FlexGrid1");
                Assert.Equal(3, grid.Rows.Count);
                // Valley 110-100=10, peak 130-110=20, flat 135-130=5, but the total is 140-100=40
                // because it also counts the 18:00-24:00 stretch (5); M2, with no reading in
                // range, shows zeros.
                Assert.Equal(new object[] { "M1", 40.0, 20.0, 5.0, 10.0 }, new[] { grid.Rows[1]["电表"], grid.Rows[1]["总电量"], grid.Rows[1]["峰"], grid.Rows[1]["平"], grid.Rows[1]["谷"] });
                Assert.Equal(new object[] { "M2", 0.0, 0.0 }, new[] { grid.Rows[2]["电表"], grid.Rows[2]["总电量"], grid.Rows[2]["峰"] });

                // Export goes to a unique temp file, read back with NPOI: 总电量 heads column 3 with
                // 40 under it; the file is removed afterwards.
                string xls = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".xls");
                Ui.SaveAs = xls;
                Ui.Click(form, "menuItem2");
                Assert.Equal(new[] { "导出成功！" }, Ui.Messages);
                using (var file = System.IO.File.OpenRead(xls))
                {
                    var sheet = new NPOI.HSSF.UserModel.HSSFWorkbook(file).GetSheet("Sheet1");
                    Assert.Equal("总电量", sheet.GetRow(0).GetCell(3).StringCellValue);
                    Assert.Equal(40.0, sheet.GetRow(1).GetCell(3).NumericCellValue);
                }
                System.IO.File.Delete(xls);

                Ui.Get<RadioButton>(form, "radioButton2").Checked = true;
                Ui.Get<TextBox>(form, "textBh").Text = "M1";
                Ui.Click(form, "button1");
                // Detail mode for M1 gives five readings plus the header: the next day's 00:00
                // reading (140) is the last row and its 08:00 reading is left out.
                Assert.Equal(6, grid.Rows.Count);
                Assert.Equal(140.0, grid.Rows[5]["电表度数"]);

                grid.Row = 1;
                grid.Col = 1;
                grid.RowSel = 2;
                grid.ColSel = 2;
                Ui.Click(form, "menuItem1");
                // Copying rows 1-2 by columns 1-2 yields the header names then each row, with a
                // tab after every cell and \r after every row.
                Assert.Equal("电表编号\t电表名称\t\rM1\t一号表\t\rM1\t一号表\t\r", Clipboard.GetText());
                form.Close();
            });
        }

        [Fact]
        public void DataEntryShowsSlotsAndSavesTypedReadings()
        {
            Periods();
            Reading("M1", Day, "00:00", 100);
            Ui.Run(() =>
            {
                FrmFPGAddData form = FrmFPGAddData.DefInstance;
                form.cNum = "M1";
                form.cName = "一号表";
                form.Show();
                Ui.Get<DateTimePicker>(form, "txtStrq").Value = Day;
                Ui.Get<DateTimePicker>(form, "txtEdrq").Value = Day.AddDays(2);
                Ui.Click(form, "button1");
                var grid = Ui.Get<ZhiBanCommon.MyC1FlexGrid>(form, "c1FlexGrid1");
                // Two days of three periods give six slots plus the header; row 1 is the first
                // valley slot with M1's stored 100 as its start.
                Assert.Equal(7, grid.Rows.Count);
                Assert.Equal(new object[] { "2026-11-02 00:00", "2026-11-02 08:00", "谷", "100" }, new[] { grid.Rows[1]["起始时间"], grid.Rows[1]["结束时间"], grid.Rows[1]["类型"], grid.Rows[1]["起始读数"] });

                // The last slot's end is left empty, so it is not saved.
                string[,] typed = { { "100", "110" }, { "110", "130" }, { "130", "135" }, { "140", "150" }, { "150", "170" }, { "170", "" } };
                for (int i = 0; i < 6; i++)
                {
                    grid.Rows[i + 1]["起始读数"] = typed[i, 0];
                    grid.Rows[i + 1]["结束读数"] = typed[i, 1];
                }
                Ui.Click(form, "button2");
                // Peak 130-110 and 170-150 give 40, flat 135-130 gives 5 (the second flat slot has
                // no end), valley 110-100 and 150-140 give 20.
                Assert.Equal("峰：40    平：5    谷：20", Ui.Get<Label>(form, "labinfo").Text);

                // The box now says M2 but this save still goes to M1, the meter last queried; the
                // re-query after it switches the grid to M2.
                Ui.Get<TextBox>(form, "txtBh").Text = "M2";
                grid.Rows[1]["起始读数"] = "99";
                Ui.Click(form, "button2");
                Assert.Equal(new[] { "保存完成", "保存完成" }, Ui.Messages);
                form.Close();
            });
            // 99 replaced M1's first reading, the last slot's start of 170 was stored though its
            // end was empty, and no M2 row was written.
            Assert.Equal("99", Db.Table("select 电表度数 from 抄表_数据 where 电表编号='M1' and 抄表时间='2026-11-02 00:00'").Rows[0][0].ToString());
            Assert.Equal("170", Db.Table("select 电表度数 from 抄表_数据 where 电表编号='M1' and 抄表时间='2026-11-03 12:00'").Rows[0][0].ToString());
            Assert.Equal(1, Db.Table("select * from 抄表_数据 where 抄表时间='2026-11-02 00:00'").Rows.Count);
        }

        [Fact]
        public void PeriodEndingAtMidnightRunsToTheNextDay()
        {
            Db.Exec("insert into 抄表_峰平谷时段设置 (时间类型,起始时间,结束时间) values('峰','08:00','22:00')",
                "insert into 抄表_峰平谷时段设置 (时间类型,起始时间,结束时间) values('谷','22:00','00:00')");
            new CFpg().saveFPGjh();
            Db.Meter("M1", "一号表", "001", "1", 1, 0);
            Reading("M1", Day, "08:00", 100);
            Reading("M1", Day, "22:00", 150);
            Reading("M1", Day.AddDays(1), "00:00", 160);
            float feng = 0, ping = 0, gu = 0;
            // The valley slot runs from 22:00 to the next day's 00:00: peak 150-100=50, valley
            // 160-150=10, no flat period; the stored procedure is expected to agree with CFpg.
            new CFpg().FPGtj(new CFpg().createTimeArray("M1", "2026-11-02", "2026-11-03"), ref feng, ref ping, ref gu);
            Assert.Equal(new[] { 50f, 0f, 10f }, new[] { feng, ping, gu });
            DataTable total = Db.Table("HD_sp_GetMeterTotal @p_begintime='2026-11-02',@p_endtime='2026-11-03'");
            Assert.Equal(new object[] { 50.0, 0.0, 10.0 }, new[] { total.Rows[0]["峰"], total.Rows[0]["平"], total.Rows[0]["谷"] });
        }
    }
}
