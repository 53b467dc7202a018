/*
 * Gates page navigation in an installer wizard built on the DevExpress WizardControl, and supplies
 * many one-line static helpers that cast object arguments to concrete types and forward to a
 * single framework or application call. The page-state methods read the requirements, product
 * list, terms and support controls, then set AllowNext or AllowBack on the matching page.
 * ProcessPageSequence is the branch point after the requirements check: it blocks, jumps to the
 * completion page when closeRequested is set, or advances one page in Pages order. Most helpers
 * cast their arguments directly, so a wrong argument type throws InvalidCastException at the call
 * instead of returning a failure value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraWizard;
using Global;
using InstInterface;
using Instructions;
using Microsoft.Win32;
using SupportLib;
using SupportLib.Services;
using UserAreaLocalization = SupportLib.UserAreaFunctions.UserAreaLocalization;

namespace InstHost
{
	public partial class InstallerWizardForm : XtraForm, IProductInstallInstructionProcessor
	{
		/// <summary>
		/// Sends the instruction's product description through GetProductType and tests the result
		/// for the IsNET4Requirement category.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool IsNet4RequirementProduct(IProductInstallInstruction instruction)
		{
			return GetProductType(GetProductDescription(instruction)) == ProductTypeEnum.IsNET4Requirement;
		}

		/// <summary>
		/// Copies the terms control's IsAgree flag onto whichever page is currently selected, not
		/// onto a fixed page. If this fires while another page is showing, that page's Next button
		/// is toggled. The null check skips the update when no page is selected.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnTermsAgreementChanged(object sender, EventArgs e)
		{
			if (GetSelectedPage(wizardControl) != null)
			{
				SetPageAllowNext(GetSelectedPage(wizardControl), termsOfServicesControl.IsAgree);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnFormLoad()
		{
			// Runs the same step as the end of the requirements check.
			ProcessPageSequence();
		}

		/// <summary>
		/// Next on the product list page is enabled only when CountInstructions finds at least one
		/// selected product, so zero selections disable it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ValidateProductSelection()
		{
			SetPageAllowNext(productListPage, CountInstructions(productListControl.ProductsSelected) > 0);
		}

		/// <summary>
		/// Back on the requirements page is always enabled. Next is enabled only when
		/// HasBlockingRequirements finds nothing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ProcessPageSequence()
		{
			SetPageAllowBack(requirementsPage, true);
			SetPageAllowNext(requirementsPage, !HasBlockingRequirements(requirementsControl));
			// When blocked, the user stays on the requirements page and no log entry is written,
			// because the return comes before the logging step.
			if (HasBlockingRequirements(requirementsControl))
			{
				return;
			}
			BaseWizardPage nextPage;
			// A pending close request skips every remaining page and goes straight to the
			// completion page.
			if (ShouldGoToFinishPage())
			{
				nextPage = completionPage;
			}
			else
			{
				nextPage = GetNextPage();
			}
			SetSelectedPage(wizardControl, nextPage);
			// The log entry is resource 19230 plus 19358 when nothing is missing, or 19348
			// otherwise, written as None or Error. It keys on ContainsMissing, not the blocking
			// check above, so a run with missing but non-blocking items moves on and still logs an
			// Error.
			WriteLogMessage(ConcatStrings(StringResources.GetString(19230), !requirementsControl.ContainsMissing ? GetLocalizedString(19358) : GetLocalizedString(19348)), !requirementsControl.ContainsMissing ? Logger.MessageStatus.None : Logger.MessageStatus.Error);
		}

		/// <summary>
		/// Applies the same rule as ValidateProductSelection, recomputed each time the selection
		/// changes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnProductsSelectionChanged()
		{
			SetPageAllowNext(productListPage, CountInstructions(productListControl.ProductsSelected) > 0);
		}

		/// <summary>
		/// Only Pending counts; any other status value gives false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool IsInstructionPending(IProductInstallInstruction instruction)
		{
			return instruction.Status == ProductInstructionStatusEnum.Pending;
		}

		/// <summary>
		/// Back is always enabled here. Next waits until the support control holds a license. The
		/// cast to object makes this a plain reference null check that bypasses any overloaded ==
		/// on the license type.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateLicensePage()
		{
			supportPage.AllowBack = true;
			SetPageAllowNext(supportPage, (object)supportControl.ProductLicense != null);
		}

		/// <summary>
		/// Matches a process when the file name of its main module, for example "x.exe" taken from
		/// "C:\dir\x.exe", equals string resource 19366 by case-sensitive ordinal comparison. The
		/// path is read twice. A process whose module can't be read yields null and is rejected.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool IsTargetProcess(Process process)
		{
			return !IsNullOrEmptyString(GetProcessModulePath(process)) && AreStringsEqual(GetPathFileName(GetProcessModulePath(process)), StringResources.GetString(19366));
		}

		/// <summary>
		/// Returns a fixed true whatever the state, so any gate built on it always passes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool CanProceed()
		{
			return true;
		}

		/// <summary>
		/// Returns a fixed false, so no page is ever skipped through this check.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ShouldSkipPage()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InitializeApplication()
		{
			AppBootstrap.Initialize();
		}

		/// <summary>
		/// The handler must be a WizardPageChangingEventHandler or the cast throws. A null handler
		/// passes the cast, and adding null leaves the event unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddSelectedPageChangingHandler(object wizard, object handler)
		{
			((WizardControl)wizard).SelectedPageChanging += (WizardPageChangingEventHandler)handler;
		}

		/// <summary>
		/// Handler must be a CancelEventHandler; the same applies to the cancel handler below.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddFinishClickHandler(object wizard, object handler)
		{
			((WizardControl)wizard).FinishClick += (CancelEventHandler)handler;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddCancelClickHandler(object wizard, object handler)
		{
			((WizardControl)wizard).CancelClick += (CancelEventHandler)handler;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetPageAllowBack(object page, bool value)
		{
			((BaseWizardPage)page).AllowBack = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetPageAllowNext(object page, bool value)
		{
			((BaseWizardPage)page).AllowNext = value;
		}

		/// <summary>
		/// The test and skip handlers both require a TestInstalledSoftwareControl and a plain
		/// EventHandler.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddTestButtonClickedHandler(object control, object handler)
		{
			((TestInstalledSoftwareControl)control).TestButtonClicked += (EventHandler)handler;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddSkipButtonClickedHandler(object control, object handler)
		{
			((TestInstalledSoftwareControl)control).SkipButtonClicked += (EventHandler)handler;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddIsAgreeChangedHandler(object control, object handler)
		{
			((TermsOfServicesControl)control).IsAgreeChanged += (EventHandler)handler;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetPageAllowCancel(object page, bool value)
		{
			((BaseWizardPage)page).AllowCancel = value;
		}

		/// <summary>
		/// Returns the resource as object, and callers such as ConcatStrings cast it back to
		/// string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLocalizedString(int id)
		{
			return StringResources.GetString(id);
		}

		/// <summary>
		/// Plain log entry. LogError below writes through Logger.WriteE instead.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void LogMessage(object message)
		{
			Logger.Write((string)message);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static InstallerServiceCommand GetServiceCommand(object args)
		{
			return ((ServiceCommandArgs)args).Command;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetWizardPages(object wizard)
		{
			return ((WizardControl)wizard).Pages;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetSelectedPage(object wizard)
		{
			return ((WizardControl)wizard).SelectedPage;
		}

		/// <summary>
		/// IndexOf returns -1 when the page is not in the collection.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetPageIndex(object pages, object page)
		{
			return ((WizardPageCollection)pages).IndexOf((BaseWizardPage)page);
		}

		/// <summary>
		/// Works only for collections derived from CollectionBase; any other type throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetCollectionCount(object collection)
		{
			return ((System.Collections.CollectionBase)collection).Count;
		}

		/// <summary>
		/// Control.Invoke runs the delegate synchronously on the control's UI thread and returns
		/// its result. No arguments are passed, so the delegate must take none.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object InvokeOnControl(object control, object method)
		{
			return ((Control)control).Invoke((Delegate)method);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object FormatString(object format, object arg)
		{
			return string.Format((string)format, arg);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void LogError(object message)
		{
			Logger.WriteE((string)message);
		}

		/// <summary>
		/// Site is null for components not hosted in a designer, and the short-circuit then returns
		/// false without reading DesignMode.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsInDesignMode(object component)
		{
			return ((Component)component).Site != null && ((Component)component).Site.DesignMode;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DialogResult ShowMessage(object text, object caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return XtraMessageBox.Show((string)text, (string)caption, buttons, icon);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void CloseForm(object form)
		{
			((Form)form).Close();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetProductLoaded(object list, object instruction)
		{
			((ProductListControl)list).ProductLoaded = (IProductInstallInstruction)instruction;
		}

		/// <summary>
		/// Reads the Program.ExtInstallInstruction flag.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool HasExternalInstruction()
		{
			return Program.ExtInstallInstruction;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCurrentAppDomain()
		{
			return AppDomain.CurrentDomain;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetBaseDirectory(object domain)
		{
			return ((AppDomain)domain).BaseDirectory;
		}

		/// <summary>
		/// The string overload treats null as empty. ConcatObjects below also calls ToString on
		/// non-strings, so ("v", 3) gives "v3".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ConcatStrings(object first, object second)
		{
			return string.Concat((string)first, (string)second);
		}

		/// <summary>
		/// Returns a string[] as object, holding full paths of the files in path that match the
		/// wildcard pattern.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetDirectoryFiles(object path, object pattern)
		{
			return Directory.GetFiles((string)path, (string)pattern);
		}

		/// <summary>
		/// Assembly.LoadFile needs a fully qualified path; a relative one throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object LoadAssemblyFromFile(object path)
		{
			return Assembly.LoadFile((string)path);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ConcatObjects(object first, object second)
		{
			return string.Concat(first, second);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Type InitLoaderType()
		{
			return Loader.Init();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetAssemblyOfType(Type type)
		{
			return Assembly.GetAssembly(type);
		}

		/// <summary>
		/// GetTypes throws ReflectionTypeLoadException if any type in the assembly fails to load.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetAssemblyTypes(object assembly)
		{
			return ((Assembly)assembly).GetTypes();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ConcatThreeStrings(object first, object second, object third)
		{
			return string.Concat((string)first, (string)second, (string)third);
		}

		/// <summary>
		/// String equality here and in AreStringsEqual is case-sensitive and ordinal, and two nulls
		/// compare equal.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsNotEqualString(object first, object second)
		{
			return (string)first != (string)second;
		}

		/// <summary>
		/// The type needs a public parameterless constructor, otherwise Activator throws
		/// MissingMethodException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CreateInstanceOf(Type type)
		{
			return Activator.CreateInstance(type);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLocalization()
		{
			return UserAreaLocalization.Localization;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsNullOrEmptyString(object value)
		{
			return string.IsNullOrEmpty((string)value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetProductDescription(object instruction)
		{
			return ((IProductInstallInstruction)instruction).ProductDescription;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLocale(object description)
		{
			return ((ProductDescription)description).Locale;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetInstructionProcessor(object instruction, object processor)
		{
			((IProductInstallInstruction)instruction).InstructionProcessor = (IProductInstallInstructionProcessor)processor;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetProductName(object description)
		{
			return ((ProductDescription)description).Name;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetProductVersion(object description)
		{
			return ((ProductDescription)description).Version;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DateTime GetBuildDate(object description)
		{
			return ((ProductDescription)description).BuildDate;
		}

		/// <summary>
		/// Fills the placeholders {0} to {2} of format from the three arguments, so "{0} {1} ({2})"
		/// with "App", "1.0", "x64" gives "App 1.0 (x64)".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object FormatStringWithArgs(object format, object arg0, object arg1, object arg2)
		{
			return string.Format((string)format, arg0, arg1, arg2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetManufacturer(object description)
		{
			return ((ProductDescription)description).Manufacturer;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsUninstall(object settings)
		{
			return ((AppSettings)settings).Uninstall;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetInstructionStatus(object instruction, ProductInstructionStatusEnum status)
		{
			((IProductInstallInstruction)instruction).Status = status;
		}

		/// <summary>
		/// Ordering comes from VersionStringCompare, not from ordinal or culture string comparison.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int CompareStrings(object first, object second)
		{
			return VersionStringCompare((string)first, (string)second);
		}

		/// <summary>
		/// DateTime equality compares ticks only and ignores Kind.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool AreDatesEqual(DateTime first, DateTime second)
		{
			return first == second;
		}

		/// <summary>
		/// The separators argument must be a string[]; a char[] fails the cast.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object SplitString(object value, object separators, StringSplitOptions options)
		{
			return ((string)value).Split((string[])separators, options);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetChosenPath(object processor, object path)
		{
			((IProductInstallInstructionProcessor)processor).ChosenPath = (string)path;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool AreStringsEqual(object first, object second)
		{
			return (string)first == (string)second;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool StringContains(object value, object part)
		{
			return ((string)value).Contains((string)part);
		}

		/// <summary>
		/// IndexOf(string) is culture-sensitive and returns -1 when the part is absent, or 0 when
		/// the part is empty.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetStringIndex(object value, object part)
		{
			return ((string)value).IndexOf((string)part);
		}

		/// <summary>
		/// Throws ArgumentOutOfRangeException when startIndex plus length runs past the end of the
		/// string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetSubstring(object value, int startIndex, int length)
		{
			return ((string)value).Substring(startIndex, length);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetStringLength(object value)
		{
			return ((string)value).Length;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool AreVersionsEqual(object first, object second)
		{
			return ((Version)first).Equals((Version)second);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int CompareVersions(object first, object second)
		{
			return ((Version)first).CompareTo((Version)second);
		}

		/// <summary>
		/// string.CompareTo uses culture-sensitive ordering, unlike the ordinal equality helpers.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int CompareStringOrder(object first, object second)
		{
			return ((string)first).CompareTo((string)second);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetAppSettings()
		{
			return AppSettings.Instance;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetControlText(object control, object text)
		{
			((Control)control).Text = (string)text;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetSelectedPage(object wizard, object page)
		{
			((WizardControl)wizard).SelectedPage = (BaseWizardPage)page;
		}

		/// <summary>
		/// Together with SetChangingPage, this lets a SelectedPageChanging handler read or replace
		/// the page being navigated to. GetPreviousPage and GetPageDirection read the separate
		/// WizardPageChangedEventArgs type instead.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetChangingPage(object args)
		{
			return ((WizardPageChangingEventArgs)args).Page;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RefreshFinalReport(object report)
		{
			((FinalReportControl)report).RefreshResult();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RefreshProductList(object list)
		{
			((ProductListControl)list).RefreshList();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsOnlyOldInstallerStyleUpdate(object list)
		{
			return ((ProductListControl)list).OnlyOldInstallerStyleUpdate;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ShouldImportOldSettings(object instruction)
		{
			return ((IProductInstallInstruction)instruction).ImportOldSettings;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetOldInstallerStyleUpdateVersion(object list)
		{
			return ((ProductListControl)list).OldInstallerStyleUpdateVersion;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DialogResult ShowMessageWithDefault(object text, object caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
		{
			return XtraMessageBox.Show((string)text, (string)caption, buttons, icon, defaultButton);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetOldInstallerProduct(object list)
		{
			return ((ProductListControl)list).OldInstallerProduct;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetPreviousPage(object args)
		{
			return ((WizardPageChangedEventArgs)args).PrevPage;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetChangingPage(object args, object page)
		{
			((WizardPageChangingEventArgs)args).Page = (BaseWizardPage)page;
		}

		/// <summary>
		/// The argument must be exactly a List&lt;IProductInstallInstruction&gt;.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ClearInstructions(object instructions)
		{
			((List<IProductInstallInstruction>)instructions).Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DefineRequirements(object control)
		{
			((RequirementsControl)control).Define();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Direction GetPageDirection(object args)
		{
			return ((WizardPageChangedEventArgs)args).Direction;
		}

		/// <summary>
		/// Throws IndexOutOfRangeException when the index is outside the string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static char GetCharAt(object value, int index)
		{
			return ((string)value)[index];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsRegexMatch(object regex, object input)
		{
			return ((Regex)regex).IsMatch((string)input);
		}

		/// <summary>
		/// Returns false rather than throwing for a null or invalid path.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool DirectoryExists(object path)
		{
			return Directory.Exists((string)path);
		}

		/// <summary>
		/// Returns the DirectoryInfo and does nothing if the directory already exists.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CreateDirectoryAt(object path)
		{
			return Directory.CreateDirectory((string)path);
		}

		/// <summary>
		/// maxValue is exclusive, so (1, 10) yields 1 to 9. A minValue greater than maxValue
		/// throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetRandomNumber(object random, int minValue, int maxValue)
		{
			return ((Random)random).Next(minValue, maxValue);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ConcatThreeObjects(object first, object second, object third)
		{
			return string.Concat(first, second, third);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void WriteToTextWriter(object writer, object text)
		{
			((TextWriter)writer).Write((string)text);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DisposeObject(object disposable)
		{
			((IDisposable)disposable).Dispose();
		}

		/// <summary>
		/// Blocks the calling thread, so calling it on the UI thread freezes the form for that
		/// time.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SleepThread(int milliseconds)
		{
			Thread.Sleep(milliseconds);
		}

		/// <summary>
		/// A missing file is not an error for File.Delete, but a missing directory in the path is.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DeleteFile(object path)
		{
			File.Delete((string)path);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetExceptionMessage(object exception)
		{
			return ((Exception)exception).Message;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetUserSelectedPath(object control)
		{
			return ((ChoosePathControl)control).UserSelectedInstallPath;
		}

		/// <summary>
		/// A requirement blocks only when it is both BreakProccess and unavailable. An unavailable
		/// requirement without BreakProccess does not block, and an empty list gives false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool HasBlockingRequirements(object control)
		{
			return ((RequirementsControl)control).Requirements.Exists(requirement => requirement.BreakProccess && !requirement.IsAvailable);
		}

		/// <summary>
		/// Reads the form's closeRequested field.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ShouldGoToFinishPage()
		{
			return closeRequested;
		}

		/// <summary>
		/// Takes the page after the selected one. The selected page must not be the last, because
		/// index + 1 would then equal the page count. If the selected page is not in Pages, IndexOf
		/// gives -1 and page 0 is returned.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private BaseWizardPage GetNextPage()
		{
			return wizardControl.Pages[GetPageIndex(wizardControl.Pages, wizardControl.SelectedPage) + 1];
		}

		/// <summary>
		/// MainModule throws for processes the caller can't inspect or that have exited. Any
		/// exception here becomes null, which callers treat as no path.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetProcessModulePath(object process)
		{
			try
			{
				return ((Process)process).MainModule.FileName;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Returns the text after the last directory separator, empty when the path ends in a
		/// separator, and null for null input.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetPathFileName(object path)
		{
			return Path.GetFileName((string)path);
		}
	}
}
