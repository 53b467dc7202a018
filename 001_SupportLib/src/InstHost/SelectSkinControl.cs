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
		bool switching = false, rndValue = false, LEFT = false, DES = false;

		public string DefaultSelect
		{
			get { return DES ? "skin.clean.nonprerelease" : "skin.dark.nonprerelease"; }
		}

		public string UserSelect
		{
			get { return LEFT ? "skin.clean.nonprerelease" : "skin.dark.nonprerelease"; }
		}

		public SelectSkinControl()
		{
			InitializeComponent();

			leftSkinCB.CheckedChanged += cbcb_CheckedChanged;
			rightSkinCB.CheckedChanged += cbcb_CheckedChanged;
		}

		void cbcb_CheckedChanged(object sender, EventArgs e)
		{
			if (switching)
				return;
			switching = true;
			// Setting both boxes keeps exactly one checked, and the sender always stays checked.
			// Clicking the checked box fires CheckedChanged on its unchecking and re-checks it.
			// The switching flag stops these setters from re-entering the handler.
			leftSkinCB.Checked = sender == leftSkinCB;
			rightSkinCB.Checked = sender == rightSkinCB;
			// LEFT means the clean theme is checked. It sits on the left only when rndValue is
			// set, so the other box is read otherwise.
			LEFT = rndValue ? leftSkinCB.Checked : rightSkinCB.Checked;
			switching = false;
		}

		public void SetRandomPics()
		{
			// Holds the handler off while the boxes are set in code, so LEFT is only assigned at
			// the end.
			switching = true;
			Random rand = new Random();
			Random rand2 = new Random(rand.Next());
			rndValue = rand2.NextDouble() >= 0.5;
			DES = rand2.NextDouble() >= 0.5;

			if (!rndValue)
			{
				picA.Image = global::InstHost.Properties.Resources.SkinDark();
				picB.Image = global::InstHost.Properties.Resources.SkinClean();
				leftSkinCB.Text = "skin.dark.nonprerelease";
				rightSkinCB.Text = "skin.clean.nonprerelease";
				leftSkinCB.Checked = !DES;
				rightSkinCB.Checked = DES;
			}
			else
			{
				picA.Image = global::InstHost.Properties.Resources.SkinClean();
				picB.Image = global::InstHost.Properties.Resources.SkinDark();
				leftSkinCB.Text = "skin.clean.nonprerelease";
				rightSkinCB.Text = "skin.dark.nonprerelease";
				leftSkinCB.Checked = DES;
				rightSkinCB.Checked = !DES;
			}
			// DES true preselects clean, and LEFT true also means clean, so the initial choice
			// equals the default.
			LEFT = DES;
			switching = false;
		}

		public void SkinSelectedOperations()
		{
			try
			{
				InstInterface.Logger.Write("Sending selected skin");
				string url = "http://stats.example/skinselect.php?user=" + UserSelect + "&&&" + DefaultSelect;

				WebRequest wr = WebRequest.Create(url);
				// The request blocks the calling thread for up to 10 seconds. Any failure is only
				// logged.
				wr.Timeout = 10000;
				WebResponse resp = null;
				resp = wr.GetResponse();
				if (resp != null)
				{
					InstInterface.Logger.Write("Skin selection sent, status: " + ((HttpWebResponse)resp).StatusDescription);
					resp.Close();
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
