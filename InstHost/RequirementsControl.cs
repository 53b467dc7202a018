/*
 * Checks the requirements of a set of products on a background thread and shows the ones that are
 * missing or carry a warning in a two-column grid. Define hides the grid behind a busy picture and
 * starts DefineRequirements. That method fills the shared requirements list, sorts it and builds
 * GridItem rows, then marshals back to the UI thread to bind the grid, raise Defined and, when any
 * requirement asked for it, offer a reboot. The reboot path stores a timestamp under the current
 * user's registry, enables the shutdown privilege on the process token and asks Windows to
 * restart. The grid handlers treat rows whose Image is "Information.ico" as links: those rows get
 * the hyperlink editor and open their text on a left click.
 */
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using InstInterface;
using Logger = InstInterface.Logger;

namespace InstHost
{
    public partial class RequirementsControl : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// One grid row. Text and Image match the FieldName of the text and image columns, so the
        /// grid binds to these properties by name. Image holds either an image index as a string or
        /// the "Information.ico" link marker.
        /// </summary>
        public class GridItem
        {
            private string text;
            private string image;

            public string Text { get { return text; } set { text = value; } }

            public string Image { get { return image; } set { image = value; } }

            public GridItem(string text, string image)
            {
                Text = text;
                Image = image;
            }
        }

        /// <summary>
        /// Products whose requirements are collected. DefineRequirements locks this list while
        /// reading it. When it is null the scan is skipped, and the requirements from the previous
        /// run, if any, are sorted and shown again.
        /// </summary>
        public List<IProductInstallInstruction> Soft { get; set; }

        /// <summary>
        /// Whether the page's Next button starts enabled before the check has run.
        /// </summary>
        public bool NeedEnableNext { get; set; }

        /// <summary>
        /// True when at least one collected requirement is unavailable, and false for an empty
        /// list. It reads the list as last filled by DefineRequirements, so before the first check
        /// completes it reflects an empty or earlier list.
        /// </summary>
        public bool ContainsMissing { get { return Requirements.ConvertAll(requirement => requirement.IsAvailable).Contains(false); } }


        #region Form

        // Список требований запущенного игсталлера

        private readonly List<InstInterface.Requirements.ProductRequirement> requirements;

        /// <summary>
        /// Exposes the same list instance that the worker thread clears and refills.
        /// </summary>
        public List<InstInterface.Requirements.ProductRequirement> Requirements { get { return requirements; } }

        // переменная которая показывает нужна ли перезагрузка
        private bool needReboot;

        /// <summary>
        /// Once a requirement sets this to true it stays true for later checks, since only the
        /// constructor sets it false. DefineRequirements reads it to decide whether to offer a
        /// reboot.
        /// </summary>
        public bool NeedReboot
        {
            get { return needReboot; }
            set { needReboot = value; }
        }
      
        #endregion


        public RequirementsControl()
        {
            InitializeComponent();
            // определение аллокаций
            requirements = new List<InstInterface.Requirements.ProductRequirement>();
            // перезагрузка не нужна
            NeedReboot = false;
        }

        /// <summary>
        /// Callback raised on the UI thread after the grid has been bound and before any reboot
        /// prompt.
        /// </summary>
        public DotNet4Replacement.Action Defined;

        /// <summary>
        /// метод перезапуска проверки требований
        /// </summary>
        public void Define()
        {
            // Unbinding first removes the previous results, so the grid holds nothing stale while
            // the check runs.
            gridRequirements.DataSource = null;
            gridRequirements.RefreshDataSource();

            gridRequirements.Visible = false;
            picStatus.Visible = true;

            // The check runs on a separate thread so the control stays responsive. Its results
            // come back through Invoke in DefineRequirements.
            var thread = new Thread(DefineRequirements);
            thread.Start();
        }

