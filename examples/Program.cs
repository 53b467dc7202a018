/*
 * Picks one example by its first argument, hands it the remaining arguments and returns that
 * example's exit code as the process's own.
 */
using System;
using System.Linq;

namespace Examples
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // With no example name, this prints usage and exits with 1, the same code an unknown
            // name gets below.
            if (args.Length == 0)
            {
                Console.WriteLine("usage: Examples.exe <example> [arguments]");
                return 1;
            }

            // Drops the example name so each example sees only its own arguments: "rsaunipacker
            // hi" gives {"hi"}, and a name on its own gives an empty array.
            string[] rest = args.Skip(1).ToArray();
            // Names are compared exactly, so case matters, and each case returns the example's
            // exit code unchanged.
            switch (args[0])
            {
                case "thesaurus":
                    return SmalllibsExamples.Thesaurus(rest);
                case "buildlog":
                    return SmalllibsExamples.BuildLog(rest);
                case "stacktrace":
                    return SmalllibsExamples.StackTrace(rest);
                case "domainmatch":
                    return SmalllibsExamples.DomainMatch(rest);
                case "config":
                    return SmalllibsExamples.Config(rest);
                case "groupchain":
                    return SmalllibsExamples.GroupChain(rest);
                case "perfomancetest":
                    return WmiExample.PerfomanceTest(rest);
                case "hardware":
                    return WmiExample.Hardware(rest);
                case "updater":
                    return UpdaterExample.Update(rest);
                case "rsaunipacker":
                    return UniPackerExample.RoundTrip(rest);
                case "global":
                    return GlobalExample.Run(rest);
                case "saleplanner":
                    return SupportLibExample.SalePlanner(rest);
                case "installer":
                    return InstallerExample.Install(rest);
                default:
                    Console.WriteLine("unknown example: " + args[0]);
                    return 1;
            }
        }
    }
}
