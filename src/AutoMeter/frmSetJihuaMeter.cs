/*
 * Lets the user choose which meters belong to a named plan and saves that choice. JihuaName must
 * be set before the form loads. On load it is shown read-only, and every meter is listed in the
 * grid with an unchecked 选择 column. Meters already linked to the plan are then checked. Saving
 * deletes all of the plan's link rows and inserts one row for each checked grid row.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;

namespace Autometer{
	public class frmSetJihuaMeter:ZhiBanCommon.Form{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtJihuaName;
		private ZhiBanCommon.MyC1FlexGrid c1FlexGrid1;
		private System.Windows.Forms.Button button1;
		/// <summary> 
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components;

		private static frmSetJihuaMeter defInstance;
		/// <summary>
		/// Returns one shared form, and builds a new one when none exists yet or the last one has
		/// been disposed.
		/// </summary>
		public static frmSetJihuaMeter DefInstance{
			get{
				if(defInstance==null)
					defInstance=new frmSetJihuaMeter();
				else if(defInstance.IsDisposed)
					defInstance=new frmSetJihuaMeter();

				return defInstance;
			}
		}

		//计划名称
		public String JihuaName=null;

		public frmSetJihuaMeter(){
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
		}

		/// <summary> 
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing ){
			if( disposing ){
				if (components != null){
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
		private void InitializeComponent(){
			this.label1 = new System.Windows.Forms.Label();
			this.txtJihuaName = new System.Windows.Forms.TextBox();
			this.c1FlexGrid1 = new ZhiBanCommon.MyC1FlexGrid();
			this.button1 = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.c1FlexGrid1)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(32, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "计划名称";
			// 
			// txtJihuaName
			// 
			this.txtJihuaName.Location = new System.Drawing.Point(104, 20);
			this.txtJihuaName.Name = "txtJihuaName";
			this.txtJihuaName.ReadOnly = true;
			this.txtJihuaName.Size = new System.Drawing.Size(176, 21);
			this.txtJihuaName.TabIndex = 1;
			this.txtJihuaName.Text = "";
			// 
			// c1FlexGrid1
			// 
			this.c1FlexGrid1.ColumnInfo = "10,1,0,0,0,0,Columns:";
			this.c1FlexGrid1.Location = new System.Drawing.Point(32, 48);
			this.c1FlexGrid1.Name = "c1FlexGrid1";
			this.c1FlexGrid1.Rows.DefaultSize = 18;
			this.c1FlexGrid1.Size = new System.Drawing.Size(560, 288);
			this.c1FlexGrid1.TabIndex = 2;
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(456, 352);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(96, 23);
			this.button1.TabIndex = 3;
			this.button1.Text = "保  存";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// frmSetJihuaMeter
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(624, 390);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.c1FlexGrid1);
			this.Controls.Add(this.txtJihuaName);
			this.Controls.Add(this.label1);
			this.MaximizeBox = false;
			this.Name = "frmSetJihuaMeter";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "添加电表";
			this.Load += new System.EventHandler(this.frmSetJihuaMeter_Load);
			((System.ComponentModel.ISupportInitialize)(this.c1FlexGrid1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void frmSetJihuaMeter_Load(object sender, System.EventArgs e){
			txtJihuaName.Text=JihuaName;

			queryData();
		}

		//转义SQL字符串中的单引号
		private static String sqlText(String value){
			// Null passes through unchanged; each single quote is doubled, so "a'b" becomes
			// "a''b".
			if (value==null)
				return null;
			return value.Replace("'","''");
		}

		//查询电表资料
		private void queryData(){
			String sql=null;
			DataTable dt=null;

			sql="select cast(0 as bit) as 选择,* from 抄表_电表编号 ";
			dt=dataConection.Data.GetDataTable(sql);

			c1FlexGrid1.DataSource=dt;
			// Only column 1, the 选择 checkbox, is editable; columns 2 to 14 are locked, so the
			// meter table must supply enough columns for these indexes.
			c1FlexGrid1.Cols[1].AllowEditing=true;
			c1FlexGrid1.Cols[2].AllowEditing=false;
			c1FlexGrid1.Cols[3].AllowEditing=false;
			c1FlexGrid1.Cols[4].AllowEditing=false;
			c1FlexGrid1.Cols[5].AllowEditing=false;
			c1FlexGrid1.Cols[6].AllowEditing=false;
			c1FlexGrid1.Cols[7].AllowEditing=false;
			c1FlexGrid1.Cols[8].AllowEditing=false;
			c1FlexGrid1.Cols[9].AllowEditing=false;
			c1FlexGrid1.Cols[10].AllowEditing=false;
			c1FlexGrid1.Cols[11].AllowEditing=false;
			c1FlexGrid1.Cols[12].AllowEditing=false;
			c1FlexGrid1.Cols[13].AllowEditing=false;
			c1FlexGrid1.Cols[14].AllowEditing=false;
			
			
			// Loads the plan's existing meters so the matching grid rows can be checked by 电表编号.
			sql="select cast(0 as bit) as 选择,* from 抄表_计划任务电表 where 计划名称='"+sqlText(txtJihuaName.Text)+"'";
			dt=dataConection.Data.GetDataTable(sql);
			for (int i=0;i<dt.Rows.Count;i++){
				int iRow;
				String bianhao=dt.Rows[i]["电表编号"].ToString();
				iRow=queryGrid(c1FlexGrid1,"电表编号",bianhao);
				c1FlexGrid1.Rows[iRow]["选择"]=1;
			}
				

			ResetColumnNames(ref c1FlexGrid1);
		}

		//在表格中查找,返回行号
		private int queryGrid(ZhiBanCommon.MyC1FlexGrid dgrid,String colname,String colValue){
			// Returns the first matching row, or 0 when no row's value equals colValue.
			int row=0;
			for (int i=0;i<dgrid.Rows.Count;i++){
				String name=dgrid.Rows[i][colname].ToString();
				if (name==colValue){
					row=i;
					break;
				}
			}

			return row;
		}

		//保存
		private void button1_Click(object sender, System.EventArgs e){
			saveData();
		}

		//保存数据
		private void saveData(){
			String sql=null;

			//先删除表数据
			sql="delete from 抄表_计划任务电表 where 计划名称='"+sqlText(JihuaName)+"'";
			dataConection.Data.ExecuteNoneQuery(sql);
			

			// Starts at 1 to skip row 0; a checked 选择 cell converts to the string "True".
			for (int i=1;i<c1FlexGrid1.Rows.Count;i++){
				if (c1FlexGrid1.Rows[i]["选择"].ToString()=="True"){
					//电表编号
					String bianhao=(String)c1FlexGrid1.Rows[i]["电表编号"];

					sql="insert into 抄表_计划任务电表 (计划名称,电表编号) values('"+sqlText(JihuaName)+"','"+sqlText(bianhao)+"')";
					dataConection.Data.ExecuteNoneQuery(sql);
				}
			}
			MessageBox.Show("保存完成");
		}


		/// <summary>
		/// Reapplies the grid's column names after the base text reset.
		/// </summary>
		public override void ResetText(){
			base.ResetText ();
			ResetColumnNames(ref c1FlexGrid1);
		}
	}
}
