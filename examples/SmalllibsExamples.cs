/*
 * Small command-line demos, one for each helper library: thesaurus lookup, MSBuild message
 * logging, stack trace dumps, domain matching, per-assembly config resolution and group forwarding
 * chains. Each method checks its argument count, prints usage and returns 1 when too few are
 * given, and otherwise prints what the library returns and returns 0.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using CyneRex.AnalysisWords;
using CyneRex.Configurator;
using CyneRex.EventArguments.TrafficMonitor;
using CyneRex.LogLibrary;
using DiagnosticTools;
using Microsoft.Build.BuildEngine;
using Structs;

namespace Examples
{
    internal static class SmalllibsExamples
    {
        public static int Thesaurus(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: thesaurus <textfile> <word|phrase>");
                return 1;
            }
            var analyzer = new AnalyzerWords();
            analyzer.AddToThesaurus(File.ReadAllText(args[0]));
            // Every argument after the text file is joined with single spaces, so "thesaurus f.txt
            // big red dog" analyses "big red dog".
            string input = string.Join(" ", args, 1, args.Length - 1);
            Console.WriteLine("{0} words in the thesaurus", analyzer.Thesaurus.Count);
            Console.WriteLine("{0} -> {1}", input, analyzer.Analysis(input, true, " ", 0));
            return 0;
        }

        public static int BuildLog(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: buildlog <msbuild project file> [target]");
                return 1;
            }
            var messages = new List<BuildMessage>();
            var engine = new Engine();
            engine.RegisterLogger(new MSBuildLogger(messages));
            // A target is named only when a second argument is given; otherwise the project's
            // default targets are built.
            bool built = args.Length > 1 ? engine.BuildProjectFile(Path.GetFullPath(args[0]), args[1]) : engine.BuildProjectFile(Path.GetFullPath(args[0]));
            // The list handed to MSBuildLogger is read only after the build has returned and the
            // loggers are removed.
            engine.UnregisterAllLoggers();
            // A failed build is reported in the text, but the method still returns 0.
            Console.WriteLine("build {0}: {1} message(s)", built ? "succeeded" : "failed", messages.Count);
            foreach (var message in messages)
            {
                Console.WriteLine("{0} {1}: {2}", message.Type, message.File, message.CreateFullMessage());
            }
            return 0;
        }

        public static int StackTrace(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: stacktrace <pid> <output file>");
                return 1;
            }
            // Only the last three lines of this log are printed. Math.Max keeps the start at 0 for
            // shorter logs, so a two-line log prints from index 0.
            string log = string.Format("{0}\\Diagnostic\\diagLog.txt", Application.StartupPath);
            StackTracer.SaveStackTrace(int.Parse(args[0]), args[1]);
            // The value -1 stands for an output file that was not created.
            Console.WriteLine("{0}: {1} bytes", args[1], File.Exists(args[1]) ? new FileInfo(args[1]).Length : -1);
            if (File.Exists(log))
            {
                string[] lines = File.ReadAllLines(log);
                Console.WriteLine("{0}:", log);
                for (int i = Math.Max(0, lines.Length - 3); i < lines.Length; i++)
                    Console.WriteLine(lines[i]);
            }
            return 0;
        }

        public static int DomainMatch(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: domainmatch <domain|pattern> <url> [regex]");
                return 1;
            }
            // Regex mode is chosen only when the third argument is exactly "regex"; any other
            // third word leaves plain domain matching.
            var settings = new DomainSettings { Domain = args[0], IsRegex = args.Length > 2 && args[2] == "regex" };
            Console.WriteLine("{0} matches {1}: {2}", args[1], args[0], settings.IsMatch(args[1]));
            return 0;
        }

        public static int Config(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: config <assembly file> [default config file]");
                return 1;
            }
            var assembly = Assembly.LoadFrom(args[0]);
            // The text of the optional default config file is passed, not its path, and null is
            // passed when it is absent.
            var config = ConfigResolver.Instance.Resolve(assembly, args.Length > 1 ? File.ReadAllText(args[1]) : null);
            Console.WriteLine("config file: {0}", config.FilePath);
            foreach (string key in config.AppSettings.Settings.AllKeys)
                Console.WriteLine("{0} = {1}", key, config.AppSettings.Settings[key].Value);
            return 0;
        }

        public static int GroupChain(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: groupchain <group> [forward group ...]");
                return 1;
            }
            // Forward groups are added in argument order, and each one is then printed with the
            // count GetCount gives for it.
            var chain = new GroupChain(args[0]);
            for (int i = 1; i < args.Length; i++)
                chain.AddForwardGroup(args[i]);
            foreach (var pair in chain.ForwardGroups)
                Console.WriteLine("{0} -> {1}: {2}", chain.Name, pair.Key, chain.GetCount(pair.Key));
            return 0;
        }
    }
}
