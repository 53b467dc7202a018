/*
 * Works out and runs the sale operations that make one hardware description usable under a sale,
 * then fetches its license. DefineOperations checks Sale and Hardware and builds an ordered list
 * that may remove the oldest hardware, add the new hardware, deactivate the oldest activated
 * hardware and activate the target. Cost totals that plan. ExecuteOperations runs it with the
 * current User and Sale. GetLicensesForThisAccessibility downloads a license for the hardware
 * value that the plan kept, so DefineOperations must run first.
 */
using System;
using System.Collections.Generic;
using DotNet4Replacement;
using InstInterface;
using SupportLib.SaleOperations;

namespace SupportLib
{
    public class SaleHardwareAccessibility
    {
        /// <summary>
        /// Ordered plan built by DefineOperations; later steps can depend on what earlier ones
        /// store in shared ResultValue objects.
        /// </summary>
        private readonly List<ISaleOperation> _operations = new List<ISaleOperation>();
        /// <summary>
        /// Target hardware for the license download; when the plan adds hardware, this is the add
        /// step's AddedHardware object, so its Value is whatever that step stores there.
        /// </summary>
        private ResultValue<HardwareDescription> _hardwareValue;

        public SaleDescription Sale { get; set; }
        public HardwareDescription Hardware { get; set; }
        public User User { get; set; }
        public bool IsAvailable { get; set; }
        public string ProductVersion { get; set; }

        public int Cost
        {
            get
            {
                // Returns int.MaxValue when no plan is ready, so an unavailable option never costs
                // less than a summed plan.
                return IsAvailable ? DotNet4Replacement.Linq.Sum(_operations, b => b.Cost) : int.MaxValue;
            }
        }

        public ErrCode ErrorCode { get; set; }

        public void DefineOperations()
        {
            if (Sale == null)
                throw new ArgumentNullException("Sale");

            if (Hardware == null)
                throw new ArgumentNullException("Hardware");

            // Resetting first keeps repeated calls from stacking operations from an earlier plan.
            IsAvailable = false;
            _operations.Clear();

            ResultValue<HardwareDescription> hardwareValue = null;
            HardwareDescription removedHardware = null;

            if (!Sale.HardwareList.Contains(Hardware))
            {
                // Example: with HardwareLimit 3 and three entries, the new hardware needs a free
                // slot; if CountOfAvailableRemovals is 0, planning stops with an error.
                if (Sale.HardwareLimit == Sale.HardwareList.Count)
                {
                    if (Sale.CountOfAvailableRemovals == 0)
                    {
                        ErrorCode = ErrCode.CanNotDeleteHardware;
                        IsAvailable = false;
                        return;
                    }

                    if (Sale.HardwareList.Count > 1)
                    {
                        // Sorts Sale.HardwareList in place by usage date, so index 0 is the
                        // hardware used longest ago.
                        Sale.HardwareList.Sort(
                            (b, e) => b.UsageDate.CompareTo(e.UsageDate));
                    }

                    // Kept so the deactivation step below is skipped when the oldest activated
                    // hardware is already being removed.
                    removedHardware = Sale.HardwareList[0];

                    _operations.Add(new RemoveHardwareSaleOperation
                        {
                            HardwareValue = new ResultValue<HardwareDescription>(removedHardware)
                        });
                }

                var addHardwareSaleOperation = new AddHardwareSaleOperation();
                addHardwareSaleOperation.Base64HardwareFile =
                    Hardware.Base64FileContent;
                addHardwareSaleOperation.ComputerName = Environment.MachineName;
                _operations.Add(addHardwareSaleOperation);
                hardwareValue = addHardwareSaleOperation.AddedHardware;
            }

            // Still null only when the hardware is already in the list; the matching entry is
            // found by Id, and if it is activated the plan stays empty, so Cost is 0.
            if (hardwareValue == null)
            {
                hardwareValue = new ResultValue<HardwareDescription>();
                hardwareValue.Value =
                    Sale.HardwareList.Find(b => b.Id == Hardware.Id);

                if (hardwareValue.Value.IsActivated)
                {
                    IsAvailable = true;
                    _hardwareValue = hardwareValue;
                    return;
                }
            }

            var activatedHardwareList = Sale.HardwareList.FindAll(
                b => b.IsActivated);
            // Counts the activated entries as they are now, before any planned step runs. Example:
            // with ActivatedLimit 2 and two activated, one must be deactivated first.
            if (activatedHardwareList.Count == Sale.ActivatedLimit)
            {
                // Oldest first: the sort compares by usage date, so index 0 is the device used
                // longest ago.
                if (activatedHardwareList.Count > 1)
                {
                    activatedHardwareList.Sort(
                        (b, e) => b.UsageDate.CompareTo(e.UsageDate));
                }

                var hardwareToDeactivate = activatedHardwareList[0];
                if (hardwareToDeactivate != removedHardware)
                {
                    _operations.Add(new DeactivateHardwareSaleOperation
                    {
                       HardwareValue = new ResultValue<HardwareDescription>(hardwareToDeactivate) 
                    });
                }
            }

            // Always the last step, so it runs after any removal, addition or deactivation.
            _operations.Add(new ActivateHardwareSaleOperation
                {
                    HardwareValue = hardwareValue
                });
            IsAvailable = true;
            _hardwareValue = hardwareValue;
        }

        /// <summary>
        /// Runs steps in order and stops at the first failure, which sets ErrorCode. Earlier steps
        /// are not undone. An empty plan returns true.
        /// </summary>
        public bool ExecuteOperations()
        {
            var result = true;

            ErrorCode = ErrCode.None;

            foreach (var operation in _operations)
            {
                var bResult = false;

                operation.User = User;
                operation.Sale = Sale;
                Logger.Write(operation.ToString());
                bResult = operation.Do();
                if (!bResult)
                {
                    result = false;
                    ErrorCode = operation.ErrorCode;
                    break;
                }
            }

            return result;
        }

        public License GetLicensesForThisAccessibility()
        {
            if (!IsAvailable)
            {
                throw new ArgumentException("Accessibility not found");
            }

            // When the plan added hardware, Value comes from the add step, so call this after
            // ExecuteOperations.
            if (_hardwareValue.Value == null)
            {
                throw new ArgumentException(
                    "Sale or hardware has not been set");
            }

            ErrCode error;
            var license = UserAreaFunctions.Instance.DownloadLiscenseFiles(
                User.Login, User.PasswordHash, ProductVersion, Sale, _hardwareValue.Value, out error);
            ErrorCode = error;
            return license;
        }

        public override string ToString()
        {
            // Reads Sale directly, so Sale must be set.
            return String.Format(
                "Sale [{0} SaleDate:{1} hardware count: {2} hardware limit: {3}]", 
                    Sale.ProductPackName, Sale.SaleDate, 
                    Sale.HardwareList.Count, Sale.HardwareLimit);
        }
    }
}
