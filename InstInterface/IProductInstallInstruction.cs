/*
 * Defines what the host can ask of one product's install instruction: the product description,
 * status and options, shortcuts, licences and requirements, custom name/value parameters, and the
 * DoActions and RollbackActions steps. InstructionProcessor links the instruction to the host that
 * receives its progress and errors, and IComparable lets instructions be sorted.
 */
using System;
using System.Collections.Generic;
using InstInterface.Requirements;

namespace InstInterface
{
    /// <summary>
    /// The install recipe of one product, as the host sees it.
    /// </summary>
    public interface IProductInstallInstruction : IComparable
    {
        ProductDescription ProductDescription { get; }
        IProductInstallInstructionProcessor InstructionProcessor { get; set; }
        ProductInstructionStatusEnum Status { get; set; }
        ProductDescription UpdatedProduct { get; set; }
        bool OnlyUpdateOldVersion { get; set; }
        bool ImportOldSettings { get; set; }
        bool NeedLicense { get; }
        string InstallProductPath { get; }
        List<ProductShortcut> ProductShortcuts { get; }
        List<ILicense> Licenses { get; }
        bool UninstallIsDeleteFromProgramFiles { get; set; }
        bool UninstallIsDeleteFromAppData { get; set; }

        void AddCustomParam(string name, string value);
        string GetCustomParam(string name);
        List<ProductRequirement> GetRequirements();
        RunAfterProcessDesc GetRunAfterProcess();
        void DoActions();
        void RollbackActions();
    }
}
