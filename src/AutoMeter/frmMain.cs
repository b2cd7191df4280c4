/*
 * Main window of the meter-reading program. It lists the reading plans from Cmeter in a grid and
 * opens the plan, plan-meter, peak/flat/valley and usage-statistics forms from the menu. It also
 * stores the current readings of the plans that Cmeter flags on each new clock minute. The plan
 * list is rebuilt on Load and on every Activated, so changes made in the child forms appear when
 * focus comes back. A one-second timer drives the schedule, and lastMinute keeps readMeters from
 * running twice within the same minute.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace Autometer
{
    /// <summary>
    /// 抄表主窗口：列出抄表计划，打开各设置界面，每分钟按计划抄表
    /// </summary>
    public class frmMain : ZhiBanCommon.Form
    {
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.MenuItem menuItem5;
        private System.Windows.Forms.MenuItem menuItem6;
        private ZhiBanCommon.MyC1FlexGrid c1FlexGrid1;
        private System.Windows.Forms.Timer timer1;
        private System.ComponentModel.IContainer components;

        private static frmMain defInstance;
        /// <summary>
        /// Creates the form on first use, and again whenever the previous instance has been
        /// disposed, for example after the window was closed. Main runs the application on this
        /// instance.
        /// </summary>
        public static frmMain DefInstance
        {
            get
            {
                if (defInstance == null || defInstance.IsDisposed)
                    defInstance = new frmMain();
                return defInstance;
            }
        }

        /// <summary>
        /// Supplies the plan array to both queryData and readMeters; readMeters also uses it for
        /// the isJihua check.
        /// </summary>
        Cmeter cmet = new Cmeter();
        //上次抄表的分钟
        private string lastMinute = "";

        public frmMain()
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
            this.components = new System.ComponentModel.Container();
            this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.c1FlexGrid1 = new ZhiBanCommon.MyC1FlexGrid();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.c1FlexGrid1)).BeginInit();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                this.menuItem1,
                                                                this.menuItem2,
                                                                this.menuItem3,
                                                                this.menuItem4,
                                                                this.menuItem5,
                                                                this.menuItem6});
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 0;
            this.menuItem1.Text = "新增计划";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 1;
            this.menuItem2.Text = "修改计划";
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 2;
            this.menuItem3.Text = "计划电表";
            this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 3;
            this.menuItem4.Text = "峰平谷设置";
            this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 4;
            this.menuItem5.Text = "峰平谷统计分析";
            this.menuItem5.Click += new System.EventHandler(this.menuItem5_Click);
            // 
            // menuItem6
            // 
            this.menuItem6.Index = 5;
            this.menuItem6.Text = "用电统计";
            this.menuItem6.Click += new System.EventHandler(this.menuItem6_Click);
            // 
            // c1FlexGrid1
            // 
            this.c1FlexGrid1.AllowEditing = false;
            this.c1FlexGrid1.ColumnInfo = "10,1,0,0,0,0,Columns:";
            this.c1FlexGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.c1FlexGrid1.Name = "c1FlexGrid1";
            this.c1FlexGrid1.Rows.DefaultSize = 18;
            this.c1FlexGrid1.TabIndex = 0;
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // frmMain
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(640, 400);
            this.Controls.Add(this.c1FlexGrid1);
            this.Menu = this.mainMenu1;
            this.Name = "frmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "自动抄表";
            this.Activated += new System.EventHandler(this.frmMain_Activated);
            this.Load += new System.EventHandler(this.frmMain_Load);
            ((System.ComponentModel.ISupportInitialize)(this.c1FlexGrid1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private void frmMain_Load(object sender, System.EventArgs e)
        {
            queryData();
        }

        /// <summary>
        /// Reloading on every activation picks up plans added or changed in frmTimeSeting once this
        /// window regains focus.
        /// </summary>
        private void frmMain_Activated(object sender, System.EventArgs e)
        {
            queryData();
        }

        //查询抄表计划
        private void queryData()
        {
            // Builds one grid row per plan. The DataTable column names become the grid's column
            // names, and ResetColumnNames then copies them into header row 0.
            StruMeterSetTime[] x = cmet.getStruJihua();
            DataTable dt = new DataTable();
            dt.Columns.Add("id", typeof(int));
            dt.Columns.Add("计划名称");
            dt.Columns.Add("方式");
            dt.Columns.Add("次数", typeof(int));
            dt.Columns.Add("天");
            dt.Columns.Add("时间");
            for (int i = 0; i < x.Length; i++)
            {
                dt.Rows.Add(new object[] { x[i].id, x[i].jihuaName, x[i].fanshi, x[i].sum, x[i].day, x[i].time });
            }
            c1FlexGrid1.DataSource = dt;
            ResetColumnNames(ref c1FlexGrid1);
        }

        private void menuItem1_Click(object sender, System.EventArgs e)
        {
            frmTimeSeting frm = new frmTimeSeting();
            frm.lx = "新增";
            frm.Show();
        }

        private void menuItem2_Click(object sender, System.EventArgs e)
        {
            int row = c1FlexGrid1.Row;
            // Row 0 is the header row, so a value below 1 means no plan row is current and nothing
            // opens.
            if (row < 1)
            {
                return;
            }
            // Opens a new editor on each click and tells it which plan to edit by id and name. The
            // add-plan item passes neither.
            frmTimeSeting frm = new frmTimeSeting();
            frm.lx = "修改";
            frm.id = Convert.ToInt32(c1FlexGrid1.Rows[row]["id"]);
            frm.jhmc = c1FlexGrid1.Rows[row]["计划名称"].ToString();
            frm.Show();
        }

        private void menuItem3_Click(object sender, System.EventArgs e)
        {
            int row = c1FlexGrid1.Row;
            if (row < 1)
            {
                return;
            }
            // Unlike the plan editor, the plan-meter form is a shared instance, so JihuaName must
            // be set before Show.
            frmSetJihuaMeter.DefInstance.JihuaName = c1FlexGrid1.Rows[row]["计划名称"].ToString();
            frmSetJihuaMeter.DefInstance.Show();
        }

        private void menuItem4_Click(object sender, System.EventArgs e)
        {
            frmFPGseting.DefInstance.Show();
        }

        private void menuItem5_Click(object sender, System.EventArgs e)
        {
            frmFPGbrowse.DefInstance.Show();
        }

        private void menuItem6_Click(object sender, System.EventArgs e)
        {
            FrmYongDianTongJi.DefInstance.Show();
        }

        #region 按计划抄表

        private void timer1_Tick(object sender, System.EventArgs e)
        {
            //每分钟检查一次
            string minute = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
            // The timer fires every second, so the formatted minute is compared with the last one
            // read. lastMinute starts empty, so the first tick reads at once. Any change of the
            // minute text also triggers a read, including a clock moved backwards.
            if (minute == lastMinute)
            {
                return;
            }
            lastMinute = minute;
            readMeters();
        }

        /// <summary>
        /// 到时的计划，读取其电表的当前读数并保存
        /// </summary>
        private void readMeters()
        {
            StruMeterSetTime[] x = cmet.getStruJihua();
            // Only the entries whose bzhi is true after isJihua are read below.
            cmet.isJihua(ref x);
            for (int i = 0; i < x.Length; i++)
            {
                if (!x[i].bzhi)
                {
                    continue;
                }
                // Doubling single quotes keeps a plan name that contains a quote inside the SQL
                // literal. The join lists this plan's meters with their rows in 抄表_电表编号. Meters
                // with a null current reading are left out, which keeps Convert.ToSingle from
                // being handed DBNull.
                string sql = "select b.* from 抄表_计划任务电表 a, 抄表_电表编号 b where a.电表编号=b.电表编号 and a.计划名称='" + x[i].jihuaName.Replace("'", "''") + "' and b.当前读数 is not null";
                DataTable dt = dataConection.Data.GetDataTable(sql);
                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    struMeter meter;
                    meter.meterName = dt.Rows[j]["电表名称"].ToString();
                    meter.meterNumber = dt.Rows[j]["电表编号"].ToString();
                    meter.bumen = dt.Rows[j]["部门编号"].ToString();
                    meter.currentNum = Convert.ToSingle(dt.Rows[j]["当前读数"]);
                    // Stores the reading under this plan and meter number through the shared
                    // peak/flat/valley settings form.
                    frmFPGseting.DefInstance.saveMeterdata(x[i].jihuaName, meter.meterNumber, meter.currentNum);
                }
            }
        }

        #endregion
    }
}
