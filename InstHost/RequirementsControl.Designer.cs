using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace InstHost
{
    partial class RequirementsControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.Utils.ImageCollection imageCollectionForGrid;
        private PictureEdit picStatus;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RequirementsControl));
            this.gridRequirements = new DevExpress.XtraGrid.GridControl();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.Red = new DevExpress.XtraGrid.Columns.GridColumn();
            this.picStatus = new DevExpress.XtraEditors.PictureEdit();
            this.imageCollectionForGrid = new DevExpress.Utils.ImageCollection(this.components);
            this.Blue = new DevExpress.XtraGrid.Columns.GridColumn();
            this.buttonedit = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox();
            this.hyperlink = new DevExpress.XtraEditors.Repository.RepositoryItemHyperLinkEdit();
            this.memoedit = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollectionForGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picStatus.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridRequirements)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.buttonedit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoedit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.hyperlink)).BeginInit();
            this.SuspendLayout();
            // 
            // gridRequirements
            // 
            this.gridRequirements.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridRequirements.Location = new System.Drawing.Point(0, 0);
            this.gridRequirements.MainView = this.gridView1;
            this.gridRequirements.Name = "gridRequirements";
            this.gridRequirements.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.buttonedit,
            this.hyperlink,
            this.memoedit});
            this.gridRequirements.Size = new System.Drawing.Size(493, 220);
            this.gridRequirements.TabIndex = 4;
            this.gridRequirements.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
            this.gridRequirements.Visible = false;
            // 
            // gridView1
            // 
            this.gridView1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.gridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.Blue,
            this.Red});
            this.gridView1.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            this.gridView1.GridControl = this.gridRequirements;
            this.gridView1.Images = this.imageCollectionForGrid;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridView1.OptionsSelection.EnableAppearanceFocusedRow = false;
            this.gridView1.OptionsView.AllowHtmlDrawHeaders = true;
            this.gridView1.OptionsView.RowAutoHeight = true;
            this.gridView1.OptionsView.ShowColumnHeaders = false;
            this.gridView1.OptionsView.ShowDetailButtons = false;
            this.gridView1.OptionsView.ShowGroupExpandCollapseButtons = false;
            this.gridView1.OptionsView.ShowGroupPanel = false;
            this.gridView1.OptionsView.ShowHorzLines = false;
            this.gridView1.OptionsView.ShowIndicator = false;
            this.gridView1.OptionsView.ShowPreviewLines = false;
            this.gridView1.OptionsView.ShowVertLines = false;
            this.gridView1.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.Default;
            this.gridView1.RowCellClick += new DevExpress.XtraGrid.Views.Grid.RowCellClickEventHandler(this.gridView1_RowCellClick);
            this.gridView1.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(this.gridView1_CustomDrawCell);
            this.gridView1.CustomRowCellEdit += new DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventHandler(this.gridView1_CustomRowCellEdit);
            // 
            // picStatus
            // 
            this.picStatus.EditValue = global::InstHost.Properties.Resources.Busy();
            this.picStatus.Location = new System.Drawing.Point(143, 30);
            this.picStatus.Name = "picStatus";
            this.picStatus.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.picStatus.Properties.ShowMenu = false;
            this.picStatus.Size = new System.Drawing.Size(206, 100);
            this.picStatus.TabIndex = 3;
            this.picStatus.Anchor = System.Windows.Forms.AnchorStyles.Top;
            // 
            // imageCollectionForGrid
            // 
            this.imageCollectionForGrid.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imageCollectionForGrid.ImageStream")));
            this.imageCollectionForGrid.Images.SetKeyName(0, "blue2");
            this.imageCollectionForGrid.Images.SetKeyName(1, "red2");
            this.imageCollectionForGrid.Images.SetKeyName(2, "Information.ico");
            // 
            // Blue
            // 
            this.Blue.AppearanceCell.Options.UseTextOptions = true;
            this.Blue.AppearanceCell.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.Blue.ColumnEdit = this.buttonedit;
            this.Blue.FieldName = "Image";
            this.Blue.MaxWidth = 24;
            this.Blue.MinWidth = 24;
            this.Blue.Name = "Blue";
            this.Blue.OptionsColumn.AllowEdit = false;
            this.Blue.OptionsColumn.AllowFocus = false;
            this.Blue.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
            this.Blue.OptionsColumn.AllowIncrementalSearch = false;
            this.Blue.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
            this.Blue.OptionsColumn.AllowMove = false;
            this.Blue.OptionsColumn.AllowShowHide = false;
            this.Blue.OptionsColumn.ReadOnly = true;
            this.Blue.OptionsColumn.ShowCaption = false;
            this.Blue.OptionsColumn.ShowInCustomizationForm = false;
            this.Blue.OptionsColumn.ShowInExpressionEditor = false;
            this.Blue.Visible = true;
            this.Blue.VisibleIndex = 0;
            this.Blue.Width = 24;
            // 
            // buttonedit
            // 
            this.buttonedit.AllowFocused = false;
            this.buttonedit.AutoHeight = false;
            this.buttonedit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph)});
            this.buttonedit.Items.AddRange(new DevExpress.XtraEditors.Controls.ImageComboBoxItem[] {
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("", "Information.ico", -1),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("", "blue2", 0),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("", "blue4", 1),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("", "blue5", 2)});
            this.buttonedit.Name = "buttonedit";
            this.buttonedit.SmallImages = this.imageCollectionForGrid;
            // 
            // hyperlink
            // 
            this.hyperlink.Name = "hyperlink";
            this.hyperlink.SingleClick = true;
            this.hyperlink.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard;
            // 
            // memoedit
            // 
            this.memoedit.Name = "memoEdit";
            // 
            // Red
            // 
            this.Red.Caption = "Name";
            this.Red.ColumnEdit = this.memoedit;
            this.Red.FieldName = "Text";
            this.Red.Name = "Red";
            this.Red.OptionsColumn.AllowEdit = false;
            this.Red.OptionsColumn.AllowFocus = false;
            this.Red.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
            this.Red.OptionsColumn.AllowIncrementalSearch = false;
            this.Red.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
            this.Red.OptionsColumn.AllowMove = false;
            this.Red.OptionsColumn.AllowShowHide = false;
            this.Red.OptionsColumn.AllowSize = false;
            this.Red.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.Red.OptionsColumn.ReadOnly = true;
            this.Red.OptionsColumn.ShowCaption = false;
            this.Red.UnboundType = DevExpress.Data.UnboundColumnType.Bound;
            this.Red.Visible = true;
            this.Red.VisibleIndex = 1;
            // 
            // RequirementsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.picStatus);
            this.Controls.Add(this.gridRequirements);
            this.Name = "RequirementsControl";
            this.Size = new System.Drawing.Size(493, 220);
            ((System.ComponentModel.ISupportInitialize)(this.imageCollectionForGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picStatus.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridRequirements)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.buttonedit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoedit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.hyperlink)).EndInit();
            this.ResumeLayout(false);

        }

        private DevExpress.XtraGrid.GridControl gridRequirements;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private DevExpress.XtraGrid.Columns.GridColumn Blue;
        private DevExpress.XtraGrid.Columns.GridColumn Red;
        private DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox buttonedit;
        private DevExpress.XtraEditors.Repository.RepositoryItemHyperLinkEdit hyperlink;
        private DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit memoedit;
        #endregion
    }
}
