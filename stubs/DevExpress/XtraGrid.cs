// Windows Forms stand-in for the DevExpress controls: DevExpress.XtraGrid. GridControl is a Windows Forms
// control that draws the DataSource rows of its GridView in the view's columns and raises the view's
// CustomRowCellEdit, CustomDrawCell and RowCellClick events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    public class GridControl : ScrollableControl, ISupportInitialize
    {
        private readonly RepositoryItemCollection repositoryItems = new RepositoryItemCollection();
        private readonly ViewCollection viewCollection = new ViewCollection();
        private object dataSource;
        private BaseView mainView;

        public GridControl()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            BackColor = SystemColors.Window;
            AutoScroll = true;
            Size = new Size(400, 200);
        }

        public object DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                RefreshDataSource();
            }
        }

        public BaseView MainView
        {
            get { return mainView; }
            set
            {
                mainView = value;
                if (value != null && value.GridControl != this) value.GridControl = this;
                RefreshDataSource();
            }
        }

        public RepositoryItemCollection RepositoryItems { get { return repositoryItems; } }

        public ViewCollection ViewCollection { get { return viewCollection; } }

        public void RefreshDataSource()
        {
            var view = mainView as GridView;
            if (view != null) view.LoadRows(dataSource);
            UpdateLayout();
        }

        internal void UpdateLayout()
        {
            var view = mainView as GridView;
            if (view != null)
            {
                view.CalcLayout(ClientSize.Width);
                AutoScrollMinSize = new Size(0, view.ContentHeight);
            }
            Invalidate();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            UpdateLayout();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var view = mainView as GridView;
            if (view == null) return;
            e.Graphics.TranslateTransform(0, AutoScrollPosition.Y);
            view.Draw(e.Graphics, Font, ForeColor);
            e.Graphics.ResetTransform();
            if (view.BorderStyle != BorderStyles.NoBorder)
                ControlPaint.DrawBorder(e.Graphics, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            var view = mainView as GridView;
            if (view != null) view.Click(new Point(e.X, e.Y - AutoScrollPosition.Y), e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var view = mainView as GridView;
            Cursor = view != null && view.IsLinkAt(new Point(e.X, e.Y - AutoScrollPosition.Y)) ? Cursors.Hand : Cursors.Default;
        }

        void ISupportInitialize.BeginInit() { }

        void ISupportInitialize.EndInit()
        {
            RefreshDataSource();
        }
    }

    public class RepositoryItemCollection : List<RepositoryItem>
    {
    }

    public class ViewCollection : List<BaseView>
    {
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public bool AllowFocus { get; set; } = true;
        public DefaultBoolean AllowGroup { get; set; } = DefaultBoolean.Default;
        public bool AllowIncrementalSearch { get; set; } = true;
        public DefaultBoolean AllowMerge { get; set; } = DefaultBoolean.Default;
        public bool AllowMove { get; set; } = true;
        public bool AllowShowHide { get; set; } = true;
        public bool AllowSize { get; set; } = true;
        /// <summary>
        /// Never read in this stub: header clicks do nothing, because HitTest only checks the row
        /// area, whereas DevExpress sorts a column when its header is clicked.
        /// </summary>
        public DefaultBoolean AllowSort { get; set; } = DefaultBoolean.Default;
        public bool ReadOnly { get; set; }
        public bool ShowCaption { get; set; } = true;
        public bool ShowInCustomizationForm { get; set; } = true;
        public bool ShowInExpressionEditor { get; set; } = true;
    }

    public class GridColumnSummaryItem
    {
        public object Tag { get; set; }

        public SummaryItemType SummaryType { get; set; } = SummaryItemType.None;
    }

    public class GridColumn : Component
    {
        private readonly AppearanceObject appearanceCell = new AppearanceObject();
        private readonly OptionsColumn optionsColumn = new OptionsColumn();
        private readonly GridColumnSummaryItem summaryItem = new GridColumnSummaryItem();
        private string caption = "", fieldName = "";
        private RepositoryItem columnEdit;
        private int width = 75, minWidth = 20, maxWidth, visibleIndex = -1;

        internal GridView View { get; set; }

        internal int Left { get; set; }

        internal int ActualWidth { get; set; }

        public string Name { get; set; }

        public string Caption { get { return caption; } set { caption = value ?? ""; Changed(); } }

        public string FieldName { get { return fieldName; } set { fieldName = value ?? ""; Changed(); } }

        public RepositoryItem ColumnEdit { get { return columnEdit; } set { columnEdit = value; Changed(); } }

        /// <summary>
        /// Only stored here: GetRowCellValue reads the property named by FieldName for every
        /// column, and this stub has no CustomUnboundColumnData event, which DevExpress raises to
        /// get the values of unbound columns.
        /// </summary>
        public UnboundColumnType UnboundType { get; set; }

        public int Width { get { return width; } set { width = value; Changed(); } }

        public int MinWidth { get { return minWidth; } set { minWidth = value; Changed(); } }

        public int MaxWidth { get { return maxWidth; } set { maxWidth = value; Changed(); } }

        public bool Visible
        {
            get { return visibleIndex >= 0; }
            set
            {
                if (value == Visible) return;
                VisibleIndex = value ? (View == null ? 0 : View.NextVisibleIndex()) : -1;
            }
        }

        public int VisibleIndex { get { return visibleIndex; } set { visibleIndex = value < 0 ? -1 : value; Changed(); } }

        public AppearanceObject AppearanceCell { get { return appearanceCell; } }

        public OptionsColumn OptionsColumn { get { return optionsColumn; } }

        public GridColumnSummaryItem SummaryItem { get { return summaryItem; } }

        private void Changed()
        {
            if (View != null) View.LayoutChanged();
        }
    }

    public class GridColumnCollection : CollectionBase
    {
        private readonly GridView view;

        internal GridColumnCollection(GridView view)
        {
            this.view = view;
        }

        public GridColumn this[string fieldName]
        {
            get
            {
                foreach (GridColumn column in List)
                    if (column.FieldName == fieldName) return column;
                return null;
            }
        }

        public void Add(GridColumn column)
        {
            List.Add(column);
        }

        public void AddRange(GridColumn[] columns)
        {
            foreach (GridColumn column in columns) List.Add(column);
        }

        protected override void OnInsertComplete(int index, object value)
        {
            ((GridColumn)value).View = view;
            view.LayoutChanged();
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            ((GridColumn)value).View = null;
            view.LayoutChanged();
        }

        protected override void OnClearComplete()
        {
            view.LayoutChanged();
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public enum ShowButtonModeEnum { Default, ShowAlways, ShowForFocusedCell, ShowForFocusedRow, ShowOnlyInEditor }

    public class BaseView : Component, ISupportInitialize
    {
        private GridControl gridControl;

        public string Name { get; set; }

        public GridControl GridControl
        {
            get { return gridControl; }
            set
            {
                gridControl = value;
                if (value != null && value.MainView == null) value.MainView = this;
            }
        }

        void ISupportInitialize.BeginInit() { }

        void ISupportInitialize.EndInit()
        {
            LayoutChanged();
        }

        internal virtual void LayoutChanged()
        {
            if (gridControl != null && gridControl.MainView == this) gridControl.UpdateLayout();
        }
    }

    public class RowCellCustomDrawEventArgs : EventArgs
    {
        internal RowCellCustomDrawEventArgs(Graphics graphics, Rectangle bounds, GridColumn column, int rowHandle, object cellValue)
        {
            Graphics = graphics;
            Bounds = bounds;
            Column = column;
            RowHandle = rowHandle;
            CellValue = cellValue;
        }

        public Graphics Graphics { get; }

        public Rectangle Bounds { get; }

        public GridColumn Column { get; }

        public int RowHandle { get; }

        public object CellValue { get; }

        public bool Handled { get; set; }
    }

    public delegate void RowCellCustomDrawEventHandler(object sender, RowCellCustomDrawEventArgs e);
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum DrawFocusRectStyle { None, CellFocus, RowFocus, RowFullFocus }

    public class GridOptionsSelection
    {
        public bool EnableAppearanceFocusedCell { get; set; } = true;

        public bool EnableAppearanceFocusedRow { get; set; } = true;
    }

    public class GridOptionsView
    {
        /// <summary>
        /// Ignored here: Draw shows each caption as plain text, so formatting tags appear as
        /// written, while DevExpress renders its HTML-like tags in headers when this is true.
        /// </summary>
        public bool AllowHtmlDrawHeaders { get; set; }
        public bool RowAutoHeight { get; set; }
        public bool ShowColumnHeaders { get; set; } = true;
        public bool ShowDetailButtons { get; set; } = true;
        public bool ShowGroupExpandCollapseButtons { get; set; } = true;
        /// <summary>
        /// Defaults to true, but this stub never draws a group panel; DevExpress shows one above
        /// the column headers by default.
        /// </summary>
        public bool ShowGroupPanel { get; set; } = true;
        public bool ShowHorzLines { get; set; } = true;
        public bool ShowIndicator { get; set; } = true;
        public bool ShowPreviewLines { get; set; } = true;
        public bool ShowVertLines { get; set; } = true;
    }

    public class CustomRowCellEditEventArgs : EventArgs
    {
        internal CustomRowCellEditEventArgs(int rowHandle, GridColumn column, RepositoryItem repositoryItem)
        {
            RowHandle = rowHandle;
            Column = column;
            RepositoryItem = repositoryItem;
        }

        public int RowHandle { get; }

        public GridColumn Column { get; }

        public RepositoryItem RepositoryItem { get; set; }
    }

    public delegate void CustomRowCellEditEventHandler(object sender, CustomRowCellEditEventArgs e);

    public class RowCellClickEventArgs : MouseEventArgs
    {
        internal RowCellClickEventArgs(MouseEventArgs mouse, int rowHandle, GridColumn column, object cellValue)
            : base(mouse.Button, mouse.Clicks, mouse.X, mouse.Y, mouse.Delta)
        {
            RowHandle = rowHandle;
            Column = column;
            CellValue = cellValue;
        }

        public int RowHandle { get; }

        public GridColumn Column { get; }

        public object CellValue { get; }
    }

    public delegate void RowCellClickEventHandler(object sender, RowCellClickEventArgs e);

    /// <summary>
    /// A table of the data source rows: one row per item, one cell per visible column, in VisibleIndex order.
    /// Row handles are the data source indices.
    /// </summary>
    public class GridView : BaseView
    {
        private const int IndicatorWidth = 12;
        private const int CellPadding = 3;

        private readonly GridColumnCollection columns;
        private readonly GridOptionsSelection optionsSelection = new GridOptionsSelection();
        private readonly GridOptionsView optionsView = new GridOptionsView();
        private readonly ViewInfo.GridViewInfo viewInfo = new ViewInfo.GridViewInfo();
        private readonly List<object> rows = new List<object>();
        private List<GridColumn> visibleColumns = new List<GridColumn>();
        private int updateCount, headerHeight, focusedRowHandle = -1;
        private Font layoutFont;

        public GridView()
        {
            columns = new GridColumnCollection(this);
        }

        public event RowCellCustomDrawEventHandler CustomDrawCell;

        public event CustomRowCellEditEventHandler CustomRowCellEdit;

        public event RowCellClickEventHandler RowCellClick;

        public GridColumnCollection Columns { get { return columns; } }

        public BorderStyles BorderStyle { get; set; } = BorderStyles.Default;

        public DrawFocusRectStyle FocusRectStyle { get; set; } = DrawFocusRectStyle.CellFocus;

        public ImageCollection Images { get; set; }

        public ShowButtonModeEnum ShowButtonMode { get; set; }

        public GridOptionsSelection OptionsSelection { get { return optionsSelection; } }

        public GridOptionsView OptionsView { get { return optionsView; } }

        internal int ContentHeight { get; private set; }

        public void BeginDataUpdate()
        {
            updateCount++;
        }

        public void EndDataUpdate()
        {
            if (updateCount > 0) updateCount--;
            LayoutChanged();
        }

        /// <summary>
        /// Row handles here are just the indices of the copied rows, because this stub neither
        /// sorts nor groups; in DevExpress handles stop matching data source indices once rows are
        /// sorted or grouped, and group rows get negative handles.
        /// </summary>
        public int GetDataSourceRowIndex(int rowHandle)
        {
            return rowHandle >= 0 && rowHandle < rows.Count ? rowHandle : -1;
        }

        public int GetRowHandle(int dataSourceIndex)
        {
            return dataSourceIndex >= 0 && dataSourceIndex < rows.Count ? dataSourceIndex : int.MinValue;
        }

        public int GetVisibleIndex(int rowHandle)
        {
            return rowHandle >= 0 && rowHandle < rows.Count ? rowHandle : -1;
        }

        public object GetRowCellValue(int rowHandle, GridColumn column)
        {
            if (column == null || rowHandle < 0 || rowHandle >= rows.Count) return null;
            object row = rows[rowHandle];
            if (row == null || column.FieldName.Length == 0) return null;
            PropertyDescriptor property = TypeDescriptor.GetProperties(row).Find(column.FieldName, false);
            return property == null ? null : property.GetValue(row);
        }

        public BaseViewInfo GetViewInfo()
        {
            return viewInfo;
        }

        internal int NextVisibleIndex()
        {
            int next = 0;
            foreach (GridColumn column in columns)
                if (column.VisibleIndex >= next) next = column.VisibleIndex + 1;
            return next;
        }

        internal override void LayoutChanged()
        {
            if (updateCount == 0) base.LayoutChanged();
        }

        internal void LoadRows(object dataSource)
        {
            rows.Clear();
            var listSource = dataSource as IListSource;
            IEnumerable list = listSource != null ? listSource.GetList() : dataSource as IEnumerable;
            if (list == null || dataSource is string) return;
            // The rows are copied once, so later changes to the list show only after
            // RefreshDataSource or a new DataSource; DevExpress listens to the ListChanged event
            // of an IBindingList source and updates by itself.
            foreach (object row in list) rows.Add(row);
            if (focusedRowHandle >= rows.Count) focusedRowHandle = rows.Count - 1;
        }

        private RepositoryItem GetEditor(int rowHandle, GridColumn column)
        {
            var args = new CustomRowCellEditEventArgs(rowHandle, column, column.ColumnEdit);
            if (CustomRowCellEdit != null) CustomRowCellEdit(this, args);
            return args.RepositoryItem;
        }

        internal void CalcLayout(int clientWidth)
        {
            if (GridControl == null) return;
            layoutFont = GridControl.Font;
            visibleColumns = columns.Cast<GridColumn>().Where(column => column.Visible).OrderBy(column => column.VisibleIndex).ToList();

            int left = optionsView.ShowIndicator ? IndicatorWidth : 0;
            int free = Math.Max(0, clientWidth - left - SystemInformation.VerticalScrollBarWidth);
            int flexible = 0;
            foreach (GridColumn column in visibleColumns)
            {
                column.ActualWidth = column.Width;
                if (column.MaxWidth > 0 && column.ActualWidth > column.MaxWidth) column.ActualWidth = column.MaxWidth;
                if (column.MaxWidth > 0 && column.MaxWidth <= column.MinWidth) free -= column.ActualWidth;
                else flexible += column.ActualWidth;
            }
            foreach (GridColumn column in visibleColumns)
            {
                if (!(column.MaxWidth > 0 && column.MaxWidth <= column.MinWidth) && flexible > 0)
                {
                    int width = Math.Max(column.MinWidth, free * column.ActualWidth / flexible);
                    column.ActualWidth = column.MaxWidth > 0 ? Math.Min(column.MaxWidth, width) : width;
                }
                column.Left = left;
                left += column.ActualWidth;
            }

            int lineHeight = layoutFont.Height + 2 * CellPadding;
            headerHeight = optionsView.ShowColumnHeaders ? lineHeight : 0;
            viewInfo.RowsInfo.Clear();
            int top = headerHeight;
            for (int rowHandle = 0; rowHandle < rows.Count; rowHandle++)
            {
                int height = lineHeight;
                if (optionsView.RowAutoHeight)
                    foreach (GridColumn column in visibleColumns)
                    {
                        if (!(GetEditor(rowHandle, column) is RepositoryItemMemoEdit)) continue;
                        string text = Convert.ToString(GetRowCellValue(rowHandle, column));
                        Size size = TextRenderer.MeasureText(text, layoutFont, new Size(Math.Max(1, column.ActualWidth - 2 * CellPadding), int.MaxValue), TextFormatFlags.WordBreak);
                        height = Math.Max(height, size.Height + 2 * CellPadding);
                    }
                viewInfo.RowsInfo.Add(new ViewInfo.GridRowInfo(rowHandle, new Rectangle(0, top, left, height)));
                top += height;
            }
            ContentHeight = top;
        }

        internal void Draw(Graphics g, Font font, Color foreColor)
        {
            if (optionsView.ShowColumnHeaders)
            {
                using (var brush = new SolidBrush(SystemColors.Control))
                    g.FillRectangle(brush, 0, 0, GridControl.ClientSize.Width, headerHeight);
                foreach (GridColumn column in visibleColumns)
                {
                    var bounds = new Rectangle(column.Left, 0, column.ActualWidth, headerHeight);
                    ControlPaint.DrawBorder(g, bounds, SystemColors.ControlDark, ButtonBorderStyle.Solid);
                    if (column.OptionsColumn.ShowCaption)
                        TextRenderer.DrawText(g, column.Caption, font, Rectangle.Inflate(bounds, -CellPadding, 0), foreColor,
                            TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                }
            }

            foreach (ViewInfo.GridRowInfo rowInfo in viewInfo.RowsInfo)
            {
                int rowHandle = rowInfo.RowHandle;
                bool focused = rowHandle == focusedRowHandle;
                if (optionsView.ShowIndicator)
                    using (var brush = new SolidBrush(SystemColors.Control))
                        g.FillRectangle(brush, 0, rowInfo.Bounds.Y, IndicatorWidth, rowInfo.Bounds.Height);
                foreach (GridColumn column in visibleColumns)
                {
                    var bounds = new Rectangle(column.Left, rowInfo.Bounds.Y, column.ActualWidth, rowInfo.Bounds.Height);
                    bool highlight = focused && optionsSelection.EnableAppearanceFocusedRow;
                    if (highlight)
                        using (var brush = new SolidBrush(SystemColors.Highlight))
                            g.FillRectangle(brush, bounds);
                    object value = GetRowCellValue(rowHandle, column);
                    var args = new RowCellCustomDrawEventArgs(g, bounds, column, rowHandle, value);
                    if (CustomDrawCell != null) CustomDrawCell(this, args);
                    if (!args.Handled)
                        DrawCell(g, bounds, column, GetEditor(rowHandle, column), value, font, highlight ? SystemColors.HighlightText : foreColor);
                    if (optionsView.ShowVertLines)
                        using (var pen = new Pen(SystemColors.ControlLight))
                            g.DrawLine(pen, bounds.Right - 1, bounds.Top, bounds.Right - 1, bounds.Bottom - 1);
                    // Every focusable cell of the focused row gets a focus rectangle for any style
                    // but None, and EnableAppearanceFocusedCell is never read; DevExpress tracks a
                    // focused column, and with CellFocus it marks only the focused cell.
                    if (focused && FocusRectStyle != DrawFocusRectStyle.None && column.OptionsColumn.AllowFocus)
                        ControlPaint.DrawFocusRectangle(g, bounds);
                }
                if (optionsView.ShowHorzLines)
                    using (var pen = new Pen(SystemColors.ControlLight))
                        g.DrawLine(pen, 0, rowInfo.Bounds.Bottom - 1, rowInfo.Bounds.Right, rowInfo.Bounds.Bottom - 1);
            }
        }

        private void DrawCell(Graphics g, Rectangle bounds, GridColumn column, RepositoryItem editor, object value, Font font, Color foreColor)
        {
            Rectangle content = Rectangle.Inflate(bounds, -CellPadding, -CellPadding);
            var imageCombo = editor as RepositoryItemImageComboBox;
            if (imageCombo != null)
            {
                foreach (ImageComboBoxItem item in imageCombo.Items)
                {
                    if (!Equals(item.Value, value)) continue;
                    if (imageCombo.SmallImages != null && item.ImageIndex >= 0 && item.ImageIndex < imageCombo.SmallImages.Images.List.Count)
                        g.DrawImage(imageCombo.SmallImages.Images[item.ImageIndex], content.Location);
                    return;
                }
                return;
            }
            string text = Convert.ToString(value);
            TextFormatFlags flags = TextFormatFlags.Left | TextFormatFlags.EndEllipsis;
            flags |= editor is RepositoryItemMemoEdit ? TextFormatFlags.WordBreak : TextFormatFlags.SingleLine;
            AppearanceObject appearance = column.AppearanceCell;
            VertAlignment vertical = appearance.Options.UseTextOptions ? appearance.TextOptions.VAlignment : VertAlignment.Default;
            flags |= vertical == VertAlignment.Top ? TextFormatFlags.Top : vertical == VertAlignment.Bottom ? TextFormatFlags.Bottom : TextFormatFlags.VerticalCenter;
            Color color = appearance.Options.UseForeColor ? appearance.ForeColor : foreColor;
            if (editor is RepositoryItemHyperLinkEdit)
            {
                using (var link = new Font(font, FontStyle.Underline))
                    TextRenderer.DrawText(g, text, link, content, Color.Blue, flags);
                return;
            }
            TextRenderer.DrawText(g, text, appearance.Options.UseFont && appearance.Font != null ? appearance.Font : font, content, color, flags);
        }

        private bool HitTest(Point point, out int rowHandle, out GridColumn column)
        {
            rowHandle = -1;
            column = null;
            foreach (ViewInfo.GridRowInfo rowInfo in viewInfo.RowsInfo)
            {
                if (point.Y < rowInfo.Bounds.Top || point.Y >= rowInfo.Bounds.Bottom) continue;
                foreach (GridColumn candidate in visibleColumns)
                    if (point.X >= candidate.Left && point.X < candidate.Left + candidate.ActualWidth)
                    {
                        rowHandle = rowInfo.RowHandle;
                        column = candidate;
                        return true;
                    }
            }
            return false;
        }

        internal bool IsLinkAt(Point point)
        {
            int rowHandle;
            GridColumn column;
            return HitTest(point, out rowHandle, out column) && GetEditor(rowHandle, column) is RepositoryItemHyperLinkEdit;
        }

        internal void Click(Point point, MouseEventArgs mouse)
        {
            int rowHandle;
            GridColumn column;
            if (!HitTest(point, out rowHandle, out column)) return;
            // A click only focuses the row and raises RowCellClick; no focused column is kept and
            // no in-place editor opens, and AllowEdit and ReadOnly are never read, whereas
            // DevExpress can activate the cell's editor on click.
            focusedRowHandle = rowHandle;
            GridControl.Invalidate();
            if (RowCellClick != null)
                RowCellClick(this, new RowCellClickEventArgs(mouse, rowHandle, column, GetRowCellValue(rowHandle, column)));
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public class BaseViewInfo
    {
    }
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    public class GridRowInfo
    {
        internal GridRowInfo(int rowHandle, Rectangle bounds)
        {
            RowHandle = rowHandle;
            Bounds = bounds;
        }

        internal int RowHandle { get; }

        public Rectangle Bounds { get; }
    }

    public class GridViewInfo : DevExpress.XtraGrid.Views.Base.BaseViewInfo
    {
        private readonly List<GridRowInfo> rowsInfo = new List<GridRowInfo>();

        public List<GridRowInfo> RowsInfo { get { return rowsInfo; } }
    }
}

namespace DevExpress.XtraGrid.Views.Layout
{
    internal static class Namespace { }
}
