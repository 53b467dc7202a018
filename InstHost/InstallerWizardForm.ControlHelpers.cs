/*
 * Static helpers that each take their targets typed as object, cast them to a concrete installer,
 * WinForms, DevExpress, registry, process or threading type, and perform one property read or
 * write, method call or operator. DisposeForm is the one helper that adds a condition. They keep
 * no state and never touch a form instance, so results reach callers only as return values, mostly
 * typed object, which callers cast back. NoInlining keeps each helper as its own call. A wrong
 * argument type throws InvalidCastException, while a null target passes the cast and then throws
 * NullReferenceException at the member access.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraWizard;
using InstInterface;
using InstInterface.Requirements;
using Microsoft.Win32;
using SupportLib;
using Action = DotNet4Replacement.Action;
using Logger = InstInterface.Logger;

namespace InstHost
{
    public partial class InstallerWizardForm : XtraForm, IProductInstallInstructionProcessor
    {
        /// <summary>
        /// Reads the license held by a support control and returns it as object, so callers cast it
        /// back to the declared type of ProductLicense before using it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSupportProductLicense(object supportControl)
        {
            return ((MainSupportControl)supportControl).ProductLicense;
        }
        /// <summary>
        /// Asks a shortcuts control to create the shortcuts currently selected in it; which ones
        /// are created, and where, is decided inside ShortcutsControl.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InvokeCreateSelectedShortcuts(object shortcutsControl)
        {
            ((ShortcutsControl)shortcutsControl).CreateSelectedShortcuts();
        }
        /// <summary>
        /// Looks up one custom parameter of an install instruction by name. The name is cast to
        /// string, so a non-string throws InvalidCastException before the lookup runs, while a null
        /// name reaches GetCustomParam unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReadCustomParam(object instruction, object name)
        {
            return ((IProductInstallInstruction)instruction).GetCustomParam((string)name);
        }
        /// <summary>
        /// Returns how many requirements a product lists. An empty list gives 0, while a null list
        /// throws when Count is read, because the cast itself lets null through.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int CountRequirements(object requirements)
        {
            return ((List<ProductRequirement>)requirements).Count;
        }
        /// <summary>
        /// The four uninstall-page helpers here and the two SetDeleteFrom helpers move removal
        /// choices around. Reading the page with a getter and passing the result to
        /// SetDeleteFromProgramFiles or SetDeleteFromAppData copies the page's answer onto the
        /// instruction.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetUninstallProgramFiles(object uninstallControl, bool value)
        {
            ((UninstalDetailsControl)uninstallControl).ProgramFiles = value;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetUninstallAppData(object uninstallControl, bool value)
        {
            ((UninstalDetailsControl)uninstallControl).AppData = value;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetUninstallProgramFiles(object uninstallControl)
        {
            return ((UninstalDetailsControl)uninstallControl).ProgramFiles;
        }
        /// <summary>
        /// Stores the flag on the instruction exactly as given; nothing here compares it with the
        /// uninstall page.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDeleteFromProgramFiles(object instruction, bool value)
        {
            ((IProductInstallInstruction)instruction).UninstallIsDeleteFromProgramFiles = value;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetUninstallAppData(object uninstallControl)
        {
            return ((UninstalDetailsControl)uninstallControl).AppData;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDeleteFromAppData(object instruction, bool value)
        {
            ((IProductInstallInstruction)instruction).UninstallIsDeleteFromAppData = value;
        }
        /// <summary>
        /// ProductTypeEnum is a value type, so the product type comes back as the enum itself
        /// rather than as object like most getters here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static ProductTypeEnum GetProductType(object description)
        {
            return ((ProductDescription)description).ProductType;
        }
        /// <summary>
        /// Hands an instruction and a flag to the support control's Init. Any object that is not an
        /// IProductInstallInstruction throws InvalidCastException before Init runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitSupportControl(object supportControl, object instruction, bool value)
        {
            ((MainSupportControl)supportControl).Init((IProductInstallInstruction)instruction, value);
        }
        /// <summary>
        /// Stores a delegate the support control can invoke when a license arrives. The handler
        /// must be the DotNet4Replacement.Action aliased at the top of the file, so a System.Action
        /// instance fails the cast. Plain assignment replaces any earlier handler instead of adding
        /// to it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLicenseReceivedHandler(object supportControl, object handler)
        {
            ((MainSupportControl)supportControl).LicenseReceived = (Action)handler;
        }
        /// <summary>
        /// Fills a two-slot format string: format "{0} of {1}" with 3 and 10 yields "3 of 10". A
        /// format that names {2} throws FormatException because only two arguments are supplied,
        /// and a null format throws ArgumentNullException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FormatText(object format, object first, object second)
        {
            return string.Format((string)format, first, second);
        }
        /// <summary>
        /// The three file-operations helpers write straight to the control. WinForms controls must
        /// be touched from the thread that created them, so calls from a worker thread belong
        /// behind IsInvokeRequired and a marshaled call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFilesHeaderText(object filesControl, object text)
        {
            ((FilesOperationsControl)filesControl).HeaderText = (string)text;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFilesOperationText(object filesControl, object text)
        {
            ((FilesOperationsControl)filesControl).OperationText = (string)text;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFilesProgress(object filesControl, int value)
        {
            ((FilesOperationsControl)filesControl).Progress = value;
        }
        /// <summary>
        /// True when the caller runs on a thread other than the one owning the control's handle,
        /// and then members must be reached through Invoke or BeginInvoke. It is false when no
        /// handle exists yet, even on a foreign thread.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsInvokeRequired(object control)
        {
            return ((Control)control).InvokeRequired;
        }
        /// <summary>
        /// Passes a message and its status to the shared Logger; a non-string message throws
        /// InvalidCastException here and never reaches the log.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteLogMessage(object message, Logger.MessageStatus status)
        {
            Logger.Write((string)message, status);
        }
        /// <summary>
        /// Starts a thread created elsewhere. Starting the same Thread a second time throws
        /// ThreadStateException, so each Thread instance can come through here only once.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void StartThread(object thread)
        {
            ((Thread)thread).Start();
        }
        /// <summary>
        /// Counts shortcuts the same way CountRequirements counts requirements: 0 for an empty
        /// list, an exception for a null one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int CountShortcuts(object shortcuts)
        {
            return ((List<ProductShortcut>)shortcuts).Count;
        }
        /// <summary>
        /// Assigns the instruction the shortcuts control works against; the object must implement
        /// IProductInstallInstruction or the cast throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetShortcutsInstalledProduct(object shortcutsControl, object instruction)
        {
            ((ShortcutsControl)shortcutsControl).InstalledProduct = (IProductInstallInstruction)instruction;
        }
        /// <summary>
        /// Returns what GetRunAfterProcess yields for the instruction, typed as object for the
        /// caller to cast back.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReadRunAfterProcess(object instruction)
        {
            return ((IProductInstallInstruction)instruction).GetRunAfterProcess();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetRunAfterInstalledProduct(object runAfterControl, object instruction)
        {
            ((RunAfterControl)runAfterControl).InstalledProduct = (IProductInstallInstruction)instruction;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ShowRunAfterList(object runAfterControl)
        {
            ((RunAfterControl)runAfterControl).ShowList();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int CountInstructions(object instructions)
        {
            return ((List<IProductInstallInstruction>)instructions).Count;
        }
        /// <summary>
        /// Setting Cancel to true makes the code that raised a cancelable event abandon the pending
        /// action; false lets it proceed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCancelRequested(object args, bool value)
        {
            ((CancelEventArgs)args).Cancel = value;
        }
        /// <summary>
        /// With disposing true the form is disposed; with false nothing is released here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DisposeForm(object form, bool disposing)
        {
            if (disposing) ((XtraForm)form).Dispose();
        }
        /// <summary>
        /// Launches a file or program by name. The result is a Process, or null when no new process
        /// was started, for instance when an already running instance takes the document, so
        /// callers must test for null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object StartProcess(object fileName)
        {
            return Process.Start((string)fileName);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetShowQuestion(object testControl, bool value)
        {
            ((TestInstalledSoftwareControl)testControl).IsShowQuestion = value;
        }
        /// <summary>
        /// GetCurrentTime and SubtractDateTimes measure elapsed local time. With a start of
        /// 10:00:00 and a later reading of 10:00:05, SubtractDateTimes(later, start) gives 5
        /// seconds; swapping the arguments gives -5 seconds, and a clock change between readings
        /// skews the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DateTime GetCurrentTime()
        {
            return DateTime.Now;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static TimeSpan SubtractDateTimes(DateTime left, DateTime right)
        {
            return left - right;
        }
        /// <summary>
        /// On .NET Framework this raises ThreadAbortException inside the target thread at whatever
        /// point it has reached, though its finally blocks still run. On .NET Core and later,
        /// Thread.Abort throws PlatformNotSupportedException instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AbortThread(object thread)
        {
            ((Thread)thread).Abort();
        }
        /// <summary>
        /// Returns a snapshot array of the local machine's processes as object; processes that
        /// start or end afterwards are not reflected in it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetRunningProcesses()
        {
            return Process.GetProcesses();
        }
        /// <summary>
        /// GetInstructionProcessor and GetProcessorInstallPath chain from an instruction to the
        /// install path of its processor. If the instruction has no processor, the second call
        /// throws at the member access on the null target.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetInstructionProcessor(object instruction)
        {
            return ((IProductInstallInstruction)instruction).InstructionProcessor;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetProcessorInstallPath(object processor)
        {
            return ((IProductInstallInstructionProcessor)processor).InstallPath;
        }
        /// <summary>
        /// Joins four strings, with a null part counting as empty, so ("a", null, "b", "c") yields
        /// "abc"; a non-string argument throws InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatFourStrings(object first, object second, object third, object fourth)
        {
            return string.Concat((string)first, (string)second, (string)third, (string)fourth);
        }
        /// <summary>
        /// Returns the directory of the running executable without a trailing separator, so a file
        /// name joined onto it, for example through ConcatFourStrings, needs the separator added as
        /// its own part.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetStartupPath()
        {
            return Application.StartupPath;
        }
        /// <summary>
        /// The test-page helpers write straight to TestInstalledSoftwareControl, so the thread rule
        /// described at IsInvokeRequired applies to them too.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTestProgress(object testControl, int value)
        {
            ((TestInstalledSoftwareControl)testControl).Progress = value;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTestOperationText(object testControl, object text)
        {
            ((TestInstalledSoftwareControl)testControl).OperationText = (string)text;
        }
        /// <summary>
        /// Chooses how the started process's window appears; it only has an effect if set before
        /// the ProcessStartInfo is passed to Process.Start.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetProcessWindowStyle(object startInfo, ProcessWindowStyle style)
        {
            ((ProcessStartInfo)startInfo).WindowStyle = style;
        }
        /// <summary>
        /// Returns the OperatingSystem describing the running platform; GetOsVersionNumber then
        /// takes its Version for the caller to read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetOperatingSystemVersion()
        {
            return Environment.OSVersion;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetOsVersionNumber(object operatingSystem)
        {
            return ((OperatingSystem)operatingSystem).Version;
        }
        /// <summary>
        /// Replaces every occurrence of one substring, so "a-b-c" with "-" and "+" gives "a+b+c". A
        /// null new value removes the matches, while a null or empty old value throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReplaceText(object text, object oldValue, object newValue)
        {
            return ((string)text).Replace((string)oldValue, (string)newValue);
        }
        /// <summary>
        /// Opens the named subkey for writing, creating it and any missing intermediate keys when
        /// absent; the caller owns the returned RegistryKey and must close or dispose it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateRegistrySubKey(object key, object name)
        {
            return ((RegistryKey)key).CreateSubKey((string)name);
        }
        /// <summary>
        /// The registry kind follows the value's runtime type, so an int is stored as a DWORD and a
        /// string as a string value. Writing through a key opened read-only throws
        /// UnauthorizedAccessException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetRegistryValue(object key, object name, object value)
        {
            ((RegistryKey)key).SetValue((string)name, value);
        }
        /// <summary>
        /// Returns the subkey with or without write access, or null when it does not exist, so the
        /// result needs a null check before reaching the other registry helpers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object OpenRegistrySubKey(object key, object name, bool writable)
        {
            return ((RegistryKey)key).OpenSubKey((string)name, writable);
        }
        /// <summary>
        /// Lists the names of a key's values; a key with no values yields an empty array.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetRegistryValueNames(object key)
        {
            return ((RegistryKey)key).GetValueNames();
        }
        /// <summary>
        /// Deleting a name that does not exist throws ArgumentException; GetRegistryValueNames can
        /// confirm the name is present first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DeleteRegistryValue(object key, object name)
        {
            ((RegistryKey)key).DeleteValue((string)name);
        }
        /// <summary>
        /// Turns a RuntimeTypeHandle, such as one produced by typeof, back into its Type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Type ResolveTypeFromHandle(RuntimeTypeHandle handle)
        {
            return Type.GetTypeFromHandle(handle);
        }
        /// <summary>
        /// StartInitialization and PauseLayout open a setup sequence. BeginInit defers a
        /// component's initialization until EndInit, and SuspendLayout holds layout until
        /// ResumeLayout, so property changes made in between do not each trigger their own work.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void StartInitialization(object component)
        {
            ((ISupportInitialize)component).BeginInit();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void PauseLayout(object control)
        {
            ((Control)control).SuspendLayout();
        }
        /// <summary>
        /// This and the following WizardControl setters configure the DevExpress wizard; the four
        /// text setters label its Cancel, Finish, Next and Previous buttons.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetWizardAnimationInterval(object wizard, int value)
        {
            ((WizardControl)wizard).AnimationInterval = value;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetWizardCancelText(object wizard, object text)
        {
            ((WizardControl)wizard).CancelText = (string)text;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetControlChildren(object control)
        {
            return ((Control)control).Controls;
        }
        /// <summary>
        /// Adding a control to a collection makes the collection's owner its parent; a control that
        /// already belongs to another parent is removed from it first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddControlToCollection(object collection, object control)
        {
            ((Control.ControlCollection)collection).Add((Control)control);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetWizardFinishText(object wizard, object text)
        {
            ((WizardControl)wizard).FinishText = (string)text;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlName(object control, object name)
        {
            ((Control)control).Name = (string)name;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetWizardNextText(object wizard, object text)
        {
            ((WizardControl)wizard).NextText = (string)text;
        }
        /// <summary>
        /// Appends pages in array order, which becomes the order the wizard steps through them. The
        /// array's runtime type must be BaseWizardPage[] or a derived page array that converts to
        /// it by array covariance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddWizardPages(object pages, object items)
        {
            ((WizardPageCollection)pages).AddRange((BaseWizardPage[])items);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetWizardPreviousText(object wizard, object text)
        {
            ((WizardControl)wizard).PreviousText = (string)text;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetWizardSize(object wizard, Size size)
        {
            ((WizardControl)wizard).Size = size;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetWizardStyle(object wizard, WizardStyle style)
        {
            ((WizardControl)wizard).WizardStyle = style;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlSize(object control, Size size)
        {
            ((Control)control).Size = size;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlLocation(object control, Point location)
        {
            ((Control)control).Location = location;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlPadding(object control, Padding padding)
        {
            ((Control)control).Padding = padding;
        }
        /// <summary>
        /// The user-control, scrollable, label and form appearance getters return the control's
        /// AppearanceObject itself, which the SetAppearance helpers then change in place.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetUserControlAppearance(object userControl)
        {
            return ((XtraUserControl)userControl).Appearance;
        }
        /// <summary>
        /// Builds an opaque color with alpha 255, and each component outside 0 to 255 throws
        /// ArgumentException. FromArgb(255, 255, 255) has the same components as the result of
        /// GetWhiteColor but does not compare equal to it, because Color equality also compares the
        /// known-color name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Color CreateColorFromArgb(int red, int green, int blue)
        {
            return Color.FromArgb(red, green, blue);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetAppearanceForeColor(object appearance, Color color)
        {
            ((AppearanceObject)appearance).ForeColor = color;
        }
        /// <summary>
        /// In DevExpress an appearance color applies only while its UseBackColor or UseForeColor
        /// flag is true, and SetUseBackColorOption and SetUseForeColorOption set those flags.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAppearanceOptions(object appearance)
        {
            return ((AppearanceObject)appearance).Options;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlDock(object control, DockStyle dock)
        {
            ((Control)control).Dock = dock;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetRequirementsNeedReboot(object requirementsControl, bool value)
        {
            ((RequirementsControl)requirementsControl).NeedReboot = value;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlTabIndex(object control, int index)
        {
            ((Control)control).TabIndex = index;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetWelcomeIntroductionText(object page, object text)
        {
            ((WelcomeWizardPage)page).IntroductionText = (string)text;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetScrollableAppearance(object scrollableControl)
        {
            return ((XtraScrollableControl)scrollableControl).Appearance;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Color GetWhiteColor()
        {
            return Color.White;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetAppearanceBackColor(object appearance, Color color)
        {
            ((AppearanceObject)appearance).BackColor = color;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetAppearanceBackColor2(object appearance, Color color)
        {
            ((AppearanceObject)appearance).BackColor2 = color;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Color GetTransparentColor()
        {
            return Color.Transparent;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetUseBackColorOption(object options, bool value)
        {
            ((AppearanceOptions)options).UseBackColor = value;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetUseForeColorOption(object options, bool value)
        {
            ((AppearanceOptions)options).UseForeColor = value;
        }
        /// <summary>
        /// Calls ArtNormal on the project resources and returns the result as object;
        /// SetPanelContentImage needs it to be an Image.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetProjectResource()
        {
            return Properties.Resources.ArtNormal();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPanelContentImage(object panel, object image)
        {
            ((PanelControl)panel).ContentImage = (Image)image;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPanelContentImageAlignment(object panel, ContentAlignment alignment)
        {
            ((PanelControl)panel).ContentImageAlignment = alignment;
        }
        /// <summary>
        /// The column-style and row-style helpers append sizing entries, and each Add returns the
        /// zero-based index of the new style.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTableColumnStyles(object table)
        {
            return ((TableLayoutPanel)table).ColumnStyles;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int AddTableColumnStyle(object styles, object style)
        {
            return ((TableLayoutColumnStyleCollection)styles).Add((ColumnStyle)style);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTableControls(object table)
        {
            return ((TableLayoutPanel)table).Controls;
        }
        /// <summary>
        /// Places a control in a given cell of a TableLayoutPanel; passing -1 for the column or row
        /// lets the panel pick the next free cell.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddTableControl(object collection, object control, int column, int row)
        {
            ((TableLayoutControlCollection)collection).Add((Control)control, column, row);
        }
        /// <summary>
        /// RowCount and the RowStyles collection are kept separately, so adding a row style through
        /// AddTableRowStyle does not change the row count set here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTableRowCount(object table, int count)
        {
            ((TableLayoutPanel)table).RowCount = count;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int AddTableRowStyle(object styles, object style)
        {
            return ((TableLayoutRowStyleCollection)styles).Add((RowStyle)style);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTableRowStyles(object table)
        {
            return ((TableLayoutPanel)table).RowStyles;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetLabelAppearance(object label)
        {
            return ((LabelControl)label).Appearance;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLabelAutoSizeMode(object label, LabelAutoSizeMode mode)
        {
            ((LabelControl)label).AutoSizeMode = mode;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetAppearanceFont(object appearance, object font)
        {
            ((AppearanceObject)appearance).Font = (Font)font;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSupportHeaderText(object supportControl, object text)
        {
            ((MainSupportControl)supportControl).HeaderText = (string)text;
        }
        /// <summary>
        /// Returns the control's own LookAndFeel. Calling SetUseDefaultLookAndFeel with false
        /// detaches it from the application default, so Style and SkinName set through the helpers
        /// below apply to this control.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetUserControlLookAndFeel(object userControl)
        {
            return ((XtraUserControl)userControl).LookAndFeel;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetUseDefaultLookAndFeel(object lookAndFeel, bool value)
        {
            ((UserLookAndFeel)lookAndFeel).UseDefaultLookAndFeel = value;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLookAndFeelStyle(object lookAndFeel, LookAndFeelStyle style)
        {
            ((UserLookAndFeel)lookAndFeel).Style = style;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetWizardPageVisible(object page, bool value)
        {
            ((BaseWizardPage)page).Visible = value;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTestHeaderText(object testControl, object text)
        {
            ((TestInstalledSoftwareControl)testControl).HeaderText = (string)text;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLookAndFeelSkinName(object lookAndFeel, object skinName)
        {
            ((UserLookAndFeel)lookAndFeel).SkinName = (string)skinName;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFormAppearance(object form)
        {
            return ((XtraForm)form).Appearance;
        }
        /// <summary>
        /// Decides whether the container rescales its children by DPI, by font or not at all when
        /// the environment differs from the one its sizes were set for.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetAutoScaleMode(object container, AutoScaleMode mode)
        {
            ((ContainerControl)container).AutoScaleMode = mode;
        }
        /// <summary>
        /// ClientSize leaves out the borders and title bar, so the whole form ends up larger than
        /// the size given.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormClientSize(object form, Size size)
        {
            ((Form)form).ClientSize = size;
        }
        /// <summary>
        /// Returns the same Controls collection as GetControlChildren; despite its name, the
        /// argument only has to be a Control.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFormControls(object control)
        {
            return ((Control)control).Controls;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormBorderStyle(object form, FormBorderStyle style)
        {
            ((Form)form).FormBorderStyle = style;
        }
        /// <summary>
        /// Looks a resource up by name and returns null, rather than throwing, when the name is
        /// missing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetResourceByName(object resources, object name)
        {
            return ((ResourceManager)resources).GetObject((string)name);
        }
        /// <summary>
        /// The object must be an Icon; an Image or any other type throws InvalidCastException here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormIcon(object form, object icon)
        {
            ((Form)form).Icon = (Icon)icon;
        }
    }
}
