/*
 * Queries electricity-meter peak, flat and valley usage over a chosen date range, either summed
 * over all meters or in detail for one meter code, and shows the resulting table in a grid. The
 * search button picks the stored procedure from the radio buttons, binds the returned DataTable to
 * the grid, then sizes and renames its columns. The grid's context menu copies the current
 * selection to the clipboard, saves the grid as an Excel file, or opens the data-entry form.
 * DefInstance keeps one shared form that is rebuilt once disposed.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using ZhiBanCommon;

namespace Autometer
{
	/// <summary>
	/// Summary description for frmFPGbrowse.
	/// </summary>
	public class frmFPGbrowse : ZhiBanCommon.Form
	{
		System.Windows.Forms.Label label1;
		System.Windows.Forms.Label label2;
        System.Windows.Forms.RadioButton radioButton1;
		System.Windows.Forms.RadioButton radioButton2;
		System.Windows.Forms.Label label3;
		System.Windows.Forms.Button button1;
        ZhiBanCommon.MyC1FlexGrid c1FlexGrid1;
		System.Windows.Forms.DateTimePicker txtStrq;
		System.Windows.Forms.DateTimePicker txtEdrq;
		System.Windows.Forms.TextBox textBh;
        System.Windows.Forms.ContextMenu contextMenu1;
		System.Windows.Forms.MenuItem menuItem1;
		System.Windows.Forms.MenuItem menuItem2;
		System.Windows.Forms.MenuItem menuItem3;
	
		private System.ComponentModel.Container components = null;
        private static frmFPGbrowse defInstance;
	
		CFpg fpg; 

		public frmFPGbrowse()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.txtStrq = new System.Windows.Forms.DateTimePicker();
			this.txtEdrq = new System.Windows.Forms.DateTimePicker();
			this.radioButton1 = new System.Windows.Forms.RadioButton();
			this.radioButton2 = new System.Windows.Forms.RadioButton();
			this.label3 = new System.Windows.Forms.Label();
			this.textBh = new System.Windows.Forms.TextBox();
			this.button1 = new System.Windows.Forms.Button();
			this.c1FlexGrid1 = new ZhiBanCommon.MyC1FlexGrid();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			((System.ComponentModel.ISupportInitialize)(this.c1FlexGrid1)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 24);
			this.label1.Name = "label1";
			this.label1.TabIndex = 0;
			this.label1.Text = "起始时间";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(208, 24);
			this.label2.Name = "label2";
			this.label2.TabIndex = 1;
			this.label2.Text = "结束时间";
			// 
			// txtStrq
			// 
			this.txtStrq.Location = new System.Drawing.Point(80, 20);
			this.txtStrq.Name = "txtStrq";
			this.txtStrq.Size = new System.Drawing.Size(112, 21);
			this.txtStrq.TabIndex = 2;
			// 
			// txtEdrq
			// 
			this.txtEdrq.Location = new System.Drawing.Point(272, 20);
			this.txtEdrq.Name = "txtEdrq";
			this.txtEdrq.Size = new System.Drawing.Size(112, 21);
			this.txtEdrq.TabIndex = 3;
			// 
			// radioButton1
			// 
			this.radioButton1.Checked = true;
			this.radioButton1.Location = new System.Drawing.Point(408, 8);
			this.radioButton1.Name = "radioButton1";
			this.radioButton1.Size = new System.Drawing.Size(48, 24);
			this.radioButton1.TabIndex = 4;
			this.radioButton1.TabStop = true;
			this.radioButton1.Text = "汇总";
			// 
			// radioButton2
			// 
			this.radioButton2.Location = new System.Drawing.Point(408, 32);
			this.radioButton2.Name = "radioButton2";
			this.radioButton2.Size = new System.Drawing.Size(48, 24);
			this.radioButton2.TabIndex = 5;
			this.radioButton2.Text = "明细";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(472, 24);
			this.label3.Name = "label3";
			this.label3.TabIndex = 6;
			this.label3.Text = "电表编号";
			// 
			// textBh
			// 
			this.textBh.Location = new System.Drawing.Point(536, 20);
			this.textBh.Name = "textBh";
			this.textBh.Size = new System.Drawing.Size(120, 21);
			this.textBh.TabIndex = 7;
            this.textBh.Text = "";
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(672, 20);
			this.button1.Name = "button1";
			this.button1.TabIndex = 8;
			this.button1.Text = "查  询";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// c1FlexGrid1
			// 
			this.c1FlexGrid1.ColumnInfo = "17,1,0,0,0,0,Columns:9{Width:0;Name:\"部门\";Caption:\"部门\";}\t10{Width:0;Name:\"电表\";" +
				"Caption:\"电表\";}\t11{Width:0;Name:\"总电量\";Caption:\"总电量\";}\t12{Width:0;Name:\"峰\";Capti" +
				"on:\"峰\";}\t13{Width:0;Name:\"平\";Caption:\"平\";}\t14{Width:0;Name:\"谷\";Caption:\"谷\";}" +
				"\t15{Name:\"平\";Caption:\"平\";}\t16{Name:\"谷\";Caption:\"谷\";}\t";
			this.c1FlexGrid1.ContextMenu = this.contextMenu1;
			this.c1FlexGrid1.Location = new System.Drawing.Point(16, 64);
			this.c1FlexGrid1.Name = "c1FlexGrid1";
			this.c1FlexGrid1.Rows.DefaultSize = 18;
			this.c1FlexGrid1.Size = new System.Drawing.Size(736, 296);
			this.c1FlexGrid1.TabIndex = 9;
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.menuItem1,
																						  this.menuItem2,
																						  this.menuItem3});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.Text = "复制";
			this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 1;
			this.menuItem2.Text = "导出Excel";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 2;
			this.menuItem3.Text = "峰平谷数据补录";
			this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
			// 
			// frmFPGbrowse
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(768, 374);
			this.Controls.Add(this.c1FlexGrid1);
			this.Controls.Add(this.textBh);
			this.Controls.Add(this.radioButton1);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.radioButton2);
			this.Controls.Add(this.txtEdrq);
			this.Controls.Add(this.txtStrq);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Name = "frmFPGbrowse";
			this.Text = "用电峰平谷统计分析";
			this.Load += new System.EventHandler(this.frmFPGbrowse_Load);
			((System.ComponentModel.ISupportInitialize)(this.c1FlexGrid1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		public static frmFPGbrowse DefInstance 
		{
			get 
			{
				// A closed form is disposed, so reopening after close needs a fresh instance
				// rather than the stale one.
				if (defInstance == null || defInstance.IsDisposed)
					defInstance = new frmFPGbrowse();
				return defInstance;
			}
		}
		/// <summary>
		/// Passed as they stand to the data-entry form when its menu item is chosen.
		/// </summary>
		public string cName;
		public string cNum;
		private void frmFPGbrowse_Load(object sender, System.EventArgs e)
		{
			fpg=new CFpg();
			System.DateTime now=DateTime.Now;
			// Subtracting each time part leaves midnight today, so the default range runs from
			// midnight 30 days ago to midnight today.
			now = now.AddHours(-now.Hour);
			now = now.AddMinutes(-now.Minute);
			now = now.AddSeconds(-now.Second);
			now = now.AddMilliseconds(-now.Millisecond);
			this.txtStrq.Value = now.AddDays(-30);
			this.txtEdrq.Value  = now;
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;
			// Summary is checked by default, so the detail query runs only when the detail button
			// is selected.
			if (this.radioButton1.Checked)
			{
				queryHz();
			} 			
			else 
			{
				queryMx();
			}

			this.Cursor = Cursors.Default;
		}

		private void queryMx()
		{
			// Single quotes in the meter code are doubled so the code stays one quoted literal
			// inside the command text.
			string strSql = "HD_sp_GetMeterDetails @p_Begin='"+this.txtStrq.Value.ToString("yyyy-MM-dd HH:ss")
				+"',@p_End='"+this.txtEdrq.Value.ToString("yyyy-MM-dd HH:ss")+"',@p_MeterCode='"+this.textBh.Text.Trim().Replace("'", "''")+"'";
            // The timeout is set on the shared data object before every query, so it applies
            // regardless of what other forms set.
            dataConection.Data.Timeout = 60 ;
			DataTable dt=dataConection.Data.GetDataTable(strSql);
			this.c1FlexGrid1.DataSource=dt;
			this.c1FlexGrid1.AutoSizeCols();
			ResetColumnNames(ref c1FlexGrid1);
		}

		private void queryHz()
		{
			string strSql = "HD_sp_GetMeterTotal @p_begintime='"+this.txtStrq.Value.ToString("yyyy-MM-dd HH:ss")
				+"',@p_endtime='"+this.txtEdrq.Value.ToString("yyyy-MM-dd HH:ss")+"'";
            dataConection.Data.Timeout = 60;
			DataTable dt=dataConection.Data.GetDataTable(strSql);
			this.c1FlexGrid1.DataSource=dt;
			this.c1FlexGrid1.AutoSizeCols();
			ResetColumnNames(ref c1FlexGrid1);
		}

		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			//复制
			if(this.c1FlexGrid1.DataSource==null)return;
			// The copy runs only when the grid has more than one row.
			if(this.c1FlexGrid1.Rows.Count>1)
			{
				this.gridToClip(this.c1FlexGrid1);
			}
		}

		private void gridToClip(object gr)
		{
			ZhiBanCommon.MyC1FlexGrid g1=(ZhiBanCommon.MyC1FlexGrid)gr;
			int i, j;
			string strTmp = null;    
			int iRow1=0;
			int iRow2=0;    
			int iCol1=0;
			int iCol2=0; 
            // Copies the block from the cursor cell to the selection end; if RowSel is above Row
            // or ColSel left of Col, the matching loop runs zero times.
            iRow1 = g1.Row;
            iRow2 = g1.RowSel;
            iCol1 = g1.Col;
            iCol2 = g1.ColSel;

			//输出列标题
			for(i=iCol1; i<=iCol2; i++)
			{
				// Column names, not cell values, form the tab-separated first line; strTmp starts
				// null, which concatenation treats as empty.
				strTmp = strTmp + g1.Cols[i].Name + "\t";
			}
			strTmp = strTmp + "\r";
			// 输出内容
			for(i = iRow1; i<=iRow2; i++)
			{
				for (j = iCol1; j <= iCol2; j++)
				{
					strTmp = strTmp + g1.Rows[i][j].ToString() + "\t";
				}
				strTmp = strTmp + "\r";
			}

			Clipboard.SetDataObject(strTmp);
		}

		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			//导出
			if(c1FlexGrid1.DataSource==null)return;
			if(this.c1FlexGrid1.Rows.Count>1)
			{
				SaveFileDialog sf=new SaveFileDialog();
				sf.AddExtension=true;
				sf.CheckPathExists=true;
				sf.DefaultExt=".xls";
				sf.Filter ="Excel文件(*.xls)|*.xls";
				if(sf.ShowDialog()==System.Windows.Forms.DialogResult.OK)
				{
					string path=sf.FileName;
					if(path=="")
					{
						MessageBox.Show("请输入文件名称");
						return;
					}
					// IncludeFixedCells writes the fixed header cells into the sheet along with
					// the data.
					c1FlexGrid1.SaveExcel(path,"Sheet1",C1.Win.C1FlexGrid.FileFlags.IncludeFixedCells);
					MessageBox.Show("导出成功！");
				}
			}
		}

		private void menuItem3_Click(object sender, System.EventArgs e)
		{
			FrmFPGAddData.DefInstance.cName = this.cName;
			FrmFPGAddData.DefInstance.cNum = this.cNum;
			FrmFPGAddData.DefInstance.Show();
		}

        public override void ResetText()
        {
            base.ResetText();
            // Reapplies the grid's column names whenever the form's text is reset.
            ResetColumnNames(ref c1FlexGrid1);
        }
	}
}
