/*
 * Form for maintaining the time periods in 抄表_峰平谷时段设置, each tagged with one of the three types
 * offered in cmbLx. Load creates the CFpg helper before the first queryData, which binds the
 * sorted table to the grid and shows the total hours that CFpg computes. Add and delete write
 * straight to the table and then call CFpg.saveFPGjh. Double-clicking a grid row copies it into
 * the inputs so that it can be deleted. saveMeterdata separately records a meter reading scaled by
 * that meter's ratio.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using System.Data;
using ZhiBanCommon;

namespace Autometer
{
    public class frmFPGseting : ZhiBanCommon.Form
    {
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox cmbLx;
        private System.Windows.Forms.TextBox txtSttime;
        private System.Windows.Forms.TextBox txtEdtime;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button3;
        private ZhiBanCommon.MyC1FlexGrid c1FlexGrid1;
        private System.Windows.Forms.Label labinfo;

        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.Container components = null;

        private static frmFPGseting defInstance;
        public frmFPGseting()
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
        /// 设计器支持所需的方法 - 不要使用代码编辑器
        /// 修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.labinfo = new System.Windows.Forms.Label();
            this.button3 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.txtEdtime = new System.Windows.Forms.TextBox();
            this.txtSttime = new System.Windows.Forms.TextBox();
            this.cmbLx = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.c1FlexGrid1 = new ZhiBanCommon.MyC1FlexGrid();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.c1FlexGrid1)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.labinfo);
            this.groupBox1.Controls.Add(this.button3);
            this.groupBox1.Controls.Add(this.button2);
            this.groupBox1.Controls.Add(this.button1);
            this.groupBox1.Controls.Add(this.txtEdtime);
            this.groupBox1.Controls.Add(this.txtSttime);
            this.groupBox1.Controls.Add(this.cmbLx);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(16, 16);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(240, 296);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            // 
            // labinfo
            // 
            this.labinfo.AutoSize = true;
            this.labinfo.Location = new System.Drawing.Point(24, 256);
            this.labinfo.Name = "labinfo";
            this.labinfo.Size = new System.Drawing.Size(0, 17);
            this.labinfo.TabIndex = 9;
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(136, 176);
            this.button3.Name = "button3";
            this.button3.TabIndex = 8;
            this.button3.Text = "test";
            this.button3.Visible = false;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(136, 224);
            this.button2.Name = "button2";
            this.button2.TabIndex = 7;
            this.button2.Text = "删  除";
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(24, 224);
            this.button1.Name = "button1";
            this.button1.TabIndex = 6;
            this.button1.Text = "添  加";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // txtEdtime
            // 
            this.txtEdtime.Location = new System.Drawing.Point(80, 92);
            this.txtEdtime.Name = "txtEdtime";
            this.txtEdtime.Size = new System.Drawing.Size(120, 21);
            this.txtEdtime.TabIndex = 5;
            this.txtEdtime.Text = "";
            // 
            // txtSttime
            // 
            this.txtSttime.Location = new System.Drawing.Point(80, 60);
            this.txtSttime.Name = "txtSttime";
            this.txtSttime.Size = new System.Drawing.Size(120, 21);
            this.txtSttime.TabIndex = 4;
            this.txtSttime.Text = "";
            // 
            // cmbLx
            // 
            this.cmbLx.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbLx.Items.AddRange(new object[] {
                                                                "峰",
                                                                "平",
                                                                "谷"});
            this.cmbLx.Location = new System.Drawing.Point(80, 28);
            this.cmbLx.Name = "cmbLx";
            this.cmbLx.Size = new System.Drawing.Size(121, 20);
            this.cmbLx.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(16, 96);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(64, 23);
            this.label3.TabIndex = 2;
            this.label3.Text = "结束时间";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(16, 64);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(64, 24);
            this.label2.TabIndex = 1;
            this.label2.Text = "起始时间";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(16, 32);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 23);
            this.label1.TabIndex = 0;
            this.label1.Text = "时段类型";
            // 
            // c1FlexGrid1
            // 
            this.c1FlexGrid1.AllowEditing = false;
            this.c1FlexGrid1.ColumnInfo = "10,1,0,0,0,0,Columns:";
            this.c1FlexGrid1.Location = new System.Drawing.Point(264, 24);
            this.c1FlexGrid1.Name = "c1FlexGrid1";
            this.c1FlexGrid1.Rows.DefaultSize = 18;
            this.c1FlexGrid1.Size = new System.Drawing.Size(368, 288);
            this.c1FlexGrid1.TabIndex = 1;
            this.c1FlexGrid1.DoubleClick += new System.EventHandler(this.c1FlexGrid1_DoubleClick);
            // 
            // frmFPGseting
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(648, 334);
            this.Controls.Add(this.c1FlexGrid1);
            this.Controls.Add(this.groupBox1);
            this.MaximizeBox = false;
            this.Name = "frmFPGseting";
            this.Text = "峰平谷设置";
            this.Load += new System.EventHandler(this.frmFPGseting_Load);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.c1FlexGrid1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
        /// <summary>
        /// Returns one shared form, and builds a new one when none exists yet or the previous one
        /// has been disposed.
        /// </summary>
        public static frmFPGseting DefInstance
        {
            get
            {
                if (defInstance == null || defInstance.IsDisposed)
                    defInstance = new frmFPGseting();
                return defInstance;
            }
        }
        CFpg fpg;
        /// <summary>
        /// fpg must exist before queryData runs, because queryData calls FPGread and checkFpg on
        /// it.
        /// </summary>
        private void frmFPGseting_Load(object sender, System.EventArgs e)
        {
            fpg = new CFpg();
            queryData();
        }

        /// <summary>
        /// queryData and saveFPGjh still run when addproc returned early on bad input.
        /// </summary>
        private void button1_Click(object sender, System.EventArgs e)
        {
            addproc();
            queryData();
            fpg.saveFPGjh();

        }

        /// <summary>
        /// delProc already calls saveFPGjh, so this handler only refreshes the grid and confirms.
        /// </summary>
        private void button2_Click(object sender, System.EventArgs e)
        {
            delProc();
            queryData();
            MessageBox.Show("删除完成");
        }
        /// <summary>
        /// button3 is created with Visible set to false, so this handler runs only if the button is
        /// shown.
        /// </summary>
        private void button3_Click(object sender, System.EventArgs e)
        {
            saveMeterdata("试", "200908060065", 10);
        }

        private void c1FlexGrid1_DoubleClick(object sender, System.EventArgs e)
        {
            getDetailData();
        }

        /// <summary>
        /// Rebinds the grid to a fresh copy of the table ordered by start time, then reapplies
        /// column names and the widths of the first three columns.
        /// </summary>
        private void queryData()
        {
            string sql = "select * from 抄表_峰平谷时段设置 order by 起始时间";
            DataTable dt = dataConection.Data.GetDataTable(sql);
            this.c1FlexGrid1.DataSource = dt;
            ResetColumnNames(ref c1FlexGrid1);
            this.c1FlexGrid1.Cols[0].Width = 80;
            this.c1FlexGrid1.Cols[1].Width = 80;
            this.c1FlexGrid1.Cols[2].Width = 80;

            struFPGtime[] x = fpg.FPGread();
            float sum = fpg.checkFpg(x);
            labinfo.Text = "计划总小时数：" + sum.ToString();
        }

        private static string sqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        private void addproc()
        {
            string sql,sttime,edtime;
            try
            {
                // Convert.ToDateTime normalises the entry to two-digit HH:mm, so "8:05" is stored
                // as "08:05" and delProc's text comparison can match it. Input that cannot be
                // parsed raises FormatException and nothing is inserted.
                sttime=Convert.ToDateTime(this.txtSttime.Text).ToString("HH:mm");
                edtime=Convert.ToDateTime( this.txtEdtime.Text).ToString("HH:mm");
            }
            catch (FormatException)
            {
                MessageBox.Show("输入格式不正确");
                return;
            }
            sql = "insert into 抄表_峰平谷时段设置 (时间类型,起始时间,结束时间) values('" + sqlText(this.cmbLx.Text) + "','" + sttime
                + "','" + edtime + "')";
            dataConection.Data.ExecuteNoneQuery(sql);
            MessageBox.Show("添加完成");
        }

        /// <summary>
        /// Fills the three inputs from the grid's current row, the usual step before pressing
        /// delete.
        /// </summary>
        private void getDetailData()
        {
            int row = this.c1FlexGrid1.Row;
            this.cmbLx.Text = this.c1FlexGrid1.Rows[row]["时间类型"].ToString();
            this.txtSttime.Text = this.c1FlexGrid1.Rows[row]["起始时间"].ToString();
            this.txtEdtime.Text = this.c1FlexGrid1.Rows[row]["结束时间"].ToString();
        }

        private void delProc()
        {
            string sql,sttime,edtime;
            DateTime time;
            // Times are normalised the same way as in addproc, so a row entered as "8:05" is found
            // as "08:05"; text that does not parse is used as typed. Every row matching the type,
            // start time and end time is deleted.
            sttime = DateTime.TryParse(this.txtSttime.Text, out time) ? time.ToString("HH:mm") : this.txtSttime.Text;
            edtime = DateTime.TryParse(this.txtEdtime.Text, out time) ? time.ToString("HH:mm") : this.txtEdtime.Text;
            sql = "delete from 抄表_峰平谷时段设置 where 时间类型='" + sqlText(this.cmbLx.Text) + "' and 起始时间='" + sqlText(sttime) + "' and 结束时间='" + sqlText(edtime) + "' ";
            dataConection.Data.ExecuteNoneQuery(sql);

            fpg.saveFPGjh();

        }

        #region 请求抄表

        /// <summary>
        /// The reading is multiplied by 互感倍率 from the meter's row in 抄表_电表编号, and the factor stays
        /// 1 when the meter is not found or the field is blank. For example, a reading of 10 with a
        /// ratio of 50 is stored as 500. 时间 takes the server's getdate(), while 抄表时间 holds the
        /// local time to the minute.
        /// </summary>
        public void saveMeterdata(string jihuaName, string meterNumber, float num)
        {
            string sql;
            DataTable dt;
            string shijanShi;
            shijanShi = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
            sql="select *  from 抄表_电表编号 where 电表编号='" + sqlText(meterNumber) +"' ";
            dt=dataConection.Data.GetDataTable(sql);
            double huGanFactor=1;
                if (dt.Rows.Count > 0)
                {
                    if (dt.Rows[0]["互感倍率"] != null && dt.Rows[0]["互感倍率"].ToString() != "")
                    {
                        huGanFactor = Convert.ToDouble(dt.Rows[0]["互感倍率"].ToString());
                    }
                }
            num *= (float)huGanFactor;
            sql = "insert into 抄表_数据 (计划名称,电表编号,电表度数,时间," +
                                                    "抄表时间) values('" + sqlText(jihuaName) + "','" + sqlText(meterNumber) + "','" + num + "',getdate(),'" + shijanShi +
                                                    "')";
            dataConection.Data.ExecuteNoneQuery(sql);  
        }

        #endregion

        /// <summary>
        /// Also reapplies the grid's column names whenever the text is reset.
        /// </summary>
        public override void ResetText()
        {
            base.ResetText();
            ResetColumnNames(ref c1FlexGrid1);

        }
    }

}
