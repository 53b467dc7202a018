/*
 * Adjusts a DevExpress wizard's Aero button layout. The back button gets empty bounds. After the
 * base layout runs, one button, read by reflection from a private WizardViewInfo field, is placed
 * just left of another button.
 */
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DevExpress.XtraWizard;

namespace InstHost
{
	public class MyWizardAeroModel : WizardAeroModel
	{
		private const string MovedButtonFieldName = "";

		private const string AnchorButtonFieldName = "";

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Rectangle GetBackButtonBounds()
		{
			return Rectangle.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void UpdateButtonsLocation()
		{
			base.UpdateButtonsLocation();
			FieldInfo field = typeof(WizardViewInfo).GetField(MovedButtonFieldName, BindingFlags.Instance | BindingFlags.NonPublic);
			ButtonInfo movedButton = (ButtonInfo)field.GetValue(base.ViewInfo);
			field = typeof(WizardViewInfo).GetField(AnchorButtonFieldName, BindingFlags.Instance | BindingFlags.NonPublic);
			ButtonInfo anchorButton = (ButtonInfo)field.GetValue(base.ViewInfo);
			// The moved button's right edge sits 4 pixels before the anchor's left edge: an anchor
			// X of 300 and a width of 75 give X 221.
			movedButton.Location = new Point(anchorButton.Location.X - movedButton.Size.Width - 4, GetButtonTop(movedButton));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private int GetButtonTop(ButtonInfo button)
		{
			// The button is centred 22 pixels above the client bottom: a bottom of 400 and a
			// height of 24 give a top of 400 - 22 - 12 = 366.
			return base.ViewInfo.GetClientRect().Bottom - 22 - button.Size.Height / 2;
		}
	}
}
