/*
 * A form for picking a time range and either departments or meter groups, then running stored
 * procedures whose results fill two grids: one for totals and one for detail. Load fills both
 * trees and seeds the range pickers. Checking tree nodes keeps DeptCode or GroupID in step with
 * the checked node. Button1_Click works out DateBegin and DateEnd from the chosen date mode, calls
 * QueryTotal and then QueryMingXi, and shows the grid picked by radioButton6 or radioButton7. The
 * two trees share one position, as do the two grids, and only their visibility changes.
 */
using System;
using System.Data;
using System.Windows.Forms;
using TELLEVAN.CommonClass;
using ZhiBanCommon;

namespace Autometer
{
    public class FrmYongDianTongJi : ZhiBanCommon.Form
    {
        internal Panel Panel1;
        internal GroupBox GroupBox1;
        internal DateTimePicker DateTimePicker4;
        internal DateTimePicker DateTimePicker3;
        internal DateTimePicker DateTimePicker2;
        internal DateTimePicker DateTimePicker1;
        internal RadioButton RadioButton3;
        internal RadioButton RadioButton2;
        internal RadioButton RadioButton1;
        internal Label Label1;
        internal Button Button1;
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Cached form returned by DefInstance; it is replaced once the previous form has been
        /// disposed.
        /// </summary>
        private static FrmYongDianTongJi defInstance;
        private Panel panel2;
        private Panel panel3;
        public TELLEVAN.Windows.Forms.TreeView TreeView1;
        private GroupBox groupBox2;
        private GroupBox groupBox3;
        private Panel panel4;
        private RadioButton radioButton4;
        private RadioButton radioButton5;
        public TELLEVAN.Windows.Forms.TreeView TreeView2;

        private Panel panel5;
        private RadioButton radioButton6;
        private RadioButton radioButton7;
        private MyC1FlexGrid c1FlexGrid1;
        private MyC1FlexGrid c1FlexGrid2;
        /// <summary>
        /// Shared by the tree loads and both queries, so after a search it holds the last statement
        /// and result, which come from QueryMingXi.
        /// </summary>
        private DataTable dt;
        private string sql = "";


        /// <summary>
        /// Set in Button1_Click before either query runs, then put into the SQL text through
        /// DateTime's default string conversion.
        /// </summary>
        private DateTime DateBegin, DateEnd; //查询时间
        // 本窗体查询范围：年月日时分，包括按月/按天/按时间段
        private string DeptCode;
        /// <summary>
        /// NodeID of the checked group node, kept up to date by TreeView2_AfterCheck in the same
        /// way as DeptCode.
        /// </summary>
        private string GroupID;

        public FrmYongDianTongJi()
        {
            //该调用是 Windows 窗体设计器所必需的。
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null)
                    components.Dispose();
            base.Dispose(disposing);
        }

        #region   组件设计器生成的代码