        /// <summary>
        /// Метод, который выполняет получение списка всех требований софта
        /// </summary>
        private void DefineRequirements()
        {
            Thread.Sleep(1000);

            // вывод требований
            var gridItems = new List<GridItem>();

            if (Soft != null)
            {
                // Holding the lock on Soft makes other code that locks the same list wait until
                // the scan ends.
                lock (Soft)
                {
                    requirements.Clear();
                    bool breakProcess = false;
                    foreach (var soft in Soft)
                    {
                        if (breakProcess)
                            break;
                        foreach (var requirement in soft.GetRequirements())
                        {
                            // A requirement shared by several products is defined and listed only
                            // once. List.Contains compares entries with Equals.
                            if (requirements.Contains(requirement))
                                continue;
                            // Each requirement receives the program-wide NoAddSoftware flag before
                            // Define evaluates it.
                            requirement.NoAddSoftware = Program.NoAddSoftware;
                            requirement.Define();
                            requirements.Add(requirement);
                            // A requirement with BreakProccess set ends the scan. The flag exits
                            // the inner loop here and the outer loop on its next pass, so no later
                            // requirement or product is checked.
                            if (requirement.BreakProccess)
                            {
                                breakProcess = true;
                                break;
                            }
                        }
                    }
                }
            }
            // Sorts in descending order of a key that adds 2 for unavailable and 1 for warning. An
            // unavailable warning (3) comes first, then an unavailable requirement (2), then an
            // available warning (1), then available ones (0).
            requirements.Sort(delegate(InstInterface.Requirements.ProductRequirement first, InstInterface.Requirements.ProductRequirement second)
            {
                int firstKey = (first.IsAvailable ? 0 : 2) + (first.IsWarning ? 1 : 0);
                int secondKey = (second.IsAvailable ? 0 : 2) + (second.IsWarning ? 1 : 0);
                return secondKey - firstKey;
            });
            foreach (var requirement in requirements)
            {
                if (requirement.NeedReboot)
                {
                    // Устанавливаем признак, что перезагрузка необходима
                    NeedReboot = true;
                }
                // Only unavailable or warning requirements produce rows. Available requirements
                // without a warning add nothing to the grid.
                if (!requirement.IsAvailable || requirement.IsWarning)
                {
                    string msg;
                    // Reboot requests, and warnings that have text, show WarningText. Other
                    // failures show the requirement's Name.
                    if (requirement.NeedReboot || (requirement.IsWarning && !string.IsNullOrEmpty(requirement.WarningText)))
                        msg = requirement.WarningText;
                    else
                        msg = requirement.Name;
                    // The index is stored as a string, and gridView1_CustomDrawCell parses it to
                    // pick an image from imageCollectionForGrid. An unavailable requirement gets 0
                    // and an available warning gets 2.
                    int imageIndex = requirement.IsAvailable ? (requirement.IsWarning ? 2 : 1) : 0;
                    gridItems.Add(new GridItem(msg, imageIndex.ToString()));
                    // The link follows its requirement as a separate row marked "Information.ico",
                    // which the grid handlers recognise.
                    if (!string.IsNullOrEmpty(requirement.ExternalLink))
                        gridItems.Add(new GridItem(requirement.ExternalLink, "Information.ico"));
                }
            }

            // Controls may be touched only on the UI thread, so binding and the reboot prompt are
            // marshalled there. Invoke blocks the worker until this delegate finishes.
            Invoke(new MethodInvoker(delegate // перезагрузка інформированія требований
            {
                gridRequirements.Visible = true;
                gridRequirements.DataSource = gridItems;
                picStatus.Visible = false;
                OnDefined();

                // Without a reboot request the work ends here, after Defined has fired.
                if (!NeedReboot) return;

                SaveRebootTime();
                // The timestamp is written before the prompt, so it is stored even when the user
                // declines.
                if (InstHost.Forms.RebootMessageBox.Show() != DialogResult.Yes) return;

                EnableShutdownPrivilege();
                // Requests a restart of the local machine with a 10-second timeout and without
                // forcing applications to close. Windows requires the privilege enabled just
                // before for this call, and the installer exits right after it.
                InitiateSystemShutdownEx(null, null, 0xa, false, true);
                Application.Exit();
            }));
        }

