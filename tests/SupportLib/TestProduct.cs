/*
 * A minimal product that is also its own install processor. The constructor fills a
 * ProductDescription with the given manufacturer, name and version, locale RU and a TypeID that is
 * the same for every instance, then points InstructionProcessor at itself. All requirement, action
 * and shortcut lists are empty, and GetRunAfterProcess returns null. As processor it ignores
 * progress and completion and keeps the last error text in Error.
 */
using System.Collections.Generic;
using InstInterface;
using InstInterface.InstallerActions;
using InstInterface.Requirements;

namespace Tests.SupportLib
{
    /// <summary>
    /// A product recipe with its own name, so the registry keys the tests touch are theirs alone.
    /// </summary>
    internal class TestProduct : ProductInstallInstructionBase, IProductInstallInstructionProcessor
    {
        private readonly ProductDescription _description;

        public TestProduct(string manufacturer, string name, string version, string installPath)
        {
            _description = new ProductDescription
            {
                Manufacturer = manufacturer,
                Name = name,
                Locale = "RU",
                Version = version,
                TypeID = "b25f21f0-5270-414c-aa1a-2d768ad7d572"
            };
            // InstallPath is also returned as ProductAppDataPath.
            InstallPath = installPath;
            InstructionProcessor = this;
        }

        public override ProductDescription ProductDescription { get { return _description; } }
        public override string ProductAppDataPath { get { return InstallPath; } }
        public override List<ProductRequirement> GetRequirements() { return new List<ProductRequirement>(); }
        protected override List<InstallerAction> InstallActions() { return new List<InstallerAction>(); }
        protected override List<InstallerAction> UninstallActions() { return new List<InstallerAction>(); }
        protected override List<InstallerAction> UpdateActions() { return new List<InstallerAction>(); }
        protected override List<ProductShortcut> GetShortcuts() { return new List<ProductShortcut>(); }
        public override RunAfterProcessDesc GetRunAfterProcess() { return null; }

        public string InstallPath { get; set; }
        public string ChosenPath { get; set; }
        public bool IsAbortedByUser { get { return false; } }
        public string Error { get; private set; }
        public void ReportProgress(string message, int percent, bool writeToLog) { }
        /// <summary>
        /// Register in ProductRegistrationTests shows this text as the assertion message when
        /// registration fails.
        /// </summary>
        public void InstallProcessError(string message) { Error = message; }
        public void InstallProcessDone(bool success) { }
    }
}