        //注意:  以下过程是 Windows 窗体设计器所必需的
        //可以使用 Windows 窗体设计器来修改它。  
        //不要使用代码编辑器修改它。
        private void InitializeComponent()
        {
            Panel1 = new Panel();
            GroupBox1 = new GroupBox();
            DateTimePicker4 = new DateTimePicker();
            DateTimePicker3 = new DateTimePicker();
            DateTimePicker2 = new DateTimePicker();
            DateTimePicker1 = new DateTimePicker();
            RadioButton3 = new RadioButton();
            RadioButton2 = new RadioButton();
            RadioButton1 = new RadioButton();
            Label1 = new Label();
            Button1 = new Button();
            panel2 = new Panel();
            groupBox2 = new GroupBox();
            TreeView2 = new TELLEVAN.Windows.Forms.TreeView();
            TreeView1 = new TELLEVAN.Windows.Forms.TreeView();
            panel4 = new Panel();
            radioButton4 = new RadioButton();
            radioButton5 = new RadioButton();
            panel3 = new Panel();
            groupBox3 = new GroupBox();
            c1FlexGrid2 = new MyC1FlexGrid();
            c1FlexGrid1 = new MyC1FlexGrid();
            panel5 = new Panel();
            radioButton7 = new RadioButton();
            radioButton6 = new RadioButton();
            Panel1.SuspendLayout();
            GroupBox1.SuspendLayout();
            panel2.SuspendLayout();
            groupBox2.SuspendLayout();
            panel4.SuspendLayout();
            panel3.SuspendLayout();
            groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) c1FlexGrid2).BeginInit();
            ((System.ComponentModel.ISupportInitialize) c1FlexGrid1).BeginInit();
            panel5.SuspendLayout();
            SuspendLayout();
            // 
            // Panel1
            // 
            Panel1.Controls.Add(GroupBox1);
            Panel1.Dock = DockStyle.Top;
            Panel1.Location = new System.Drawing.Point(0, 0);
            Panel1.Name = "Panel1";
            Panel1.Size = new System.Drawing.Size(1024, 80);
            Panel1.TabIndex = 14;
            // 
            // GroupBox1
            // 
            GroupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            GroupBox1.Controls.Add(DateTimePicker4);
            GroupBox1.Controls.Add(DateTimePicker3);
            GroupBox1.Controls.Add(DateTimePicker2);
            GroupBox1.Controls.Add(DateTimePicker1);
            GroupBox1.Controls.Add(RadioButton3);
            GroupBox1.Controls.Add(RadioButton2);
            GroupBox1.Controls.Add(RadioButton1);
            GroupBox1.Controls.Add(Label1);
            GroupBox1.Controls.Add(Button1);
            GroupBox1.Location = new System.Drawing.Point(8, 4);
            GroupBox1.Name = "GroupBox1";
            GroupBox1.Size = new System.Drawing.Size(1000, 64);
            GroupBox1.TabIndex = 0;
            GroupBox1.TabStop = false;
            // 
            // DateTimePicker4
            // 
            DateTimePicker4.CustomFormat = "yyyy-MM-dd HH:mm";
            DateTimePicker4.Enabled = false;
            DateTimePicker4.Format = DateTimePickerFormat.Custom;
            DateTimePicker4.Location = new System.Drawing.Point(632, 24);
            DateTimePicker4.Name = "DateTimePicker4";
            DateTimePicker4.Size = new System.Drawing.Size(136, 21);
            DateTimePicker4.TabIndex = 6;
            // 
            // DateTimePicker3
            // 
            DateTimePicker3.CustomFormat = "yyyy-MM-dd HH:mm";
            DateTimePicker3.Enabled = false;
            DateTimePicker3.Format = DateTimePickerFormat.Custom;
            DateTimePicker3.Location = new System.Drawing.Point(480, 24);
            DateTimePicker3.Name = "DateTimePicker3";
            DateTimePicker3.Size = new System.Drawing.Size(136, 21);
            DateTimePicker3.TabIndex = 5;
            // 
            // DateTimePicker2
            // 
            DateTimePicker2.CustomFormat = "yyyy-MM-dd";
            DateTimePicker2.Enabled = false;
            DateTimePicker2.Format = DateTimePickerFormat.Custom;
            DateTimePicker2.Location = new System.Drawing.Point(264, 24);
            DateTimePicker2.Name = "DateTimePicker2";
            DateTimePicker2.Size = new System.Drawing.Size(96, 21);
            DateTimePicker2.TabIndex = 4;
            // 
            // DateTimePicker1
            // 
            DateTimePicker1.CustomFormat = "yyyy-MM";
            DateTimePicker1.Format = DateTimePickerFormat.Custom;
            DateTimePicker1.Location = new System.Drawing.Point(96, 24);
            DateTimePicker1.Name = "DateTimePicker1";
            DateTimePicker1.Size = new System.Drawing.Size(72, 21);
            DateTimePicker1.TabIndex = 3;
            // 
            // RadioButton3
            // 
            RadioButton3.Location = new System.Drawing.Point(400, 24);
            RadioButton3.Name = "RadioButton3";
            RadioButton3.Size = new System.Drawing.Size(80, 24);
            RadioButton3.TabIndex = 2;
            RadioButton3.Text = "按时间段";
            RadioButton3.CheckedChanged += RadioButton3_CheckedChanged;
            // 
            // RadioButton2
            // 
            RadioButton2.Location = new System.Drawing.Point(208, 24);
            RadioButton2.Name = "RadioButton2";
            RadioButton2.Size = new System.Drawing.Size(56, 24);
            RadioButton2.TabIndex = 1;
            RadioButton2.Text = "按天";
            RadioButton2.CheckedChanged += RadioButton2_CheckedChanged;
            // 
            // RadioButton1
            // 
            RadioButton1.Checked = true;
            RadioButton1.Location = new System.Drawing.Point(40, 24);
            RadioButton1.Name = "RadioButton1";
            RadioButton1.Size = new System.Drawing.Size(56, 24);
            RadioButton1.TabIndex = 0;
            RadioButton1.TabStop = true;
            RadioButton1.Text = "按月";
            RadioButton1.CheckedChanged += RadioButton1_CheckedChanged;
            // 
            // Label1
            // 
            Label1.Location = new System.Drawing.Point(616, 32);
            Label1.Name = "Label1";
            Label1.Size = new System.Drawing.Size(16, 23);
            Label1.TabIndex = 7;
            Label1.Text = "~";
            // 
            // Button1
            // 
            Button1.Anchor = AnchorStyles.Right;
            Button1.Location = new System.Drawing.Point(792, 24);
            Button1.Name = "Button1";
            Button1.Size = new System.Drawing.Size(128, 23);
            Button1.TabIndex = 13;
            Button1.Text = "查   询";
            Button1.Click += Button1_Click;
            // 
            // panel2
            // 
            panel2.Controls.Add(groupBox2);
            panel2.Dock = DockStyle.Left;
            panel2.Location = new System.Drawing.Point(0, 80);
            panel2.Name = "panel2";
            panel2.Size = new System.Drawing.Size(324, 558);
            panel2.TabIndex = 15;
            // 
            // groupBox2
            // 
            groupBox2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            groupBox2.Controls.Add(TreeView2);
            groupBox2.Controls.Add(TreeView1);
            groupBox2.Controls.Add(panel4);
            groupBox2.Location = new System.Drawing.Point(8, 8);
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new System.Drawing.Size(312, 532);
            groupBox2.TabIndex = 0;
            groupBox2.TabStop = false;
            groupBox2.Text = "部门与分组选择";
            // 
            // TreeView2
            // 
            TreeView2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            TreeView2.CheckBoxes = true;
            TreeView2.DataSource = null;
            TreeView2.ImageIndex = -1;
            TreeView2.Location = new System.Drawing.Point(3, 64);
            TreeView2.Name = "TreeView2";
            TreeView2.NodeDataColName = "NodeData";
            TreeView2.NodeIDColName = "ID";
            TreeView2.NodeIndexColName = "NodeIndex";
            TreeView2.NodeMemoColName = "NodeMemo";
            TreeView2.NodeSerialColName = "NodeSerial";
            TreeView2.NodeTextColName = "cName";
            TreeView2.NodeTypeColName = "NodeType";
            TreeView2.ParentNodeIDColName = "FaID";
            TreeView2.SelectedImageIndex = -1;
            TreeView2.SelectedMode = TELLEVAN.Windows.Forms.NodeSelectedMode.SUBNODE;
            TreeView2.Size = new System.Drawing.Size(306, 464);
            TreeView2.SortColName = "ParentNodeID";
            TreeView2.TabIndex = 6;
            TreeView2.Tag = "9999";
            TreeView2.AfterCheck += TreeView2_AfterCheck;
            TreeView2.AfterSelect += TreeView2_AfterSelect;
            // 
            // TreeView1
            // 
            TreeView1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            TreeView1.CheckBoxes = true;
            TreeView1.DataSource = null;
            TreeView1.ImageIndex = -1;
            TreeView1.Location = new System.Drawing.Point(3, 64);
            TreeView1.Name = "TreeView1";
            TreeView1.NodeDataColName = "NodeData";
            TreeView1.NodeIDColName = "NodeID";
            TreeView1.NodeIndexColName = "NodeIndex";
            TreeView1.NodeMemoColName = "NodeMemo";
            TreeView1.NodeSerialColName = "NodeSerial";
            TreeView1.NodeTextColName = "NodeText";
            TreeView1.NodeTypeColName = "NodeType";
            TreeView1.ParentNodeIDColName = "ParentNodeID";
            TreeView1.SelectedImageIndex = -1;
            TreeView1.SelectedMode = TELLEVAN.Windows.Forms.NodeSelectedMode.SUBNODE;
            TreeView1.Size = new System.Drawing.Size(306, 465);
            TreeView1.SortColName = "ParentNodeID";
            TreeView1.TabIndex = 5;
            TreeView1.Tag = "9999";
            TreeView1.AfterCheck += TreeView1_AfterCheck;
            TreeView1.AfterSelect += TreeView1_AfterSelect;
            // 
            // panel4
            // 
            panel4.Controls.Add(radioButton4);
            panel4.Controls.Add(radioButton5);
            panel4.Dock = DockStyle.Top;
            panel4.Location = new System.Drawing.Point(3, 17);
            panel4.Name = "panel4";
            panel4.Size = new System.Drawing.Size(306, 47);
            panel4.TabIndex = 2;
            // 
            // radioButton4
            // 
            radioButton4.Checked = true;
            radioButton4.Location = new System.Drawing.Point(36, 12);
            radioButton4.Name = "radioButton4";
            radioButton4.TabIndex = 0;
            radioButton4.TabStop = true;
            radioButton4.Text = "按部门";
            radioButton4.CheckedChanged += radioButton4_CheckedChanged;
            // 
            // radioButton5
            // 
            radioButton5.Location = new System.Drawing.Point(152, 12);
            radioButton5.Name = "radioButton5";
            radioButton5.TabIndex = 1;
            radioButton5.Text = "按分组";
            radioButton5.CheckedChanged += radioButton5_CheckedChanged;
            // 
            // panel3
            // 
            panel3.Controls.Add(groupBox3);
            panel3.Dock = DockStyle.Fill;
            panel3.Location = new System.Drawing.Point(324, 80);
            panel3.Name = "panel3";
            panel3.Size = new System.Drawing.Size(700, 558);
            panel3.TabIndex = 16;
            // 
            // groupBox3
            // 
            groupBox3.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            groupBox3.Controls.Add(c1FlexGrid2);
            groupBox3.Controls.Add(c1FlexGrid1);
            groupBox3.Controls.Add(panel5);
            groupBox3.Location = new System.Drawing.Point(8, 8);
            groupBox3.Name = "groupBox3";
            groupBox3.Size = new System.Drawing.Size(684, 532);
            groupBox3.TabIndex = 0;
            groupBox3.TabStop = false;
            groupBox3.Text = "用电合计与明细查看";
            // 
            // c1FlexGrid2
            // 
            c1FlexGrid2.AllowEditing = false;
            c1FlexGrid2.ColumnInfo = "10,1,0,0,0,0,Columns:";
            c1FlexGrid2.Dock = DockStyle.Fill;
            c1FlexGrid2.Location = new System.Drawing.Point(3, 68);
            c1FlexGrid2.Name = "c1FlexGrid2";
            c1FlexGrid2.Rows.DefaultSize = 18;
            c1FlexGrid2.Size = new System.Drawing.Size(678, 461);
            c1FlexGrid2.TabIndex = 2;
            // 
            // c1FlexGrid1
            // 
            c1FlexGrid1.AllowEditing = false;
            c1FlexGrid1.ColumnInfo = "10,1,0,0,0,0,Columns:";
            c1FlexGrid1.Dock = DockStyle.Fill;
            c1FlexGrid1.Location = new System.Drawing.Point(3, 68);
            c1FlexGrid1.Name = "c1FlexGrid1";
            c1FlexGrid1.Rows.DefaultSize = 18;
            c1FlexGrid1.Size = new System.Drawing.Size(678, 461);
            c1FlexGrid1.TabIndex = 1;
            // 
            // panel5
            // 
            panel5.Controls.Add(radioButton7);
            panel5.Controls.Add(radioButton6);
            panel5.Dock = DockStyle.Top;
            panel5.Location = new System.Drawing.Point(3, 17);
            panel5.Name = "panel5";
            panel5.Size = new System.Drawing.Size(678, 51);
            panel5.TabIndex = 0;
            // 
            // radioButton7
            // 
            radioButton7.Location = new System.Drawing.Point(352, 12);
            radioButton7.Name = "radioButton7";
            radioButton7.TabIndex = 1;
            radioButton7.Text = "用电明细";
            radioButton7.CheckedChanged += radioButton7_CheckedChanged;
            // 
            // radioButton6
            // 
            radioButton6.Checked = true;
            radioButton6.Location = new System.Drawing.Point(164, 12);
            radioButton6.Name = "radioButton6";
            radioButton6.TabIndex = 0;
            radioButton6.TabStop = true;
            radioButton6.Text = "用电合计";
            radioButton6.CheckedChanged += radioButton6_CheckedChanged;
            // 
            // FrmYongDianTongJi
            // 
            AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            ClientSize = new System.Drawing.Size(1024, 638);
            Controls.Add(panel3);
            Controls.Add(panel2);
            Controls.Add(Panel1);
            Name = "FrmYongDianTongJi";
            Text = "用电统计";
            WindowState = FormWindowState.Maximized;
            Load += FrmYongDianTongJi_Load;
            Panel1.ResumeLayout(false);
            GroupBox1.ResumeLayout(false);
            panel2.ResumeLayout(false);
            groupBox2.ResumeLayout(false);
            panel4.ResumeLayout(false);
            panel3.ResumeLayout(false);
            groupBox3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize) c1FlexGrid2).EndInit();
            ((System.ComponentModel.ISupportInitialize) c1FlexGrid1).EndInit();
            panel5.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Creates the form on first use and again after the cached one is disposed; otherwise it
        /// returns the same form.
        /// </summary>
        public static FrmYongDianTongJi DefInstance
        {
            get
            {
                if (defInstance == null)
                {
                    defInstance = new FrmYongDianTongJi();
                }
                else if (defInstance.IsDisposed)
                {
                    defInstance = new FrmYongDianTongJi();
                }
                return defInstance;
            }
        }


        private void FrmYongDianTongJi_Load(object sender, EventArgs e)
        {
            // Start with the range pickers holding ModCommon's begin and end values, so range mode
            // has a value before the user edits it.
            DateTimePicker3.Value = ModCommon.ShouldShowMachiningBeginDate; //赋初值
            DateTimePicker4.Value = ModCommon.ShouldShowMachiningEndDate;
            // Loading marks a default node as checked in each tree, and WinForms raises AfterCheck
            // for programmatic checks too, which is how DeptCode and GroupID first get values.
            LoadDepartmentTree(); //部门
            LoadMeterGroup(); //分组
            // TreeView1 is shown first to match radioButton4, which starts checked.
            TreeView1.Visible = true;
            TreeView2.Visible = false;
        }


        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string QuoteSql(string value)
        {
            // Null becomes "", and each single quote is doubled so the value stays inside a T-SQL
            // string literal, e.g. a'b becomes a''b.
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// 加载部门树
        /// </summary>
        private void LoadDepartmentTree()
        {
            // The user ID is fixed at 1; only the culture name comes from outside and is quoted.
            sql = "dbo.TELLEVAN_sp_GetDeptTree_Ref  @p_UserID=1,@p_Language='" + QuoteSql(Program.GetCultureName()) + "'";
            dt = dataConection.Data.GetDataTable(sql);
            TreeView1.DataSource = dt;
            // Only top-level nodes are visited: the node with ID "001" is checked and every other
            // root is cleared.
            foreach (TELLEVAN.Windows.Forms.TreeNode node in TreeView1.Nodes)
            {
                if (node.NodeID == "001")
                {
                    node.Checked = true;
                }
                else
                {
                    node.Checked = false;
                }
            }
        }

        /// <summary>
        /// 加载分组树
        /// </summary>
        private void LoadMeterGroup()
        {
            // The union puts a row with ID 0 and FaID -1 in front of the undeleted groups;
            // TreeView2 reads the ID, FaID and cName columns as set in the designer.
            sql =
                "select 0 as [ID],-1 as [FaID],'所有分组' as [cName],0 as [cCode] union select [ID],[FaID],[cName],[cCode] from dbZhiBan.dbo.sb_MeterGroup where bDel<>1 order by [cCode]";
            dt = dataConection.Data.GetDataTable(sql);
            TreeView2.DataSource = dt;
            foreach (TELLEVAN.Windows.Forms.TreeNode node in TreeView2.Nodes)
            {
                // "0" is the ID of the row added by the union, so that row starts checked.
                if (node.NodeID == "0")
                {
                    node.Checked = true;
                }
                else
                {
                    node.Checked = false;
                }
            }
        }


        /// <summary>
        /// Sets visibility without reading Checked, so it runs on both the check and the uncheck of
        /// radioButton5.
        /// </summary>
        private void radioButton5_CheckedChanged(object sender, EventArgs e)
        {
            TreeView1.Visible = false;
            TreeView2.Visible = true;
        }

        private void radioButton4_CheckedChanged(object sender, EventArgs e)
        {
            TreeView1.Visible = true;
            TreeView2.Visible = false;
        }

        /// <summary>
        /// Selecting a node also checks it, which goes through TreeView1_AfterCheck and updates
        /// DeptCode.
        /// </summary>
        private void TreeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            e.Node.Checked = true;
        }

        private void TreeView2_AfterSelect(object sender, TreeViewEventArgs e)
        {
            e.Node.Checked = true;
        }

        private void Button1_Click(object sender, EventArgs e)
        {
            if (radioButton4.Checked)
            {
                // Only the tree matching the current selection mode is checked for a chosen node;
                // the key for the other mode is ignored.
                if (DeptCode == "")
                {
                    MessageBox.Show("请选择部门。");
                    return;
                }
            }
            else if (radioButton5.Checked)
            {
                if (GroupID == "")
                {
                    MessageBox.Show("请选择分组。");
                    return;
                }
            }
            // The button is re-enabled and the cursor restored on both the success path and the
            // exception path.
            Button1.Enabled = false;
            Cursor = Cursors.WaitCursor;
            try
            {
                //查询时间该处理为起始与结束时间了
                if (RadioButton1.Checked)
                {
                    // Month mode passes the picker's "yyyy-MM" text to ModCommon to get the start
                    // and end of that month.
                    DateBegin = ModCommon.get_SingleMonthFinanceBeginDate(DateTimePicker1.Text);
                    DateEnd = ModCommon.get_SingleMonthFinanceEndDate(DateTimePicker1.Text);
                }
                else if (RadioButton2.Checked)
                {
                    DateBegin = ModCommon.get_SingleDayFinanceBeginDate(DateTimePicker2.Text);
                    DateEnd = ModCommon.get_SingleDayFinanceEndDate(DateTimePicker2.Text);
                }
                else if (RadioButton3.Checked)
                {
                    // Range mode takes the picker values as they are, down to the minute shown by
                    // the "yyyy-MM-dd HH:mm" format.
                    DateBegin = DateTimePicker3.Value;
                    DateEnd = DateTimePicker4.Value;
                }

                //合计
                QueryTotal();
                //明细
                QueryMingXi();
                // Visibility is set again after binding so the grid shown matches radioButton6 or
                // radioButton7.
                if (radioButton6.Checked)
                {
                    c1FlexGrid1.Visible = true;
                    c1FlexGrid2.Visible = false;
                }
                else if (radioButton7.Checked)
                {
                    c1FlexGrid1.Visible = false;
                    c1FlexGrid2.Visible = true;
                }
                Button1.Enabled = true;
                Cursor = Cursors.Default;
            }
            catch (Exception exception)
            {
                // Shows the full exception text, including the stack trace.
                MessageBox.Show(exception.ToString());
                Button1.Enabled = true;
                Cursor = Cursors.Default;
            }
        }


        /// <summary>
        /// 合计
        /// </summary>
        private void QueryTotal()
        {
            if (radioButton4.Checked)
            {
                // @p_type is 0 for departments with an empty group ID, and 1 for groups with an
                // empty department code.
                sql = "HD_sp_YongDianTongJi @p_begintime='" + DateBegin + "',@p_endtime='" + DateEnd +
                      "',@p_type=0,@p_deptcode='" + QuoteSql(DeptCode) + "',@p_groupID=''";
            }
            else if (radioButton5.Checked)
            {
                sql = "HD_sp_YongDianTongJi @p_begintime='" + DateBegin + "',@p_endtime='" + DateEnd +
                      "',@p_type=1,@p_deptcode='',@p_groupID='" + QuoteSql(GroupID) + "'";
            }
            dt = dataConection.Data.GetDataTable(sql);
            c1FlexGrid1.DataSource = dt;
            var com = new Common();
            com.addSequenceC1(c1FlexGrid1);
            // Column headings are applied after binding because binding a new DataTable rebuilds
            // the grid's columns.
            ResetColumnNames(ref c1FlexGrid1);
        }



        /// <summary>
        /// 查询用电统计明细
        /// </summary>
        private void QueryMingXi()
        {
            // The detail procedure is given only the time range and an empty @p_MeterCode; the
            // department or group choice is not passed to it.
            sql = "HD_sp_GetMeterDetails @p_Begin='" + DateBegin + "',@p_End='" + DateEnd + "',@p_MeterCode=''";
            dt = dataConection.Data.GetDataTable(sql);
            c1FlexGrid2.DataSource = dt;
            ResetColumnNames(ref c1FlexGrid2);
        }


        private void radioButton7_CheckedChanged(object sender, EventArgs e)
        {
            c1FlexGrid1.Visible = false;
            c1FlexGrid2.Visible = true;
        }

        private void radioButton6_CheckedChanged(object sender, EventArgs e)
        {
            c1FlexGrid1.Visible = true;
            c1FlexGrid2.Visible = false;
        }

        /// <summary>
        /// A check takes that node's ID; an uncheck falls back to the first node that is still
        /// checked, or "" if there is none.
        /// </summary>
        private void TreeView2_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Checked)
            {
                GroupID = ((TELLEVAN.Windows.Forms.TreeNode) e.Node).NodeID;
            }
            else
            {
                GroupID = CheckedNodeID(TreeView2.Nodes);
            }
        }

        /// <summary>
        /// Example: root A is unchecked and has a checked child A1, and root B is checked.
        /// Unchecking B sets DeptCode to A1's ID, because the search reaches A's children before B.
        /// </summary>
        private void TreeView1_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Checked)
            {
                DeptCode = ((TELLEVAN.Windows.Forms.TreeNode) e.Node).NodeID;
            }
            else
            {
                DeptCode = CheckedNodeID(TreeView1.Nodes);
            }
        }

        /// <summary>
        /// 树中第一个勾选节点的编号，没有勾选时为空
        /// </summary>
        private static string CheckedNodeID(TreeNodeCollection nodes)
        {
            // The search is depth-first: each node is tested before its children, and siblings are
            // tested in order, so the first match in that order wins.
            foreach (TELLEVAN.Windows.Forms.TreeNode node in nodes)
            {
                if (node.Checked)
                {
                    return node.NodeID;
                }
                string nodeID = CheckedNodeID(node.Nodes);
                if (nodeID != "")
                {
                    return nodeID;
                }
            }
            return "";
        }


        /// <summary>
        /// Acts only when its button becomes checked: it unchecks the other two date modes and
        /// enables only its own picker, which is why a picker other than DateTimePicker1 starts
        /// disabled.
        /// </summary>
        private void RadioButton1_CheckedChanged(object sender, EventArgs e)
        {
            if (RadioButton1.Checked)
            {
                DateTimePicker1.Enabled = true;
                RadioButton2.Checked = false;
                DateTimePicker2.Enabled = false;
                RadioButton3.Checked = false;
                DateTimePicker3.Enabled = false;
                DateTimePicker4.Enabled = false;
            }
        }

        private void RadioButton2_CheckedChanged(object sender, EventArgs e)
        {
            if (RadioButton2.Checked)
            {
                RadioButton1.Checked = false;
                DateTimePicker1.Enabled = false;
                DateTimePicker2.Enabled = true;
                RadioButton3.Checked = false;
                DateTimePicker3.Enabled = false;
                DateTimePicker4.Enabled = false;
            }
        }

        private void RadioButton3_CheckedChanged(object sender, EventArgs e)
        {
            if (RadioButton3.Checked)
            {
                RadioButton1.Checked = false;
                DateTimePicker1.Enabled = false;
                RadioButton2.Checked = false;
                DateTimePicker2.Enabled = false;
                DateTimePicker3.Enabled = true;
                DateTimePicker4.Enabled = true;
            }
        }

        /// <summary>
        /// Besides the base reset, this applies the column headings to both grids again.
        /// </summary>
        public override void ResetText()
        {
            base.ResetText();
            ResetColumnNames(ref c1FlexGrid1);
            ResetColumnNames(ref c1FlexGrid2);
        }
    }
}
