/*
 * Checks the plan SaleHardwareAccessibility.DefineOperations makes for putting this PC onto a
 * sale: whether it is possible and what its steps cost. The expected sums show the weights:
 * removing hardware 100, adding it 50, activating or deactivating 10, and an impossible plan
 * int.MaxValue.
 */
using System;
using System.Collections.Generic;
using SupportLib;
using Xunit;

namespace Tests.SupportLib
{
    public class SalePlannerTests
    {
        /// <summary>
        /// A fixed reference time, so every UsageDate, and with it which hardware is oldest, is the
        /// same on each run.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2024, 3, 1, 12, 0, 0);

        private static HardwareDescription Hardware(string id, int hoursAgo, bool activated)
        {
            return new HardwareDescription { Id = id, Name = id, UsageDate = Day.AddHours(-hoursAgo), IsActivated = activated };
        }

        private static SaleDescription Sale(int hardwareLimit, int activatedLimit, int removals, params HardwareDescription[] hardware)
        {
            var sale = new SaleDescription
            {
                Id = "sale-1",
                HardwareLimit = hardwareLimit,
                ActivatedLimit = activatedLimit,
                CountOfAvailableRemovals = removals
            };
            sale.HardwareList.AddRange(hardware);
            return sale;
        }

        private static SaleHardwareAccessibility Plan(SaleDescription sale, HardwareDescription thisPc)
        {
            var accessibility = new SaleHardwareAccessibility { Sale = sale, Hardware = thisPc, User = new User { Login = "user" } };
            accessibility.DefineOperations();
            return accessibility;
        }

        [Fact]
        public void ActivatedHardwareNeedsNoSteps()
        {
            var plan = Plan(Sale(2, 1, 0, Hardware("pc", 1, true)), new HardwareDescription { Id = "pc" });

            Assert.True(plan.IsAvailable);
            Assert.Equal(0, plan.Cost);
            // Hardware equality goes by Id: a description holding only Id "pc" is found in a set
            // whose entry also has a name, date and activation.
            Assert.True(new HashSet<HardwareDescription> { Hardware("pc", 1, true) }.Contains(new HardwareDescription { Id = "pc" }));
        }

        [Fact]
        public void NewHardwareIsAddedAndActivated()
        {
            var plan = Plan(Sale(2, 2, 0, Hardware("old", 5, true)), new HardwareDescription { Id = "pc" });

            Assert.True(plan.IsAvailable);
            // One free slot and one free activation: adding costs 50, plus 10 for activating.
            Assert.Equal(50 + 10, plan.Cost);
        }

        [Fact]
        public void FullListWithoutRemovalsCannotTakeThisHardware()
        {
            // The only slot is taken and no removals are left, so the plan fails.
            var plan = Plan(Sale(1, 1, 0, Hardware("old", 5, true)), new HardwareDescription { Id = "pc" });

            Assert.False(plan.IsAvailable);
            Assert.Equal(ErrCode.CanNotDeleteHardware, plan.ErrorCode);
            Assert.Equal(int.MaxValue, plan.Cost);
        }

        [Fact]
        public void FullListRemovesTheOldestHardware()
        {
            // Both slots are full and one removal is left. Removing the oldest (9 hours) costs
            // 100, adding 50 and activating 10. Planning also reorders the list oldest first.
            var sale = Sale(2, 2, 1, Hardware("newer", 1, true), Hardware("oldest", 9, false));
            var plan = Plan(sale, new HardwareDescription { Id = "pc" });

            Assert.True(plan.IsAvailable);
            Assert.Equal("oldest", sale.HardwareList[0].Id);
            Assert.Equal(100 + 50 + 10, plan.Cost);
        }

        [Fact]
        public void RemovingTheOldestActivatedHardwareAlsoFreesItsActivation()
        {
            // The removed hardware held the one activation allowed, so removing it frees that
            // activation and no separate deactivation is charged.
            var plan = Plan(Sale(2, 1, 1, Hardware("newer", 1, false), Hardware("oldest", 9, true)), new HardwareDescription { Id = "pc" });

            Assert.Equal(100 + 50 + 10, plan.Cost);

            // Moving the oldest hardware 1000 hours back does not change the plan.
            var monthsApart = Sale(2, 1, 1, Hardware("newer", 1, false), Hardware("oldest", 1000, true));
            plan = Plan(monthsApart, new HardwareDescription { Id = "pc" });

            Assert.Equal(100 + 50 + 10, plan.Cost);
            Assert.Equal("oldest", monthsApart.HardwareList[0].Id);
        }

        [Fact]
        public void ActivationLimitDeactivatesTheOldestActivatedHardware()
        {
            // This PC is listed but inactive while both activations are in use. The cost is one
            // deactivation (10) plus activating it (10), with no add or remove.
            var sale = Sale(3, 2, 0, Hardware("pc", 1, false), Hardware("a", 3, true), Hardware("b", 7, true));
            var plan = Plan(sale, new HardwareDescription { Id = "pc" });

            Assert.True(plan.IsAvailable);
            Assert.Equal(10 + 10, plan.Cost);
        }
    }
}
