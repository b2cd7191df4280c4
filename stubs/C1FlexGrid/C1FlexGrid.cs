// Stand-in for ComponentOne's C1FlexGrid, written for AutoMeter on Mono's DataGridView: only the members the program calls. Not ComponentOne's code; see README.
// C1 cells: fixed row 0 = column headers, fixed col 0 = row headers, row r / col c >= 1 = DataGridView row r-1 / column c-1
// (with Rows/Cols.Fixed 0 that header is hidden and not counted).
using System;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace C1.Win.C1FlexGrid
{
    public enum FileFlags { None = 0, IncludeFixedCells = 1 }

    public class C1FlexGrid : DataGridView
    {
        internal int fixedRows = 1, fixedCols = 1;
        internal string rowHeaderName = "";
        bool allowEditing = true;
        object dataSource;
        readonly RowCollection rows;
        readonly ColumnCollection cols;

        internal class Info { public string Name; public bool Allow = true; }

        public C1FlexGrid() { rows = new RowCollection(this); cols = new ColumnCollection(this); AllowUserToAddRows = AllowUserToDeleteRows = false; }

        /// <summary>
        /// Any Fixed value of 2 or more still gives a single header row or column here, whereas
        /// C1FlexGrid shows every fixed row and column separately.
        /// </summary>
        internal int HR { get { return fixedRows > 0 ? 1 : 0; } }   // fixed rows shown as the column header
        internal int HC { get { return fixedCols > 0 ? 1 : 0; } }   // fixed cols shown as the row header

        public new RowCollection Rows { get { return rows; } }
        public ColumnCollection Cols { get { return cols; } }

        public bool AllowEditing { get { return allowEditing; } set { allowEditing = value; foreach (DataGridViewColumn c in Columns) ApplyEditing(c); } }

        internal void ApplyEditing(DataGridViewColumn c) { Info i = c.Tag as Info; c.ReadOnly = !(allowEditing && (i == null || i.Allow)); }
        protected override void OnColumnAdded(DataGridViewColumnEventArgs e) { base.OnColumnAdded(e); ApplyEditing(e.Column); }

        // A checkbox tick goes to the DataRow at once, so code reading the row right after the click sees it.
        // .NET reports the tick as a dirty-state change; Mono toggles in the content click / space key without one.
        protected override void OnCurrentCellDirtyStateChanged(EventArgs e) { base.OnCurrentCellDirtyStateChanged(e); CommitCheck(false); }
        protected override void OnCellContentClick(DataGridViewCellEventArgs e) { base.OnCellContentClick(e); CommitCheck(true); }
        protected override void OnKeyUp(KeyEventArgs e) { base.OnKeyUp(e); if (e.KeyCode == Keys.Space) CommitCheck(true); }

        void CommitCheck(bool end)
        {
            if (!(CurrentCell is DataGridViewCheckBoxCell) || !IsCurrentCellInEditMode || committing) return;
            committing = true;
            try
            {
                if (end) EndEdit(); else CommitEdit(DataGridViewDataErrorContexts.Commit);
                DataRowView v = base.Rows[CurrentCell.RowIndex].DataBoundItem as DataRowView;
                if (v != null) v.EndEdit();
            }
            finally { committing = false; }
        }
        bool committing;

        public new object DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                base.DataSource = null;
                Columns.Clear();
                if (value == null) return;
                if (BindingContext == null) BindingContext = new BindingContext();
                AutoGenerateColumns = true;
                base.DataSource = value;
                AllowUserToAddRows = false;
            }
        }

        // "<count>,<fixedCols>,0,0,0,0,Columns:<i>{Width:<n>;Name:"<name>";Caption:"<caption>";}\t..."
        public string ColumnInfo
        {
            // ColumnInfo can only be set here, whereas C1FlexGrid also lets it be read back.
            set
            {
                Match m = Regex.Match(value ?? "", @"^\s*(\d+),(\d+),[^:]*:(.*)$", RegexOptions.Singleline);
                if (!m.Success) return;
                cols.Fixed = int.Parse(m.Groups[2].Value);
                cols.Count = int.Parse(m.Groups[1].Value);
                foreach (Match e in Regex.Matches(m.Groups[3].Value, @"(\d+)\{([^}]*)\}"))
                {
                    int i = int.Parse(e.Groups[1].Value);
                    if (i >= cols.Count) continue;
                    foreach (Match p in Regex.Matches(e.Groups[2].Value, "(\\w+):(\"([^\"]*)\"|[^;]*);"))
                    {
                        string k = p.Groups[1].Value, v = p.Groups[3].Success ? p.Groups[3].Value : p.Groups[2].Value;
                        int w;
                        if (k == "Width" && int.TryParse(v, out w)) cols[i].Width = w;
                        else if (k == "Name") cols[i].Name = v;
                        else if (k == "Caption" && i >= HC) Columns[i - HC].HeaderText = v;
                    }
                }
            }
        }

        public void AutoSizeCols() { AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells); }

        internal DataRow BoundRow(int dgvRow) { DataRowView v = base.Rows[dgvRow].DataBoundItem as DataRowView; return v == null ? null : v.Row; }

        internal int ColIndex(string name)
        {
            for (int c = 0; c < cols.Count; c++) if (cols[c].Name == name) return c;
            throw new ArgumentException("No column named '" + name + "'.");
        }

        internal object GetCell(int r, int c)
        {
            if (r < HR) return c < HC ? TopLeftHeaderCell.Value : Columns[c - HC].HeaderText;
            DataGridViewRow row = base.Rows[r - HR];
            if (c < HC) return row.HeaderCell.Value;
            string f = Columns[c - HC].DataPropertyName; DataRow dr = BoundRow(r - HR);
            return dr != null && !string.IsNullOrEmpty(f) ? dr[f] : row.Cells[c - HC].Value;
        }

        internal void SetCell(int r, int c, object v)
        {
            if (r < HR)
            {
                if (c < HC) TopLeftHeaderCell.Value = v;
                else Columns[c - HC].HeaderText = v == null ? "" : v.ToString();
                return;
            }
            DataGridViewRow row = base.Rows[r - HR];
            if (c < HC) { row.HeaderCell.Value = v == null ? null : v.ToString(); return; } // Mono's row header keeps text only
            string f = Columns[c - HC].DataPropertyName; DataRow dr = BoundRow(r - HR);
            if (dr != null && !string.IsNullOrEmpty(f)) dr[f] = To(v, dr.Table.Columns[f].DataType);
            else row.Cells[c - HC].Value = v;
        }

        static object To(object v, Type t)
        {
            if (v == null || v is DBNull) return DBNull.Value;
            if (t.IsInstanceOfType(v)) return v;
            double d;
            if (t == typeof(bool) && v is string && double.TryParse((string)v, out d)) return d != 0;
            return Convert.ChangeType(v, t);
        }

        // ---- current cell and selection, in C1 coordinates ----
        public int Row { get { return CurrentCellAddress.Y < 0 ? -1 : CurrentCellAddress.Y + HR; } set { MoveTo(value, Col); } }
        public int Col { get { return CurrentCellAddress.X < 0 ? -1 : CurrentCellAddress.X + HC; } set { MoveTo(Row, value); } }

        void MoveTo(int r, int c)
        {
            int dr = r - HR, dc = c - HC;
            if (dr < 0 || dr >= base.Rows.Count) return;
            if (dc < 0 || dc >= Columns.Count || !Columns[dc].Visible)
            {
                DataGridViewColumn f = Columns.GetFirstColumn(DataGridViewElementStates.Visible);
                if (f == null) return; dc = f.Index;
            }
            CurrentCell = this[dc, dr]; ClearSelection(); CurrentCell.Selected = true;
        }

        public int RowSel { get { return Other(true); } set { SelectRange(Row, Col, value, ColSel); } }
        public int ColSel { get { return Other(false); } set { SelectRange(Row, Col, RowSel, value); } }

        // The end of the selected block opposite the current cell.
        int Other(bool isRow)
        {
            int cur = isRow ? Row : Col, lo = int.MaxValue, hi = -1;
            if (cur < 0) return -1;
            foreach (DataGridViewCell x in SelectedCells)
            {
                int v = isRow ? x.RowIndex + HR : x.ColumnIndex + HC;
                lo = Math.Min(lo, v); hi = Math.Max(hi, v);
            }
            if (hi < 0) return cur;
            return cur <= lo ? hi : cur >= hi ? lo : hi;
        }

        // Mono's grid does not select by dragging; extend the block from the cell the drag began in.
        bool dragging;
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            dragging = e.Button == MouseButtons.Left && HitTest(e.X, e.Y).Type == DataGridViewHitTestType.Cell && CurrentCell != null;
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            HitTestInfo h = HitTest(e.X, e.Y);
            if (dragging && (e.Button & MouseButtons.Left) != 0 && h.Type == DataGridViewHitTestType.Cell
                && (h.RowIndex + HR != RowSel || h.ColumnIndex + HC != ColSel))
            {
                if (IsCurrentCellInEditMode) EndEdit();
                SelectRange(Row, Col, h.RowIndex + HR, h.ColumnIndex + HC);
            }
        }
        protected override void OnMouseUp(MouseEventArgs e) { base.OnMouseUp(e); dragging = false; }

        void SelectRange(int r1, int c1, int r2, int c2)
        {
            if (r1 < 0 || c1 < 0) return;
            ClearSelection();
            for (int r = Math.Max(Math.Min(r1, r2), HR); r <= Math.Min(Math.Max(r1, r2), rows.Count - 1); r++)
                for (int c = Math.Max(Math.Min(c1, c2), HC); c <= Math.Min(Math.Max(c1, c2), cols.Count - 1); c++)
                    this[c - HC, r - HR].Selected = true;
        }

        public void SaveExcel(string path, string sheetName, FileFlags flags)
        {
            HSSFWorkbook wb = new HSSFWorkbook(); ISheet sh = wb.CreateSheet(string.IsNullOrEmpty(sheetName) ? "Sheet1" : sheetName);
            bool fx = (flags & FileFlags.IncludeFixedCells) != 0;
            int r0 = fx ? 0 : rows.Fixed, c0 = fx ? 0 : cols.Fixed;
            for (int r = r0; r < rows.Count; r++)
            {
                IRow xr = sh.CreateRow(r - r0);
                for (int c = c0; c < cols.Count; c++)
                {
                    object v = GetCell(r, c);
                    if (v == null || v is DBNull) continue;
                    TypeCode t = Type.GetTypeCode(v.GetType());
                    if (t >= TypeCode.SByte && t <= TypeCode.Decimal && !(v is Enum))
                        xr.CreateCell(c - c0).SetCellValue(Convert.ToDouble(v));
                    else xr.CreateCell(c - c0).SetCellValue(v.ToString());
                }
            }
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write)) wb.Write(fs);
        }
    }

    public class Row
    {
        readonly C1FlexGrid g; readonly int r;
        internal Row(C1FlexGrid g, int r) { this.g = g; this.r = r; }
        public object this[string colName] { get { return g.GetCell(r, g.ColIndex(colName)); } set { g.SetCell(r, g.ColIndex(colName), value); } }
        public object this[int col] { get { return g.GetCell(r, col); } set { g.SetCell(r, col, value); } }
    }

    public class RowCollection
    {
        readonly C1FlexGrid g;
        internal RowCollection(C1FlexGrid g) { this.g = g; }
        DataGridViewRowCollection R { get { return ((DataGridView)g).Rows; } }

        public Row this[int i] { get { if (i < 0 || i >= Count) throw new ArgumentOutOfRangeException("i"); return new Row(g, i); } }

        // Includes the fixed row. Setting it adds/removes trailing unbound rows.
        public int Count
        {
            get { return R.Count + g.HR; }
            set
            {
                if (g.DataSource != null) return;
                int n = Math.Max(0, value - g.HR);
                while (R.Count > n) R.RemoveAt(R.Count - 1);
                if (R.Count < n && g.Columns.Count > 0) R.Add(n - R.Count);
            }
        }

        public int Fixed
        {
            get { return g.fixedRows; }
            set
            {
                int was = g.HR;
                g.fixedRows = Math.Max(0, value);
                g.ColumnHeadersVisible = g.HR > 0;
                if (g.DataSource != null || g.Columns.Count == 0 || was == g.HR) return;
                if (was == 1)   // header row becomes normal row 0 (keeping its texts)
                {
                    R.Insert(0, 1);
                    foreach (DataGridViewColumn c in g.Columns) { R[0].Cells[c.Index].Value = c.HeaderText == "" ? null : c.HeaderText; c.HeaderText = ""; }
                }
                else if (R.Count > 0)   // normal row 0 becomes the header row
                {
                    foreach (DataGridViewColumn c in g.Columns) { object v = R[0].Cells[c.Index].Value; c.HeaderText = v == null ? "" : v.ToString(); }
                    R.RemoveAt(0);
                }
            }
        }

        // rows made from now on, at least the font's height: Mono draws no text taller than its cell (Chinese glyphs are)
        public int DefaultSize { get { return g.RowTemplate.Height; } set { g.RowTemplate.Height = Math.Max(value, g.Font.Height + 9); } }

        public Row Add() { DataTable t = g.DataSource as DataTable; if (t != null) t.Rows.Add(t.NewRow()); else R.Add(); return new Row(g, Count - 1); }

        public void Remove(int i)
        {
            if (i < g.HR || i >= Count) return;
            DataRow dr = g.BoundRow(i - g.HR);
            if (dr != null) dr.Delete(); else R.RemoveAt(i - g.HR);
        }
    }

    public class Column
    {
        readonly C1FlexGrid g; readonly int c;
        internal Column(C1FlexGrid g, int c) { this.g = g; this.c = c; }
        DataGridViewColumn D { get { return c < g.HC ? null : g.Columns[c - g.HC]; } }
        C1FlexGrid.Info I { get { if (!(D.Tag is C1FlexGrid.Info)) D.Tag = new C1FlexGrid.Info(); return (C1FlexGrid.Info)D.Tag; } }

        // Width 0 hides the column.
        public int Width
        {
            get { DataGridViewColumn d = D; return d == null ? g.RowHeadersWidth : d.Visible ? d.Width : 0; }
            set
            {
                DataGridViewColumn d = D;
                if (d == null) { if (value >= 4) g.RowHeadersWidth = value; return; }
                d.Visible = value > 0;
                if (value > 0) d.Width = Math.Max(value, d.MinimumWidth);
            }
        }

        // Editable only where the grid's AllowEditing and this column's are both true.
        public bool AllowEditing
        {
            get { DataGridViewColumn d = D; return d != null && !(d.Tag is C1FlexGrid.Info && !I.Allow); }
            set { if (D == null) return; I.Allow = value; g.ApplyEditing(D); }
        }

        // The name given by ColumnInfo, else the bound field's name, else "".
        public string Name
        {
            get
            {
                DataGridViewColumn d = D;
                if (d == null) return g.rowHeaderName;
                C1FlexGrid.Info i = d.Tag as C1FlexGrid.Info;
                return i != null && i.Name != null ? i.Name : d.DataPropertyName ?? "";
            }
            // Name can be set only from inside this stub, for example through ColumnInfo, whereas
            // C1FlexGrid's Column.Name can be set by any code.
            internal set { if (D == null) g.rowHeaderName = value ?? ""; else I.Name = value; }
        }
    }

    public class ColumnCollection
    {
        readonly C1FlexGrid g;
        internal ColumnCollection(C1FlexGrid g) { this.g = g; }

        public Column this[int i] { get { if (i < 0 || i >= Count) throw new ArgumentOutOfRangeException("i"); return new Column(g, i); } }

        // Includes the fixed column. Setting it adds/removes unbound columns at the end.
        public int Count
        {
            get { return g.Columns.Count + g.HC; }
            set
            {
                if (g.DataSource != null) return;
                int n = Math.Max(0, value - g.HC);
                while (g.Columns.Count > n) g.Columns.RemoveAt(g.Columns.Count - 1);
                while (g.Columns.Count < n) g.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "", SortMode = DataGridViewColumnSortMode.NotSortable });
            }
        }

        public int Fixed { get { return g.fixedCols; } set { g.fixedCols = Math.Max(0, value); g.RowHeadersVisible = g.HC > 0; } }
    }
}
