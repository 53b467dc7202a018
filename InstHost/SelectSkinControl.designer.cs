namespace InstHost
{
	partial class SelectSkinControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.skinTLP = new System.Windows.Forms.TableLayoutPanel();
			this.picB = new DevExpress.XtraEditors.PictureEdit();
			this.picA = new DevExpress.XtraEditors.PictureEdit();
			this.leftSkinCB = new DevExpress.XtraEditors.CheckEdit();
			this.rightSkinCB = new DevExpress.XtraEditors.CheckEdit();
			this.title = new DevExpress.XtraEditors.LabelControl();
			this.skinTLP.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picB.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picA.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.leftSkinCB.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rightSkinCB.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// skinTLP
			// 
			this.skinTLP.ColumnCount = 2;
			this.skinTLP.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.skinTLP.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.skinTLP.Controls.Add(this.picB, 1, 0);
			this.skinTLP.Controls.Add(this.picA, 0, 0);
			this.skinTLP.Controls.Add(this.leftSkinCB, 0, 1);
			this.skinTLP.Controls.Add(this.rightSkinCB, 1, 1);
			this.skinTLP.Dock = System.Windows.Forms.DockStyle.Fill;
			this.skinTLP.Location = new System.Drawing.Point(10, 10);
			this.skinTLP.Name = "skinTLP";
			this.skinTLP.RowCount = 2;
			this.skinTLP.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.skinTLP.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.skinTLP.Size = new System.Drawing.Size(504, 190);
			this.skinTLP.TabIndex = 0;
			// 
			// picB
			// 
			this.picB.Dock = System.Windows.Forms.DockStyle.Fill;
			this.picB.EditValue = global::InstHost.Properties.Resources.SkinClean();
			this.picB.Location = new System.Drawing.Point(264, 8);
			this.picB.Margin = new System.Windows.Forms.Padding(12, 8, 4, 8);
			this.picB.Name = "picB";
			this.picB.Properties.AllowFocused = false;
			this.picB.Properties.Appearance.BackColor = global::System.Drawing.Color.Transparent;
			this.picB.Properties.Appearance.Options.UseBackColor = true;
			this.picB.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.picB.Properties.NullText = "____No_Match____";
			this.picB.Properties.ShowMenu = false;
			this.picB.Size = new System.Drawing.Size(236, 145);
			this.picB.TabIndex = 3;
			// 
			// picA
			// 
			this.picA.Dock = System.Windows.Forms.DockStyle.Fill;
			this.picA.EditValue = global::InstHost.Properties.Resources.SkinDark();
			this.picA.Location = new System.Drawing.Point(4, 8);
			this.picA.Margin = new System.Windows.Forms.Padding(4, 8, 12, 8);
			this.picA.Name = "picA";
			this.picA.Properties.AllowFocused = false;
			this.picA.Properties.Appearance.BackColor = global::System.Drawing.Color.Transparent;
			this.picA.Properties.Appearance.Options.UseBackColor = true;
			this.picA.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.picA.Properties.NullText = "____No_Match____";
			this.picA.Properties.ShowMenu = false;
			this.picA.Size = new System.Drawing.Size(236, 145);
			this.picA.TabIndex = 2;
			// 
			// leftSkinCB
			// 
			this.leftSkinCB.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.leftSkinCB.Location = new System.Drawing.Point(87, 164);
			this.leftSkinCB.Name = "leftSkinCB";
			this.leftSkinCB.Properties.AllowFocused = false;
			this.leftSkinCB.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.leftSkinCB.Properties.Appearance.Options.UseFont = true;
			this.leftSkinCB.Properties.AutoWidth = true;
			this.leftSkinCB.Properties.Caption = "skin.dark.nonprerelease";
			this.leftSkinCB.Size = new System.Drawing.Size(78, 23);
			this.leftSkinCB.TabIndex = 4;
			// 
			// rightSkinCB
			// 
			this.rightSkinCB.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.rightSkinCB.Location = new System.Drawing.Point(342, 164);
			this.rightSkinCB.Name = "rightSkinCB";
			this.rightSkinCB.Properties.AllowFocused = false;
			this.rightSkinCB.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.rightSkinCB.Properties.Appearance.Options.UseFont = true;
			this.rightSkinCB.Properties.AutoWidth = true;
			this.rightSkinCB.Properties.Caption = "skin.clean.nonprerelease";
			this.rightSkinCB.Size = new System.Drawing.Size(72, 23);
			this.rightSkinCB.TabIndex = 5;
			// 
			// slectSkinLabel
			// 
			this.title.Location = new System.Drawing.Point(7, 7);
			this.title.Name = "slectSkinLabel";
			this.title.Size = new System.Drawing.Size(63, 13);
			this.title.TabIndex = 1;
			this.title.Text = "slectSkinLabel";
			this.title.Visible = false;
			// 
			// SelectSkinControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.title);
			this.Controls.Add(this.skinTLP);
			this.Name = "SelectSkinControl";
			this.Padding = new System.Windows.Forms.Padding(10);
			this.Size = new System.Drawing.Size(524, 210);
			this.skinTLP.ResumeLayout(false);
			this.skinTLP.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.picB.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picA.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.leftSkinCB.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rightSkinCB.Properties)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.TableLayoutPanel skinTLP;
		private DevExpress.XtraEditors.PictureEdit picB;
		private DevExpress.XtraEditors.PictureEdit picA;
		private DevExpress.XtraEditors.CheckEdit rightSkinCB;
		private DevExpress.XtraEditors.CheckEdit leftSkinCB;
		private DevExpress.XtraEditors.LabelControl title;
	}
}
