/*
 * Keeps a sparse grid of cell values and offers it to a DevExpress grid view as a fixed-size list.
 * The constructor replaces the view's columns with 256 unbound object columns captioned like
 * spreadsheet letters. SetCell and GetCell store and read values in nested hash tables keyed by
 * column, then row. As a list it reports 1000 rows, and each item is its own index.
 */
using System;
using System.Collections;
using System.ComponentModel;
using DevExpress.Data;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace Global.SpecialClass
{
    public class TableData : IList, ITypedList
    {
        private const int COL_COUNT = 256;
        private const int ROW_COUNT = 1000;

        public int Width { get; private set; }
        public int Height { get; private set; }

        private readonly GridView _view;

        /// <summary>
        /// Maps a column index to a Hashtable of row index to value; a column with no cells has no
        /// entry.
        /// </summary>
        readonly Hashtable _data = new Hashtable();
        private readonly RepositoryItem _editor;

        public TableData(GridView view, RepositoryItem editor)
        {
            _view = view;
            _editor = editor;
            CreateGridDataSource();
        }

        /// <summary>
        /// Grows Width and Height to one past the largest indices seen and creates a column's row
        /// table on first use. Setting row 4, column 2 on an empty table gives Width 3 and Height
        /// 5.
        /// </summary>
        public void SetCell(int row, int col, object val)
        {
            if (col + 1 > Width) Width = col + 1;
            if (row + 1 > Height) Height = row + 1;

            var columnCells = (Hashtable)_data[col];

            if (columnCells == null)
            {
                columnCells = new Hashtable { [row] = val };

                _data[col] = columnCells;
            }
            else columnCells[row] = val;
        }

        public object GetCell(int row, int col)
        {
            // Null when either the column or the row has no stored value.
            var columnCells = (Hashtable)_data[col];

            return columnCells != null
                ? columnCells[row]
                : null;
        }

        private void CreateGridDataSource()
        {
            _view.BeginDataUpdate();
            _view.Columns.Clear();

            for (var i = 0; i < COL_COUNT; ++i)
            {
                var column = new GridColumn();
                _view.Columns.Add(column);

                column.Caption = column.FieldName = GetColumnCaption(i);
                column.UnboundType = UnboundColumnType.Object;
                column.Visible = true;

                column.SummaryItem.Tag = column;
                column.SummaryItem.SummaryType = SummaryItemType.Custom;
                column.ColumnEdit = _editor;
            }

            _view.EndDataUpdate();
        }

        public static string GetColumnCaption(int col)
        {
            // Columns 0–25 get one letter; from 26 on, col / 26 picks a leading letter. For column
            // 27, block 1 gives 'A' and 27 % 26 = 1 gives 'B', so "AB"; column 255 gives "JV".
            var block = col / 26;
            
            var result = string.Empty;

            if (block > 0)
                result += (char)('A' + block - 1);

            result += (char)('A' + col % 26);

            return result;
        }

        #region ICollection Members

        public IEnumerator GetEnumerator()
        {
            return null;
        }

        public void CopyTo(Array array, int index) { }
        public int Count => ROW_COUNT;
        public object SyncRoot => this;
        public bool IsSynchronized => true;

        #endregion

        #region IList Members

        public int Add(object value) { return -1; }
        public bool Contains(object value) { return true; }
        /// <summary>
        /// Width and Height keep their values.
        /// </summary>
        public void Clear() { _data.Clear(); }
        public int IndexOf(object value) { return -1; }
        public void Insert(int index, object value) { }
        public void Remove(object value) { }
        public void RemoveAt(int index) { }
        public object this[int index]
        {
            // Row i is represented by the boxed number i.
            get { return index; }
            set { }
        }
        public bool IsReadOnly => false;
        public bool IsFixedSize => true;

        #endregion

        #region ITypedList Members

        public string GetListName(PropertyDescriptor[] listAccessors) { return string.Empty; }
        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors) { return null; }

        #endregion
    }
}
