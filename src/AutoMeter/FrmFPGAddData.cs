/*
 * Lists one meter's peak, flat and valley time slots over a date range with their start and end
 * readings, and writes edited readings back to 抄表_数据. A query asks CFpg for the slot array, has it
 * fill the three totals, binds one grid row per slot and keeps the array and meter number in
 * fields. A save walks that same array beside the grid rows, so it needs an earlier query and the
 * rows still in array order; each save is followed by a fresh query.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;

namespace Autometer
{
    /// <summary>
    /// 峰平谷数据补录：按电表和日期列出各峰平谷时段的起止读数，补录后保存到抄表_数据
    /// </summary>
    public class FrmFPGAddData : ZhiBanCommon.Form
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtBh;
        private System.Windows.Forms.Label labName;
        private System.Windows.Forms.DateTimePicker txtStrq;
        private System.Windows.Forms.DateTimePicker txtEdrq;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private ZhiBanCommon.MyC1FlexGrid c1FlexGrid1;
        private System.Windows.Forms.Label labinfo;

        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.Container components = null;

        private static FrmFPGAddData defInstance;
        /// <summary>
        /// Returns the cached form, building a new one when none exists or the last one was closed
        /// and disposed, so reopening after Close gets a fresh instance.
        /// </summary>
        public static FrmFPGAddData DefInstance
        {
            get
            {
                if (defInstance == null || defInstance.IsDisposed)
                    defInstance = new FrmFPGAddData();
                return defInstance;
            }
        }

        //电表名称、电表编号
        public string cName;
        /// <summary>
        /// Both must be set before the form is shown; Load copies them into the meter number box
        /// and the name label.
        /// </summary>
        public string cNum;

        CFpg fpg;
        //查询出的时段，用来判断哪些读数被修改过
        struFPGtime[] times;
        //查询出的时段所属的电表编号
        string timesBh;

        public FrmFPGAddData()
        {
            //
            // Windows 窗体设计器支持所必需的
            //
            InitializeComponent();
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码
        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.txtBh = new System.Windows.Forms.TextBox();
            this.labName = new System.Windows.Forms.Label();
            this.txtStrq = new System.Windows.Forms.DateTimePicker();
            this.txtEdrq = new System.Windows.Forms.DateTimePicker();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.c1FlexGrid1 = new ZhiBanCommon.MyC1FlexGrid();
            this.labinfo = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.c1FlexGrid1)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(16, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 23);
            this.label1.TabIndex = 0;
            this.label1.Text = "电表编号";
            // 
            // txtBh
            // 
            this.txtBh.Location = new System.Drawing.Point(80, 20);
            this.txtBh.Name = "txtBh";
            this.txtBh.Size = new System.Drawing.Size(120, 21);
            this.txtBh.TabIndex = 1;
            this.txtBh.Text = "";
            // 
            // labName
            // 
            this.labName.Location = new System.Drawing.Point(208, 24);
            this.labName.Name = "labName";
            this.labName.Size = new System.Drawing.Size(120, 23);
            this.labName.TabIndex = 2;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(16, 56);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(64, 23);
            this.label2.TabIndex = 3;
            this.label2.Text = "起始日期";
            // 
            // txtStrq
            // 
            this.txtStrq.Location = new System.Drawing.Point(80, 52);
            this.txtStrq.Name = "txtStrq";
            this.txtStrq.Size = new System.Drawing.Size(112, 21);
            this.txtStrq.TabIndex = 4;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(208, 56);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(64, 23);
            this.label3.TabIndex = 5;
            this.label3.Text = "结束日期";
            // 
            // txtEdrq
            // 
            this.txtEdrq.Location = new System.Drawing.Point(272, 52);
            this.txtEdrq.Name = "txtEdrq";
            this.txtEdrq.Size = new System.Drawing.Size(112, 21);
            this.txtEdrq.TabIndex = 6;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(400, 52);
            this.button1.Name = "button1";
            this.button1.TabIndex = 7;
            this.button1.Text = "查  询";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(488, 52);
            this.button2.Name = "button2";
            this.button2.TabIndex = 8;
            this.button2.Text = "保  存";
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // c1FlexGrid1
            // 
            this.c1FlexGrid1.ColumnInfo = "10,1,0,0,0,0,Columns:";
            this.c1FlexGrid1.Location = new System.Drawing.Point(16, 88);
            this.c1FlexGrid1.Name = "c1FlexGrid1";
            this.c1FlexGrid1.Rows.DefaultSize = 18;
            this.c1FlexGrid1.Size = new System.Drawing.Size(560, 256);
            this.c1FlexGrid1.TabIndex = 9;
            // 
            // labinfo
            // 
            this.labinfo.Location = new System.Drawing.Point(16, 352);
            this.labinfo.Name = "labinfo";
            this.labinfo.Size = new System.Drawing.Size(560, 23);
            this.labinfo.TabIndex = 10;
            // 
            // FrmFPGAddData
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(592, 384);
            this.Controls.Add(this.labinfo);
            this.Controls.Add(this.c1FlexGrid1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.txtEdrq);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtStrq);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.labName);
            this.Controls.Add(this.txtBh);
            this.Controls.Add(this.label1);
            this.MaximizeBox = false;
            this.Name = "FrmFPGAddData";
            this.Text = "峰平谷数据补录";
            this.Load += new System.EventHandler(this.FrmFPGAddData_Load);
            ((System.ComponentModel.ISupportInitialize)(this.c1FlexGrid1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private void FrmFPGAddData_Load(object sender, System.EventArgs e)
        {
            fpg = new CFpg();
            txtBh.Text = cNum;
            labName.Text = cName;
            // Defaults the range to yesterday through today.
            txtStrq.Value = DateTime.Today.AddDays(-1);
            txtEdrq.Value = DateTime.Today;
        }

        private void button1_Click(object sender, System.EventArgs e)
        {
            queryData();
        }

        private void button2_Click(object sender, System.EventArgs e)
        {
            saveData();
            // Re-querying after the save reloads the grid and totals from what is now stored and
            // refreshes times for the next save.
            queryData();
        }

        //按时段列出起止读数，合计峰平谷电量
        private void queryData()
        {
            // Captured here so a save goes to the meter that was queried, even if the box was
            // edited since.
            timesBh = txtBh.Text.Trim();
            // Only the date part of each picker is passed, as yyyy-MM-dd text.
            times = fpg.createTimeArray(timesBh, txtStrq.Value.ToString("yyyy-MM-dd"), txtEdrq.Value.ToString("yyyy-MM-dd"));
            float feng = 0, ping = 0, gu = 0;
            fpg.FPGtj(times, ref feng, ref ping, ref gu);

            DataTable dt = new DataTable();
            dt.Columns.Add("起始时间");
            dt.Columns.Add("结束时间");
            dt.Columns.Add("类型");
            dt.Columns.Add("起始读数");
            dt.Columns.Add("结束读数");
            dt.Columns.Add("电量", typeof(float));
            for (int i = 0; i < times.Length; i++)
            {
                // Row order follows the array; with the header in grid row 0, slot i lands in grid
                // row i + 1, which saveData relies on.
                dt.Rows.Add(new object[] { times[i].sttimea, times[i].edtimea, times[i].lx, times[i].stNum, times[i].edNum, times[i].num });
            }
            c1FlexGrid1.DataSource = dt;
            for (int i = 1; i < c1FlexGrid1.Cols.Count; i++)
            {
                // Only the two reading columns stay editable; times, type and usage are read-only.
                c1FlexGrid1.Cols[i].AllowEditing = c1FlexGrid1.Cols[i].Name == "起始读数" || c1FlexGrid1.Cols[i].Name == "结束读数";
            }
            ResetColumnNames(ref c1FlexGrid1);
            c1FlexGrid1.AutoSizeCols();
            labinfo.Text = "峰：" + feng.ToString() + "    平：" + ping.ToString() + "    谷：" + gu.ToString();
        }

        //保存改过的读数：每个读数记在它的抄表时间上，替换查询出的电表在这一时间的原读数；清空或不是数字的读数不保存
        private void saveData()
        {
            if (times == null)
            {
                return;
            }
            string bh = timesBh.Replace("'", "''");
            ArrayList sqls = new ArrayList();
            for (int i = 0; i < times.Length; i++)
            {
                // Adjacent slots share a time, e.g. one ending 08:00 and the next starting 08:00;
                // both cells are added in order, and since each pair deletes before inserting, the
                // next slot's start is what remains if both were edited.
                addReading(sqls, bh, times[i].sttimea, times[i].stNum, c1FlexGrid1.Rows[i + 1]["起始读数"].ToString());
                addReading(sqls, bh, times[i].edtimea, times[i].edNum, c1FlexGrid1.Rows[i + 1]["结束读数"].ToString());
            }
            dataConection.Data.ExecuteNoneQueryMulti(sqls);
            MessageBox.Show("保存完成");
        }

        private void addReading(ArrayList sqls, string bh, string time, string oldNum, string num)
        {
            double value;
            // Skips text identical to what the query returned and anything double.TryParse
            // rejects, including an empty cell; the comparison is on text, so 100 retyped as 100.0
            // counts as a change.
            if (num == oldNum || !double.TryParse(num, out value))
            {
                return;
            }
            // Deletes every reading of this meter at this time whatever its plan, then inserts the
            // new value under the 峰平谷抄表计划 plan.
            sqls.Add("delete from 抄表_数据 where 电表编号='" + bh + "' and 抄表时间='" + time + "'");
            sqls.Add("insert into 抄表_数据 (计划名称,电表编号,电表度数,时间,抄表时间) values('峰平谷抄表计划','" + bh + "'," + value + ",getdate(),'" + time + "')");
        }
    }
}
