/*
 * Lets a user create or edit one schedule row of table 抄表_计划, choosing monthly, weekly, daily or
 * minute-interval recurrence with four radio buttons, while changeShow stacks the four option
 * group boxes in one spot and shows only the chosen one. The caller sets lx, id and jhmc before
 * the form loads. When lx is "修改", Load reads the row by id and splits its comma-separated 天 and
 * 时间 columns back into grids, check boxes or text boxes. On save, the same controls are joined
 * back into comma lists in a StruMeterSetTime, with sum holding the entry count, and handed to
 * Cmeter.saveStruJihua: button1 does this for new plans after a duplicate-name query, and button7
 * does it for edits. The monthly and daily grids keep row 0 as a title row, so every loop over
 * them starts at row 1.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ZhiBanCommon;
namespace Autometer
{
    public class frmTimeSeting : ZhiBanCommon.Form
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtJihuaname;
        private System.Windows.Forms.RadioButton radmonth;
        private System.Windows.Forms.RadioButton radweek;
        private System.Windows.Forms.RadioButton radday;
        private System.Windows.Forms.RadioButton radmin;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtMonTime;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Button button4;
        private ZhiBanCommon.MyC1FlexGrid c1FlexGrid1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox txtWeekTime;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.CheckBox chkWeekone;
        private System.Windows.Forms.CheckBox chkWeektwo;
        private System.Windows.Forms.CheckBox chkWeekthree;
        private System.Windows.Forms.CheckBox chkWeekfour;
        private System.Windows.Forms.CheckBox chkWeekfive;
        private System.Windows.Forms.CheckBox chkWeeksix;
        private System.Windows.Forms.CheckBox chkWeeksun;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        private ZhiBanCommon.MyC1FlexGrid c1FlexGrid2;
        private System.Windows.Forms.TextBox dayTime;
        private System.Windows.Forms.Button button6;
        private System.Windows.Forms.Button button5;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.TextBox txtMin;
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Created in Load in both modes; the save, edit and delete handlers call into it.
        /// </summary>
        Cmeter cmet;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button7;
        /// <summary>
        /// Key of the 抄表_计划 row read in edit mode; button7 copies it into the saved record.
        /// </summary>
        public int id;
        /// <summary>
        /// Selects the mode. "新增" enables only button1, and "修改" loads row id and enables only
        /// button7. Any other value runs neither Load branch and matches neither save check, so
        /// nothing is loaded or saved.
        /// </summary>
        public string lx="新增";
        /// <summary>
        /// Shown in the name box in edit mode, passed as the third argument of saveStruJihua by
        /// button7, and used as the key by the delete button.
        /// </summary>
        public string jhmc = "";

        public frmTimeSeting()
        {
            //
            // Windows 窗体设计器支持所必需的
            //
            InitializeComponent();
        }
      

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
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
            this.txtJihuaname = new System.Windows.Forms.TextBox();
            this.radmonth = new System.Windows.Forms.RadioButton();
            this.radweek = new System.Windows.Forms.RadioButton();
            this.radday = new System.Windows.Forms.RadioButton();
            this.radmin = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.c1FlexGrid1 = new ZhiBanCommon.MyC1FlexGrid();
            this.button4 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.txtMonTime = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.txtWeekTime = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.chkWeeksun = new System.Windows.Forms.CheckBox();
            this.chkWeeksix = new System.Windows.Forms.CheckBox();
            this.chkWeekfive = new System.Windows.Forms.CheckBox();
            this.chkWeekfour = new System.Windows.Forms.CheckBox();
            this.chkWeekthree = new System.Windows.Forms.CheckBox();
            this.chkWeektwo = new System.Windows.Forms.CheckBox();
            this.chkWeekone = new System.Windows.Forms.CheckBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.c1FlexGrid2 = new ZhiBanCommon.MyC1FlexGrid();
            this.button5 = new System.Windows.Forms.Button();
            this.button6 = new System.Windows.Forms.Button();
            this.label11 = new System.Windows.Forms.Label();
            this.dayTime = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.label14 = new System.Windows.Forms.Label();
            this.txtMin = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.button7 = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.c1FlexGrid1)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.c1FlexGrid2)).BeginInit();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(24, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(72, 23);
            this.label1.TabIndex = 0;
            this.label1.Text = "计划名称";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(24, 64);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(72, 23);
            this.label2.TabIndex = 1;
            this.label2.Text = "抄表时间";
            // 
            // txtJihuaname
            // 
            this.txtJihuaname.Location = new System.Drawing.Point(96, 20);
            this.txtJihuaname.Name = "txtJihuaname";
            this.txtJihuaname.Size = new System.Drawing.Size(168, 21);
            this.txtJihuaname.TabIndex = 2;
            this.txtJihuaname.Text = "";
            // 
            // radmonth
            // 
            this.radmonth.Checked = true;
            this.radmonth.Location = new System.Drawing.Point(48, 96);
            this.radmonth.Name = "radmonth";
            this.radmonth.TabIndex = 3;
            this.radmonth.TabStop = true;
            this.radmonth.Text = "每月";
            this.radmonth.CheckedChanged += new System.EventHandler(this.radmonth_CheckedChanged);
            // 
            // radweek
            // 
            this.radweek.Location = new System.Drawing.Point(48, 128);
            this.radweek.Name = "radweek";
            this.radweek.TabIndex = 4;
            this.radweek.Text = "每周";
            this.radweek.CheckedChanged += new System.EventHandler(this.radweek_CheckedChanged);
            // 
            // radday
            // 
            this.radday.Location = new System.Drawing.Point(48, 160);
            this.radday.Name = "radday";
            this.radday.TabIndex = 5;
            this.radday.Text = "每天";
            this.radday.CheckedChanged += new System.EventHandler(this.radday_CheckedChanged);
            // 
            // radmin
            // 
            this.radmin.Location = new System.Drawing.Point(48, 192);
            this.radmin.Name = "radmin";
            this.radmin.TabIndex = 6;
            this.radmin.Text = "分钟";
            this.radmin.CheckedChanged += new System.EventHandler(this.radmin_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.c1FlexGrid1);
            this.groupBox1.Controls.Add(this.button4);
            this.groupBox1.Controls.Add(this.button3);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.txtMonTime);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Location = new System.Drawing.Point(312, 72);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(384, 232);
            this.groupBox1.TabIndex = 7;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "每月";
            // 
            // c1FlexGrid1
            // 
            this.c1FlexGrid1.AllowEditing = false;
            this.c1FlexGrid1.ColumnInfo = "14,1,0,0,0,0,Columns:1{Width:10;}\t2{Width:40;Name:\"日期\";}\t3{Width:40;Name:\"时间\";}\t";
            this.c1FlexGrid1.Location = new System.Drawing.Point(176, 56);
            this.c1FlexGrid1.Name = "c1FlexGrid1";
            this.c1FlexGrid1.Rows.Count = 1;
            this.c1FlexGrid1.Rows.DefaultSize = 18;
            this.c1FlexGrid1.Rows.Fixed = 0;
            this.c1FlexGrid1.Size = new System.Drawing.Size(192, 160);
            this.c1FlexGrid1.TabIndex = 6;
            // 
            // button4
            // 
            this.button4.Location = new System.Drawing.Point(32, 192);
            this.button4.Name = "button4";
            this.button4.TabIndex = 5;
            this.button4.Text = "删  除";
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(32, 152);
            this.button3.Name = "button3";
            this.button3.TabIndex = 4;
            this.button3.Text = "添  加";
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(16, 104);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(144, 23);
            this.label5.TabIndex = 3;
            this.label5.Text = "输入格式：（26 8：30）";
            // 
            // txtMonTime
            // 
            this.txtMonTime.Location = new System.Drawing.Point(16, 72);
            this.txtMonTime.Name = "txtMonTime";
            this.txtMonTime.TabIndex = 2;
            this.txtMonTime.Text = "";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(16, 48);
            this.label4.Name = "label4";
            this.label4.TabIndex = 1;
            this.label4.Text = "起始时间";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(16, 24);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(168, 23);
            this.label3.TabIndex = 0;
            this.label3.Text = "请选择任务开始的时间和日期";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.txtWeekTime);
            this.groupBox2.Controls.Add(this.label8);
            this.groupBox2.Controls.Add(this.chkWeeksun);
            this.groupBox2.Controls.Add(this.chkWeeksix);
            this.groupBox2.Controls.Add(this.chkWeekfive);
            this.groupBox2.Controls.Add(this.chkWeekfour);
            this.groupBox2.Controls.Add(this.chkWeekthree);
            this.groupBox2.Controls.Add(this.chkWeektwo);
            this.groupBox2.Controls.Add(this.chkWeekone);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Location = new System.Drawing.Point(416, 24);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(384, 232);
            this.groupBox2.TabIndex = 8;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "每周";
            // 
            // txtWeekTime
            // 
            this.txtWeekTime.Location = new System.Drawing.Point(224, 80);
            this.txtWeekTime.Name = "txtWeekTime";
            this.txtWeekTime.TabIndex = 11;
            this.txtWeekTime.Text = "";
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(224, 56);
            this.label8.Name = "label8";
            this.label8.TabIndex = 10;
            this.label8.Text = "起始时间";
            // 
            // chkWeeksun
            // 
            this.chkWeeksun.Location = new System.Drawing.Point(120, 136);
            this.chkWeeksun.Name = "chkWeeksun";
            this.chkWeeksun.Size = new System.Drawing.Size(64, 24);
            this.chkWeeksun.TabIndex = 9;
            this.chkWeeksun.Text = "周日";
            // 
            // chkWeeksix
            // 
            this.chkWeeksix.Location = new System.Drawing.Point(120, 112);
            this.chkWeeksix.Name = "chkWeeksix";
            this.chkWeeksix.Size = new System.Drawing.Size(64, 24);
            this.chkWeeksix.TabIndex = 8;
            this.chkWeeksix.Text = "周六";
            // 
            // chkWeekfive
            // 
            this.chkWeekfive.Location = new System.Drawing.Point(120, 88);
            this.chkWeekfive.Name = "chkWeekfive";
            this.chkWeekfive.Size = new System.Drawing.Size(64, 24);
            this.chkWeekfive.TabIndex = 7;
            this.chkWeekfive.Text = "周五";
            // 
            // chkWeekfour
            // 
            this.chkWeekfour.Location = new System.Drawing.Point(32, 160);
            this.chkWeekfour.Name = "chkWeekfour";
            this.chkWeekfour.Size = new System.Drawing.Size(64, 24);
            this.chkWeekfour.TabIndex = 6;
            this.chkWeekfour.Text = "周四";
            // 
            // chkWeekthree
            // 
            this.chkWeekthree.Location = new System.Drawing.Point(32, 136);
            this.chkWeekthree.Name = "chkWeekthree";
            this.chkWeekthree.Size = new System.Drawing.Size(64, 24);
            this.chkWeekthree.TabIndex = 5;
            this.chkWeekthree.Text = "周三";
            // 
            // chkWeektwo
            // 
            this.chkWeektwo.Location = new System.Drawing.Point(32, 112);
            this.chkWeektwo.Name = "chkWeektwo";
            this.chkWeektwo.Size = new System.Drawing.Size(64, 24);
            this.chkWeektwo.TabIndex = 4;
            this.chkWeektwo.Text = "周二";
            // 
            // chkWeekone
            // 
            this.chkWeekone.Location = new System.Drawing.Point(32, 88);
            this.chkWeekone.Name = "chkWeekone";
            this.chkWeekone.Size = new System.Drawing.Size(64, 24);
            this.chkWeekone.TabIndex = 3;
            this.chkWeekone.Text = "周一";
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(24, 56);
            this.label7.Name = "label7";
            this.label7.TabIndex = 2;
            this.label7.Text = "选择下面的日期";
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(24, 32);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(168, 23);
            this.label6.TabIndex = 1;
            this.label6.Text = "请选择任务开始的时间和日期";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.c1FlexGrid2);
            this.groupBox3.Controls.Add(this.button5);
            this.groupBox3.Controls.Add(this.button6);
            this.groupBox3.Controls.Add(this.label11);
            this.groupBox3.Controls.Add(this.dayTime);
            this.groupBox3.Controls.Add(this.label10);
            this.groupBox3.Controls.Add(this.label9);
            this.groupBox3.Location = new System.Drawing.Point(168, 56);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(384, 232);
            this.groupBox3.TabIndex = 9;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "每天";
            // 
            // c1FlexGrid2
            // 
            this.c1FlexGrid2.AllowEditing = false;
            this.c1FlexGrid2.ColumnInfo = "12,1,0,0,0,0,Columns:1{Width:10;}\t2{Width:40;Name:\"时间\";}\t3{Name:\"时间\";}\t";
            this.c1FlexGrid2.Location = new System.Drawing.Point(176, 56);
            this.c1FlexGrid2.Name = "c1FlexGrid2";
            this.c1FlexGrid2.Rows.Count = 1;
            this.c1FlexGrid2.Rows.DefaultSize = 18;
            this.c1FlexGrid2.Rows.Fixed = 0;
            this.c1FlexGrid2.Size = new System.Drawing.Size(192, 160);
            this.c1FlexGrid2.TabIndex = 7;
            // 
            // button5
            // 
            this.button5.Location = new System.Drawing.Point(40, 192);
            this.button5.Name = "button5";
            this.button5.TabIndex = 6;
            this.button5.Text = "删  除";
            this.button5.Click += new System.EventHandler(this.button5_Click);
            // 
            // button6
            // 
            this.button6.Location = new System.Drawing.Point(40, 152);
            this.button6.Name = "button6";
            this.button6.TabIndex = 5;
            this.button6.Text = "添  加";
            this.button6.Click += new System.EventHandler(this.button6_Click);
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(16, 112);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(144, 23);
            this.label11.TabIndex = 4;
            this.label11.Text = "输入格式：（8：30）";
            // 
            // dayTime
            // 
            this.dayTime.Location = new System.Drawing.Point(16, 80);
            this.dayTime.Name = "dayTime";
            this.dayTime.TabIndex = 3;
            this.dayTime.Text = "";
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(16, 56);
            this.label10.Name = "label10";
            this.label10.TabIndex = 2;
            this.label10.Text = "起始时间";
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(16, 32);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(168, 23);
            this.label9.TabIndex = 1;
            this.label9.Text = "请选择任务开始的时间和日期";
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.label14);
            this.groupBox4.Controls.Add(this.txtMin);
            this.groupBox4.Controls.Add(this.label13);
            this.groupBox4.Controls.Add(this.label12);
            this.groupBox4.Location = new System.Drawing.Point(312, 24);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(384, 232);
            this.groupBox4.TabIndex = 10;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "分钟";
            // 
            // label14
            // 
            this.label14.Location = new System.Drawing.Point(16, 112);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(144, 23);
            this.label14.TabIndex = 4;
            this.label14.Text = "输入格式：（10）";
            // 
            // txtMin
            // 
            this.txtMin.Location = new System.Drawing.Point(16, 80);
            this.txtMin.Name = "txtMin";
            this.txtMin.TabIndex = 3;
            this.txtMin.Text = "";
            // 
            // label13
            // 
            this.label13.Location = new System.Drawing.Point(16, 56);
            this.label13.Name = "label13";
            this.label13.TabIndex = 2;
            this.label13.Text = "间隔分钟";
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(16, 32);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(168, 23);
            this.label12.TabIndex = 1;
            this.label12.Text = "请选择任务开始的时间和日期";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(40, 328);
            this.button1.Name = "button1";
            this.button1.TabIndex = 11;
            this.button1.Text = "保  存";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(264, 328);
            this.button2.Name = "button2";
            this.button2.TabIndex = 12;
            this.button2.Text = "删  除";
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button7
            // 
            this.button7.Location = new System.Drawing.Point(152, 328);
            this.button7.Name = "button7";
            this.button7.TabIndex = 14;
            this.button7.Text = "修  改";
            this.button7.Click += new System.EventHandler(this.button7_Click);
            // 
            // frmTimeSeting
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(616, 374);
            this.Controls.Add(this.button7);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.radmin);
            this.Controls.Add(this.radday);
            this.Controls.Add(this.radweek);
            this.Controls.Add(this.radmonth);
            this.Controls.Add(this.txtJihuaname);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox3);
            this.MaximizeBox = false;
            this.Name = "frmTimeSeting";
            this.Text = "抄表计划设置";
            this.Load += new System.EventHandler(this.frmTimeSeting_Load);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.c1FlexGrid1)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.c1FlexGrid2)).EndInit();
            this.groupBox4.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Load must run before any button handler, because it creates cmet and writes the title
        /// cells the grid loops skip.
        /// </summary>
        private void frmTimeSeting_Load(object sender, System.EventArgs e)
        {
            if(lx == "新增")
            {
                button1.Enabled = true;
                button7.Enabled = false;
                cmet = new Cmeter();
                // The designer leaves radmonth checked, so this shows the monthly box with the
                // others hidden.
                changeShow();

                //设置表头列名
                c1FlexGrid1.Rows[0]["日期"] = "日期";
                // Rows.Fixed is 0, so row 0 is an ordinary row; it holds these titles and every
                // add, delete and merge treats index 0 as the header.
                c1FlexGrid1.Rows[0]["时间"] = "时间";

                c1FlexGrid2.Rows[0]["时间"] = "时间";

            }
            if(lx == "修改")
            {
                button1.Enabled = false;
                button7.Enabled = true;

                cmet = new Cmeter();

                //设置表头列名
                c1FlexGrid1.Rows[0]["日期"] = "日期";
                c1FlexGrid1.Rows[0]["时间"] = "时间";

                c1FlexGrid2.Rows[0]["时间"] = "时间";

                string strSql = "select * from 抄表_计划 where id=" + id;
                // Assumes the query returns a row; dt.Rows[0] throws if id matches nothing.
                System.Data.DataTable dt = dataConection.Data.GetDataTable(strSql);
                string fanshi = dt.Rows[0]["方式"].ToString();
                string tian = dt.Rows[0]["天"].ToString();
                string shijian = dt.Rows[0]["时间"].ToString();
                // The name comes from jhmc as passed by the caller, not from the loaded row.
                txtJihuaname.Text = jhmc;

                if(fanshi == "月")
                {
                    radmonth.Checked = true;
                    // Days and times are parallel lists written by month_Merge, so entry i of each
                    // forms one pair; this relies on 时间 having at least as many entries as 天.
                    string[] strTian = tian.Split(',');
                    string[] strTime = shijian.Split(',');
                    for(int i =0;i < strTian.Length;i++)
                    {
                        c1FlexGrid1.Rows.Add();
                        // Index i+1 skips the title row. For example, 天 "5,20" with 时间
                        // "08:00,14:30" fills rows 1 and 2.
                        c1FlexGrid1.Rows[i+1]["日期"] = strTian[i];
                        c1FlexGrid1.Rows[i+1]["时间"] = strTime[i];
                    }
                }
                else if(fanshi == "周")
                {
                    radweek.Checked =true;
                    string[] strTian = tian.Split(',');
                    // Codes follow getWeekstr: 1 to 6 tick chkWeekone to chkWeeksix and 0 ticks
                    // chkWeeksun; any other code is ignored.
                    for( int i =0;i < strTian.Length;i++)
                    {
                        if(strTian[i] == "1")
                        {
                            chkWeekone.Checked =true;
                        }
                        else if(strTian[i] == "2")
                        {
                            chkWeektwo .Checked=true;
                        }
                        else if(strTian[i] == "3")
                        {
                            chkWeekthree.Checked=true;
                        }
                        else if(strTian[i] == "4")
                        {
                            chkWeekfour.Checked=true;
                        }
                        else if(strTian[i] == "5")
                        {
                            chkWeekfive.Checked =true;
                        }
                        else if(strTian[i] == "6")
                        {
                            chkWeeksix.Checked =true;
                        }
                        else if(strTian[i] == "0")
                        {
                            chkWeeksun.Checked=true;
                        }
                    }
                    //赋值时间
                    string[] strTime = shijian.Split(',');
                    if (strTime.Length >0)
                    {
                        // Only the first time is shown, because saving repeats the single week
                        // time once per selected day.
                        txtWeekTime.Text = strTime[0];
                    }
                }
                else if(fanshi == "天")
                {
                    radday.Checked=true;
                    string[] strTime = shijian.Split(',');
                    for(int i =0;i < strTime.Length ;i++)
                    {
                        c1FlexGrid2.Rows.Add();
                        c1FlexGrid2.Rows[i+1]["时间"] = strTime[i];
                    }

                }
                else if( fanshi=="分钟")
                {
                    radmin.Checked =true;
                    // The whole 时间 column is the interval, as saved from txtMin.
                    txtMin.Text = shijian;
                }
                else
                {
                    // 默认什么也不给
                    return;
                }
                // Needed for monthly plans: radmonth is already checked, so setting it again
                // raises no CheckedChanged and the box would otherwise stay as the designer placed
                // it.
                changeShow();

            }
        }

        #region ------------每月
        private void button3_Click(object sender, System.EventArgs e)
        {
            // The fixed January 1900 prefix lets the user type only day and time; January has 31
            // days, so any day from 1 to 31 parses. Full-width colons are turned into ASCII first,
            // so "26 8：30" becomes "1900-1-26 8:30".
            month_add("1900-1-"+txtMonTime.Text.Replace("：", ":"));
        }
        private void month_add(string strDatetime)
        {
            string strDate ="";
            string strTime ="";

            try
            {
                // On a parse failure the exception is thrown before either ref value is assigned,
                // and the return below adds no row.
                convert_day_time(strDatetime ,ref  strDate , ref strTime );
            }
            catch (System.FormatException)
            {
                System.Windows.Forms.MessageBox.Show("输入格式不正确");
                return;
            }

            // Rows.Add appends at the end, so Count-1 is the new row. From the title row alone,
            // Count goes 1 → 2 and the pair lands in row 1.
            c1FlexGrid1.Rows.Add();
            int sum = c1FlexGrid1.Rows.Count;
            c1FlexGrid1.Rows[sum-1]["日期"] = strDate;
            c1FlexGrid1.Rows[sum-1]["时间"] = strTime;

        }
        /// <summary>
        /// 直接转换日期和时间
        /// </summary>
        /// <param name="strDatetime"></param>
        /// <param name="strDate"></param>
        /// <param name="strTime"></param>
        private void convert_day_time(string strDatetime , ref string strDate , ref string strTime)
        {
            // Parsing follows the current culture. Day and time are formatted with leading zeros,
            // so "1900-1-5 8:30" gives "05" and "08:30".
            System.DateTime currTime = System.Convert.ToDateTime(strDatetime );
            strDate  = currTime.ToString("dd");
            strTime  = currTime.ToString("HH:mm");

        }

        private void button4_Click(object sender, System.EventArgs e)
        {
            month_del(c1FlexGrid1);
        }
        private void month_del(MyC1FlexGrid dgv)
        {
            // Row is the grid's current row; when it is the title row, nothing is removed, so the
            // titles survive.
            int curr = dgv.Row;
            if(curr ==0)
            {
                return;
            }
            dgv.Rows.Remove(curr);


        }
        #endregion


        #region ------------------ 每天
        private void button6_Click(object sender, System.EventArgs e)
        {
            // Same colon replacement as the monthly entry, so "8：30" is accepted.
            day_add(dayTime.Text.Replace("：", ":"));
        }
        private void day_add(string strTime)
        {
            try
            {
                // A time-only string parses to today at that time, and only HH:mm is kept, so
                // "8:30" becomes "08:30"; "25:00" throws FormatException and no row is added.
                strTime = System.Convert.ToDateTime(strTime).ToString("HH:mm");
            }
            catch (System.FormatException)
            {
                System.Windows.Forms.MessageBox.Show("输入格式不正确");
                return;
            }

            c1FlexGrid2.Rows.Add();
            int sum = c1FlexGrid2.Rows.Count;
            c1FlexGrid2.Rows[sum-1]["时间"] = strTime;
        }
        private void button5_Click(object sender, System.EventArgs e)
        {
            day_del(c1FlexGrid2);
        }
        private void day_del(MyC1FlexGrid dgv)
        {
            int curr = dgv.Row;
            if(curr ==0)
            {
                return;
            }
            dgv.Rows.Remove(curr);
        }

        //分钟间隔须是调度能整除的非零整数
        private static bool isMinuteInterval(string text)
        {
            short minutes;
            // Accepts any non-zero whole number that fits in a short. "10" and "-5" pass; "0",
            // "abc", "" and "40000" fail.
            return short.TryParse(text, out minutes) && minutes != 0;
        }

        /// <summary>
        /// Builds the record from whichever mode is checked. All four radios sit directly on the
        /// form, so at most one branch runs.
        /// </summary>
        private void button1_Click(object sender, System.EventArgs e)
        {
            //保存修改
            StruMeterSetTime stJihua = new StruMeterSetTime();
            stJihua.day = "";
            stJihua.time = "";
            stJihua.sum = 1;
            stJihua.jihuaName ="";
            stJihua.fanshi = "";

            if(radday.Checked)
            {
                stJihua.jihuaName = txtJihuaname.Text;
                // With no grid rows the merged string is empty, yet Split still returns one
                // element, so sum becomes 1.
                day_Merge(ref stJihua.time );
                string[] times = stJihua.time.Split(',');
                stJihua.sum =times.Length ;
                stJihua.fanshi ="天";
            }
            if(radmonth.Checked)
            {
                stJihua.jihuaName = txtJihuaname.Text;
                month_Merge(ref stJihua.day  ,ref stJihua.time );
                string[] days = stJihua.day.Split(',');
                stJihua.sum = days.Length ;
                stJihua.fanshi ="月";
            }
            if(radweek.Checked)
            {
                stJihua.jihuaName = txtJihuaname.Text;
                stJihua.day = getWeekstr();
                string[] days = stJihua.day.Split(',');
                stJihua.sum =days.Length ;
                //需要时间个数相同
                string weekTimes = "";
                // The time list must match the day count. With Monday and Wednesday checked and
                // "8:30" typed, day is "1,3" and time is "8:30,8:30". The week time text is copied
                // as typed, without parsing.
                for( int i = 0; i < stJihua.sum;i++)
                {
                    if(weekTimes!="")
                    {
                        weekTimes += "," + txtWeekTime.Text;
                    }
                    else
                    {
                        weekTimes = txtWeekTime.Text;
                    }
                }
                stJihua.time = weekTimes;
                stJihua.fanshi ="周";

            }
            if(radmin.Checked)
            {
                stJihua.jihuaName = txtJihuaname.Text;
                stJihua.sum =1;
                stJihua.fanshi="分钟";
                stJihua.time = txtMin.Text;
                // Only minute mode validates its value here; the other modes rely on the checks
                // made when their rows were added.
                if(!isMinuteInterval(stJihua.time))
                {
                    System.Windows.Forms.MessageBox.Show("输入格式不正确");
                    return;
                }
            }


            //测试字段是否合法
            if(stJihua.jihuaName=="")
            {
                System.Windows.Forms.MessageBox.Show("计划名称不能为空");
                return;
            }
            
            string strSql;
            System.Data.DataTable dt;

            // 测试计划名称是否合法
            if(lx == "新增")
            {
                // 查询计划名称是否存在
                strSql = "select * from 抄表_计划 where 计划名称='"+ stJihua.jihuaName.Replace("'", "''")+"'";
                // Single quotes in the name are doubled so the name stays inside the SQL string
                // literal; any matching row blocks the save.
                dt = dataConection.Data.GetDataTable(strSql);
                if(dt.Rows.Count >0)
                {
                    System.Windows.Forms.MessageBox.Show("已经有同名的计划，请重新输入计划名称");
                    return;
                }


                // In new mode the third argument is empty.
                cmet.saveStruJihua(stJihua,lx,"");

                System.Windows.Forms.MessageBox.Show("保存完成");

                // The form closes only after a save; every earlier return leaves it open with the
                // input intact.
                Close();
            }


        }
        #endregion

        /// <summary>
        /// 合并执行时间天方式
        /// </summary>
        private void day_Merge(ref string strTimes)
        {
            // Cleared first because the ref target is the caller's field. Rows "08:00" and "12:00"
            // give "08:00,12:00".
            strTimes="";
            for(int i=1;i<c1FlexGrid2.Rows.Count ;i++) 
            {
                if(strTimes=="")
                {
                    strTimes = c1FlexGrid2.Rows[i]["时间"].ToString();
                }
                else
                {
                    strTimes = strTimes +","+ c1FlexGrid2.Rows[i]["时间"].ToString();
                }

            }		
        }
        private void month_Merge(ref string strDates,ref string strTimes)
        {
            // Days and times are appended together, so position k in both lists stays one pair, as
            // Load expects when splitting them.
            strDates ="";
            strTimes ="";
            for(int i=1;i<c1FlexGrid1.Rows.Count ;i++) 
            {
                if(strDates=="")
                {
                    strDates = c1FlexGrid1.Rows[i]["日期"].ToString();
                    strTimes = c1FlexGrid1.Rows[i]["时间"].ToString();
                }
                else
                {
                    strDates = strDates +","+ c1FlexGrid1.Rows[i]["日期"].ToString();
                    strTimes = strTimes +","+ c1FlexGrid1.Rows[i]["时间"].ToString();
                }

            }
        }

        /// <summary>
        /// 合并周方式日期
        /// </summary>
        /// <returns></returns>
        private string getWeekstr()
        {
            // Order is always Monday to Saturday, then Sunday as 0. Saturday plus Sunday gives
            // "6,0"; no box checked gives "".
            string day="";
            if(chkWeekone.Checked)
            {
                if(day=="")
                {
                    day="1";
                }
                else
                {
                    day += ",1";
                }
            }
            if(chkWeektwo.Checked)
            {
                if(day=="")
                {
                    day="2";
                }
                else
                {
                    day += ",2";
                }
            }
            if(chkWeekthree.Checked)
            {
                if(day=="")
                {
                    day="3";
                }
                else
                {
                    day += ",3";
                }
            }
            if(chkWeekfour.Checked)
            {
                if(day=="")
                {
                    day="4";
                }
                else
                {
                    day += ",4";
                }
            }
            if(chkWeekfive.Checked)
            {
                if(day=="")
                {
                    day="5";
                }
                else
                {
                    day += ",5";
                }
            }
            if(chkWeeksix.Checked)
            {
                if(day=="")
                {
                    day="6";
                }
                else
                {
                    day += ",6";
                }
            }
            if(chkWeeksun.Checked)
            {
                if(day=="")
                {
                    day="0";
                }
                else
                {
                    day += ",0";
                }
            }

            return(day);
        }

        private void button2_Click(object sender, System.EventArgs e)
        {
            // Deletes by jhmc rather than id, and the form stays open afterwards.
            cmet.delStruJihua(jhmc);
            System.Windows.Forms.MessageBox.Show("删除完成");
        }

        private void radmonth_CheckedChanged(object sender, System.EventArgs e)
        {
            // The radio being unchecked and the one being checked both raise CheckedChanged, so
            // changeShow can run twice per switch; each run rebuilds visibility from the current
            // Checked values, so the result is the same.
            changeShow();
        }

        private void radweek_CheckedChanged(object sender, System.EventArgs e)
        {
            changeShow();
        }

        private void radday_CheckedChanged(object sender, System.EventArgs e)
        {
            changeShow();
        }

        private void radmin_CheckedChanged(object sender, System.EventArgs e)
        {
            changeShow();
        }

        private void changeShow()
        {
            groupBox1.Visible =false;
            groupBox2.Visible =false;
            groupBox3.Visible =false;
            groupBox4.Visible =false;
            // Every box is moved onto groupBox3's position, so whichever box is visible appears in
            // the same place.
            groupBox1.Top = groupBox3.Top;
            groupBox1.Left = groupBox3.Left;
            groupBox2.Top = groupBox3.Top;
            groupBox2.Left = groupBox3.Left;
            groupBox4.Top = groupBox3.Top;
            groupBox4.Left = groupBox3.Left;

            if(radday.Checked)
            {
                groupBox3.Visible=true;
            }
            if(radweek.Checked)
            {
                groupBox2.Visible=true;
            }
            if(radmonth.Checked)
            {
                groupBox1.Visible=true;
            }
            if(radmin.Checked)
            {
                groupBox4.Visible = true;
            }
        }

        /// <summary>
        /// Mirrors button1_Click's record building but also carries id, skips the duplicate-name
        /// query, and saves only when lx is "修改".
        /// </summary>
        private void button7_Click(object sender, System.EventArgs e)
        {
            // 修改
            //保存修改
            StruMeterSetTime stJihua = new StruMeterSetTime();
            stJihua.day = "";
            stJihua.time = "";
            stJihua.sum = 1;
            stJihua.jihuaName ="";
            stJihua.fanshi = "";
            // The only field button1 never sets; it ties the record to the row loaded in Load.
            stJihua.id=id;

            if(radday.Checked)
            {
                stJihua.jihuaName = txtJihuaname.Text;
                day_Merge(ref stJihua.time );
                string[] times = stJihua.time.Split(',');
                stJihua.sum =times.Length ;
                stJihua.fanshi ="天";
            }
            if(radmonth.Checked)
            {
                stJihua.jihuaName = txtJihuaname.Text;
                month_Merge(ref stJihua.day  ,ref stJihua.time );
                string[] days = stJihua.day.Split(',');
                stJihua.sum = days.Length ;
                stJihua.fanshi ="月";
            }
            if(radweek.Checked)
            {
                stJihua.jihuaName = txtJihuaname.Text;
                stJihua.day = getWeekstr();
                string[] days = stJihua.day.Split(',');
                stJihua.sum =days.Length ;
                //需要时间个数相同
                string weekTimes = "";
                for( int i = 0; i < stJihua.sum;i++)
                {
                    if(weekTimes!="")
                    {
                        weekTimes += "," + txtWeekTime.Text;
                    }
                    else
                    {
                        weekTimes = txtWeekTime.Text;
                    }
                }
                stJihua.time = weekTimes;
                stJihua.fanshi ="周";

            }
            if(radmin.Checked)
            {
                stJihua.jihuaName = txtJihuaname.Text;
                stJihua.sum =1;
                stJihua.fanshi="分钟";
                stJihua.time = txtMin.Text;
                if(!isMinuteInterval(stJihua.time))
                {
                    System.Windows.Forms.MessageBox.Show("输入格式不正确");
                    return;
                }
            }
            //测试字段是否合法
            if(stJihua.jihuaName=="")
            {
                System.Windows.Forms.MessageBox.Show("计划名称不能为空");
                return;
            }

            if(lx == "修改")
            {

                // jhmc, the name the form was opened with, is passed alongside the record, whose
                // name may have been edited.
                cmet.saveStruJihua(stJihua,lx,jhmc);

                System.Windows.Forms.MessageBox.Show("修改完成");

                Close();
            }

        }
    }
}