        private void OnDefined()
        {
            if (Defined != null) Defined();
        }

        #region Reboot
        
        /// <summary>
        /// Метод, сохраняющий время перезагрузки в реестре
        /// </summary>
        private void SaveRebootTime()
        {
            try
            {
                // Opens the current user's Software key for writing. A null result ends the method
                // without writing anything.
                var registryKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true);
                if (registryKey == null) return;
                string[] subKeyNames = registryKey.GetSubKeyNames();
                // The subkey is created when absent and opened for writing otherwise. The time is
                // stored as DateTime.ToBinary, a long that DateTime.FromBinary turns back into the
                // same local time.
                if (!DotNet4Replacement.Linq.Contains(subKeyNames, "TELDEMEX"))
                    registryKey = registryKey.CreateSubKey("TELDEMEX");
                else
                    registryKey = registryKey.OpenSubKey("TELDEMEX", true);
                if (registryKey == null) return;
                registryKey.SetValue("LastRebootTimeTick", DateTime.Now.ToBinary());
                registryKey.Close();
            }
            catch(Exception ex)
            {
                // Registry failures are logged rather than thrown, so the reboot prompt still
                // follows.
                Logger.Write("Error setting temp state value: " + ex, Logger.MessageStatus.Error);
            }
        }

        /// <summary>
        /// Метод, получающий привилегию на завершение работы системы
        /// </summary>
        private void EnableShutdownPrivilege()
        {
            try
            {
                IntPtr hToken = IntPtr.Zero;
                // The rest runs only when the token can be opened. If opening fails, the privilege
                // stays unchanged and nothing is logged.
                if (OpenProcessToken(GetCurrentProcess(), 0x28, ref hToken))
                {
                    // Create a structure pointer with required values
                    TokenPrivileges tokenPrivileges = new TokenPrivileges();
                    tokenPrivileges.Count = 1;
                    // Attr 2 is SE_PRIVILEGE_ENABLED. Pack = 1 on TokenPrivileges matches
                    // TOKEN_PRIVILEGES with one LUID_AND_ATTRIBUTES entry: 4 bytes for Count, 8
                    // for Luid and 4 for Attr.
                    tokenPrivileges.Attr = 2;
                    tokenPrivileges.Luid = 0;
                    // Fills Luid with the local identifier of the shutdown privilege. The null
                    // host means the local system.
                    LookupPrivilegeValue(null, "SeShutdownPrivilege", ref tokenPrivileges.Luid);

                    // Get ready for restart option on shutdown (call to Win32 API)
                    AdjustTokenPrivileges(hToken, false, ref tokenPrivileges, 0, IntPtr.Zero, IntPtr.Zero);
                }
            }
            catch (Exception e)
            {
                // Пишем ошибку в лог в случае неудачи
                Logger.Write("Exception:" + e, Logger.MessageStatus.Error);
            }
        }

        [DllImport("advapi32.dll", SetLastError = true, ExactSpelling = true)]
        internal static extern bool OpenProcessToken(IntPtr ProcessHandle, Int32 DesiredAccess, ref IntPtr TokenHandle);

        /// <summary>
        /// Get Current Process
        /// </summary>
        [DllImport("kernel32.dll", ExactSpelling = true)]
        internal static extern IntPtr GetCurrentProcess();

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct TokenPrivileges
        {
            public int Count;
            public long Luid;
            public int Attr;
        }

        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern bool LookupPrivilegeValue(string host, string name, ref long luid);

        /// <summary>
        /// Called with disall set to false, so it applies the entries in newst. The zero length and
        /// null pointers mean the previous state is not returned.
        /// </summary>
        [DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
        internal static extern bool AdjustTokenPrivileges(IntPtr htok, bool disall, ref TokenPrivileges newst,
           int len, IntPtr prev, IntPtr relen);

        [DllImport("advapi32.dll")]
        private static extern int InitiateSystemShutdownEx(string computerName, string message, int timeout,
           bool forceAppsClosed, bool rebootAfterShutdown);

        #endregion

        #region Grid

        private void gridView1_CustomRowCellEdit(object sender, DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventArgs e)
        {
            // Picks an editor per row in the Text column: hyperlink rows use the hyperlink editor,
            // all other rows use the memo editor.
            if (e.Column.FieldName != "Text") return;

            DevExpress.XtraGrid.Views.Grid.GridView gridView = sender as DevExpress.XtraGrid.Views.Grid.GridView;
            string value = gridView.GetRowCellValue(e.RowHandle, gridView.Columns["Image"]).ToString();
            if (value == "Information.ico")
            {
                e.RepositoryItem = hyperlink;
                return;
            }

            e.RepositoryItem = memoedit;
        }

        private void gridView1_RowCellClick(object sender, DevExpress.XtraGrid.Views.Grid.RowCellClickEventArgs e)
        {
            try
            {
                // Only a left click on the Text cell of a link row opens anything. The cell text
                // goes to Process.Start, which hands it to the shell's default handler, and any
                // failure is logged.
                if (e.Column.FieldName == "Text")
                {
                    if (e.Button == MouseButtons.Left)
                    {
                        DevExpress.XtraGrid.Views.Grid.GridView gridView = sender as DevExpress.XtraGrid.Views.Grid.GridView;
                        string value = gridView.GetRowCellValue(e.RowHandle, gridView.Columns["Image"]).ToString();
                        if (value == "Information.ico")
                            System.Diagnostics.Process.Start(e.CellValue.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Write("Error while url opening: " + ex, Logger.MessageStatus.Error);
            }
        }

        /// <summary>
        /// Replaces default painting of image cells. The cell value is parsed as an image index,
        /// and that image is drawn at the cell's left edge, shifted down by half the sum of the
        /// cell height and a row's height, minus half the image height. For example, heights 20 and
        /// 40 with a 16-pixel image give (20+40)/2 − 8 = 22. Every early return leaves default
        /// drawing in place.
        /// </summary>
        private void gridView1_CustomDrawCell(object sender, DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
        {
            try
            {
                if (e.Column.FieldName == "Image")
                {
                    int datasourceRowIndex = gridView1.GetDataSourceRowIndex(e.RowHandle) + 1;
                    List<GridItem> items = gridRequirements.DataSource as List<GridItem>;
                    if (items == null)
                        return;
                    if (datasourceRowIndex >= items.Count || datasourceRowIndex <= 0)
                        return;
                    if (items[datasourceRowIndex].Image == "Information.ico")
                        return;

                    int visibleIndex = gridView1.GetVisibleIndex(gridView1.GetRowHandle(datasourceRowIndex));
                    DevExpress.XtraGrid.Views.Grid.ViewInfo.GridViewInfo viewInfo =
                        gridView1.GetViewInfo() as
                        DevExpress.XtraGrid.Views.Grid.ViewInfo.GridViewInfo;
                    if (viewInfo == null)
                        return;
                    DevExpress.XtraGrid.Views.Grid.ViewInfo.GridRowInfo rowInfo =
                        viewInfo.RowsInfo[visibleIndex];

                    int imageIndex;
                    string value = e.CellValue as string;
                    // Values that are not numbers fall back to the grid's own drawing.
                    if (!int.TryParse(value, out imageIndex))
                        return;

                    System.Drawing.Image image = imageCollectionForGrid.Images[imageIndex];
                    System.Drawing.Rectangle bounds = e.Bounds;
                    float offset = (bounds.Height + rowInfo.Bounds.Height) / 2f - image.Height / 2f;
                    e.Graphics.DrawImage(image, new System.Drawing.Point(e.Bounds.Location.X,
                        e.Bounds.Y + (int)offset));

                    // Setting Handled stops the grid from also drawing the cell itself.
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Write("Error while rendering gridView: " + ex, Logger.MessageStatus.Error);
            }
        }
        #endregion

        #region Dispose

        // очистка

        protected override void Dispose(bool disposing)
        {
            // The components container owns imageCollectionForGrid, which the designer created
            // with it, so disposing the container releases the grid images.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
