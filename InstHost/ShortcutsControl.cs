/*
 * Lists an installed product's enclosing-folder shortcuts as a checked list under a header label
 * so the user can pick which to create. InstalledProduct must be set before ShowShortcuts fills
 * the list; CreateSelectedShortcuts then sends the desktop shortcuts plus every checked item to
 * ProductShortcut.CreateShortcuts.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

using InstInterface;

namespace InstHost
{
	public class ShortcutsControl : XtraUserControl
	{
		private IContainer components;
		private TableLayoutPanel tlpControl;
		private CheckedListBoxControl clBox;
		private LabelControl lblHeader;

		IProductInstallInstruction installedProduct;

		public IProductInstallInstruction InstalledProduct {
			get { return this.installedProduct; }
			set { this.installedProduct = value; }
		}

		public string Header {
			get { return this.lblHeader.Text; }
			set { this.lblHeader.Text = value; }
		}
	
		public ShortcutsControl()
		{
			this.InitializeComponent();
		}

		public void ShowShortcuts ()
		{
			this.clBox.Items.Clear();
			// Clearing first stops repeated calls from duplicating items; each item holds its
			// shortcut object as the value, shows the name plus ".lnk", and starts checked.
			foreach (ProductShortcut productShortcut in this.InstalledProduct.ProductShortcuts.FindAll(b => b.Destination == ShortcutDestinationEnum.EnclosingFolder)) {
				this.clBox.Items.Add(productShortcut, string.Format ("{0}.lnk", productShortcut.Name), CheckState.Checked, true);
			}
		}

		public void CreateSelectedShortcuts ()
		{
			List<ProductShortcut> newShortcuts = new List<ProductShortcut>();
			// Desktop shortcuts are added without being offered in the list.
			newShortcuts.AddRange (this.InstalledProduct.ProductShortcuts.FindAll(b => b.Destination == ShortcutDestinationEnum.Desktop));
			foreach (CheckedListBoxItem item in this.clBox.CheckedItems) {
				// Each value is the ProductShortcut stored by ShowShortcuts, so this cast matches.
				newShortcuts.Add ((ProductShortcut)item.Value);
			}
			
			ProductShortcut.CreateShortcuts (this.InstalledProduct, this.InstalledProduct.InstructionProcessor, newShortcuts);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null)) {
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.tlpControl = new TableLayoutPanel();
			this.clBox = new CheckedListBoxControl();
			this.lblHeader = new LabelControl();
			this.tlpControl.SuspendLayout();
			((ISupportInitialize)this.clBox).BeginInit();
			base.SuspendLayout();
			this.tlpControl.BackColor = Color.White;
			this.tlpControl.ColumnCount = 1;
			this.tlpControl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			this.tlpControl.Controls.Add(this.clBox, 0, 1);
			this.tlpControl.Controls.Add(this.lblHeader, 0, 0);
			this.tlpControl.Dock = DockStyle.Fill;
			this.tlpControl.Location = new System.Drawing.Point(0, 0);
			this.tlpControl.Name = "tlpControl";
			this.tlpControl.RowCount = 2;
			this.tlpControl.RowStyles.Add(new RowStyle(SizeType.Absolute, 25f));
			this.tlpControl.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			this.tlpControl.Size = new Size(413, 275);
			this.tlpControl.TabIndex = 2;
			this.clBox.Appearance.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
			this.clBox.Appearance.Options.UseFont = true;
			this.clBox.BorderStyle = BorderStyles.NoBorder;
			this.clBox.CheckOnClick = true;
			this.clBox.Dock = DockStyle.Fill;
			this.clBox.HotTrackItems = true;
			this.clBox.HotTrackSelectMode = HotTrackSelectMode.SelectItemOnHotTrackEx;
			this.clBox.ItemHeight = 24;
			this.clBox.Location = new System.Drawing.Point(3, 28);
			this.clBox.Name = "clBox";
			this.clBox.SelectionMode = SelectionMode.None;
			this.clBox.Size = new Size(407, 244);
			this.clBox.TabIndex = 2;
			this.lblHeader.Appearance.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
			this.lblHeader.Appearance.ForeColor = Color.Maroon;
			this.lblHeader.Location = new System.Drawing.Point(3, 3);
			this.lblHeader.Name = "lblHeader";
			this.lblHeader.Size = new Size(57, 13);
			this.lblHeader.TabIndex = 3;
			this.lblHeader.Text = "lblHeader";
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.Controls.Add(this.tlpControl);
			base.Name = "ShortcutsControl";
			base.Size = new Size(413, 275);
			this.tlpControl.ResumeLayout(false);
			this.tlpControl.PerformLayout();
			((ISupportInitialize)this.clBox).EndInit();
			base.ResumeLayout(false);
		}
	}
}
