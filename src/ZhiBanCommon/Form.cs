/*
 * Shared base form and grid type. ResetColumnNames copies each non-fixed column's Name into header
 * row 0.
 */
using C1.Win.C1FlexGrid;

namespace ZhiBanCommon
{
    /// <summary>
    /// 各界面的表格
    /// </summary>
    public class MyC1FlexGrid : C1FlexGrid
    {
    }

    /// <summary>
    /// 各界面的基类
    /// </summary>
    public class Form : System.Windows.Forms.Form
    {
        /// <summary>
        /// 按列名设置表头标题
        /// </summary>
        public void ResetColumnNames(ref MyC1FlexGrid grid)
        {
            // Without a fixed row, row 0 holds data and would be overwritten.
            if (grid.Rows.Fixed == 0)
            {
                return;
            }
            for (int i = grid.Cols.Fixed; i < grid.Cols.Count; i++)
            {
                grid.Rows[0][i] = grid.Cols[i].Name;
            }
        }
    }
}
