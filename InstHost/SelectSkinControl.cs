using System;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using InstInterface;
using InstHost.Properties;
using System.Net;

namespace InstHost
{
	public partial class SelectSkinControl : XtraUserControl
	{
		bool switching = false, cleanOnLeft = false, cleanChosen = false, cleanByDefault = false;

		public string DefaultSelect
		{
			get { return cleanByDefault ? "skin.clean.nonprerelease" : "skin.dark.nonprerelease"; }
		}

		public string UserSelect
		{
			get { return cleanChosen ? "skin.clean.nonprerelease" : "skin.dark.nonprerelease"; }
		}

		public SelectSkinControl()
		{
			InitializeComponent();

			leftSkinCB.CheckedChanged += skinCheckBox_CheckedChanged;
			rightSkinCB.CheckedChanged += skinCheckBox_CheckedChanged;
		}

		void skinCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (switching)
				return;
			switching = true;
			// Setting both boxes keeps exactly one checked, and the sender always stays checked.
			// Clicking the checked box fires CheckedChanged on its unchecking and re-checks it.
			// The switching flag stops these setters from re-entering the handler.
			leftSkinCB.Checked = sender == leftSkinCB;
			rightSkinCB.Checked = sender == rightSkinCB;
			// cleanChosen means the clean theme is checked. It sits on the left only when
			// cleanOnLeft is set, so the other box is read otherwise.
			cleanChosen = cleanOnLeft ? leftSkinCB.Checked : rightSkinCB.Checked;
			switching = false;
		}

		public void SetRandomPics()
		{
			// Holds the handler off while the boxes are set in code, so cleanChosen is only
			// assigned at the end.
			switching = true;
			Random rand = new Random();
			Random seededRandom = new Random(rand.Next());
			cleanOnLeft = seededRandom.NextDouble() >= 0.5;
			cleanByDefault = seededRandom.NextDouble() >= 0.5;

			if (!cleanOnLeft)
			{
				picA.Image = global::InstHost.Properties.Resources.SkinDark();
				picB.Image = global::InstHost.Properties.Resources.SkinClean();
				leftSkinCB.Text = "skin.dark.nonprerelease";
				rightSkinCB.Text = "skin.clean.nonprerelease";
				leftSkinCB.Checked = !cleanByDefault;
				rightSkinCB.Checked = cleanByDefault;
			}
			else
			{
				picA.Image = global::InstHost.Properties.Resources.SkinClean();
				picB.Image = global::InstHost.Properties.Resources.SkinDark();
				leftSkinCB.Text = "skin.clean.nonprerelease";
				rightSkinCB.Text = "skin.dark.nonprerelease";
				leftSkinCB.Checked = cleanByDefault;
				rightSkinCB.Checked = !cleanByDefault;
			}
			// cleanByDefault true preselects clean, and cleanChosen true also means clean, so the
			// initial choice equals the default.
			cleanChosen = cleanByDefault;
			switching = false;
		}

		public void SkinSelectedOperations()
		{
			try
			{
				InstInterface.Logger.Write("Sending selected skin");
				string url = "http://stats.example/skinselect.php?user=" + UserSelect + "&&&" + DefaultSelect;

				WebRequest request = WebRequest.Create(url);
				// The request blocks the calling thread for up to 10 seconds. Any failure is only
				// logged.
				request.Timeout = 10000;
				WebResponse response = request.GetResponse();
				if (response != null)
				{
					InstInterface.Logger.Write("Skin selection sent, status: " + ((HttpWebResponse)response).StatusDescription);
					response.Close();
				}
			}
			catch (Exception ex)
			{
				InstInterface.Logger.WriteE("Skin selection failed: " + ex);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
