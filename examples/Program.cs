using System;
using System.Linq;

namespace Examples
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("usage: Examples.exe <example> [arguments]");
                return 1;
            }

            string[] rest = args.Skip(1).ToArray();
            switch (args[0])
            {
                default:
                    Console.WriteLine("unknown example: " + args[0]);
                    return 1;
            }
        }
    }
}
