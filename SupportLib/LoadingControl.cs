/*
 * A white DevExpress user control showing one borderless, unfocusable picture that starts on the
 * Planet image; callers swap the image through the write-only StatusIcon property.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace SupportLib
{
	public class LoadingControl : XtraUserControl
	{
		public LoadingControl()
		{
			InitializeComponent();
		}


		private IContainer components = null;
		private PictureEdit pictureControl;

		protected override void Dispose( bool disposing )
		{
			if ( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		public enum IconEnum
		{
			Planet,
			Gears,
			Ok
		}

		/// <summary>
		/// There is no getter; an undefined enum value such as (IconEnum)7 falls to the default
		/// case and shows Gears.
		/// </summary>
		public IconEnum StatusIcon
		{
			set
			{
				switch ( value )
				{
					case ( IconEnum.Planet ):
						this.pictureControl.Image = SupportLib.Properties.Resources.Planet;
						break;
					case ( IconEnum.Gears ):
						this.pictureControl.Image = SupportLib.Properties.Resources.Gears;
						break;
					case ( IconEnum.Ok ):
						this.pictureControl.Image = SupportLib.Properties.Resources.ButtonOk_125;
						break;
					default:
						this.pictureControl.Image = SupportLib.Properties.Resources.Gears;
						break;
				}
			}
		}

		/// <summary>
		/// The left and right anchors stretch the picture horizontally when the control is resized.
		/// </summary>
		private void InitializeComponent()
		{
			this.pictureControl = new DevExpress.XtraEditors.PictureEdit();
			( (System.ComponentModel.ISupportInitialize)( this.pictureControl.Properties ) ).BeginInit();
			this.SuspendLayout();
			// 
			// PictureCntrl
			// 
			this.pictureControl.Size = new System.Drawing.Size( 126, 100 );
			this.pictureControl.Location = new Point( 114, 35 );
			this.pictureControl.EditValue = SupportLib.Properties.Resources.Planet;
			this.pictureControl.Anchor = ( (AnchorStyles)( ( AnchorStyles.Left | AnchorStyles.Right ) ) );
			this.pictureControl.Name = "PictureCntrl";
			this.pictureControl.Properties.AllowFocused = false;
			this.pictureControl.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.pictureControl.Properties.ShowMenu = false;
			this.pictureControl.TabIndex = 6;
			this.Appearance.BackColor = System.Drawing.Color.White;
			this.Appearance.Options.UseBackColor = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add( this.pictureControl );
			this.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
			this.LookAndFeel.UseDefaultLookAndFeel = false;
			this.Name = "LoadingControl";
			this.Size = new System.Drawing.Size( 355, 219 );
			( (System.ComponentModel.ISupportInitialize)( this.pictureControl.Properties ) ).EndInit();
			this.ResumeLayout( false );
		}
	}
}
