/*
 * Builds a sale and its hardware list from command-line values, lets SaleHardwareAccessibility
 * plan the steps for this computer's id, and prints the plan. IsAvailable, Cost and ErrorCode are
 * read only after DefineOperations has run.
 */
using System;
using System.Globalization;
using SupportLib;

namespace Examples
{
    /// <summary>
    /// The sale planner: which account steps (remove, add, deactivate, activate hardware) let one sale
    /// license this computer, and what they cost.
    /// </summary>
    internal static class SupportLibExample
    {
        public static int SalePlanner(string[] args)
        {
            if (args.Length < 4)
            {
                Console.WriteLine("usage: saleplanner <hardwareLimit> <activatedLimit> <removalsLeft> <thisPcId> [id:hoursAgo:activated ...]");
                return 1;
            }

            var sale = new SaleDescription
            {
                Id = "sale",
                HardwareLimit = int.Parse(args[0]),
                ActivatedLimit = int.Parse(args[1]),
                CountOfAvailableRemovals = int.Parse(args[2])
            };
            // Each extra argument is "id:hoursAgo:activated". For example, "pc2:48:true" gives id
            // pc2, last used 48 hours ago, activated. An argument with fewer than three parts
            // throws.
            for (int i = 4; i < args.Length; i++)
            {
                string[] parts = args[i].Split(':');
                sale.HardwareList.Add(new HardwareDescription
                {
                    Id = parts[0],
                    Name = parts[0],
                    UsageDate = DateTime.Now.AddHours(-double.Parse(parts[1], CultureInfo.InvariantCulture)),
                    IsActivated = bool.Parse(parts[2])
                });
            }

            var plan = new SaleHardwareAccessibility { Sale = sale, Hardware = new HardwareDescription { Id = args[3] }, User = new User() };
            plan.DefineOperations();
            Console.WriteLine("available: {0}", plan.IsAvailable);
            Console.WriteLine("cost: {0}", plan.Cost);
            Console.WriteLine("error: {0}", plan.ErrorCode);
            // The list is printed after DefineOperations, so any reordering it made shows here.
            Console.WriteLine("hardware by age: {0}", string.Join(", ", sale.HardwareList.ConvertAll(h => h.Id).ToArray()));
            return 0;
        }
    }
}
