using DevExpress.XtraEditors;

namespace CalleFen
{
	/// <summary>
	/// The application's main window.
	/// </summary>
	public class NewMainForm : XtraForm
	{
	}
}
