/*
 * Two command-line demos of the Global library: writing one setting to a settings file and reading
 * it back, and expanding an index expression against an element count. Run picks the demo by
 * argument count and first word. Any other input prints usage and returns 1.
 */
using System;
using System.Data;
using System.IO;
using Global;
using Global.SettingsManager;

namespace Examples
{
    internal static class GlobalExample
    {
        public static int Run(string[] args)
        {
            if (args.Length == 4 && args[0] == "settings")
                return Settings(args[1], args[2], args[3]);
            if (args.Length == 3 && args[0] == "index")
                return Index(int.Parse(args[1]), args[2]);

            Console.WriteLine("usage: Examples.exe global settings <settings file> <group/subgroup/name> <value>");
            Console.WriteLine("       Examples.exe global index <element count> <index expression>");
            return 1;
        }

        private static int Settings(string file, string key, string text)
        {
            // The key must split into exactly three parts. For example, "ui/grid/rows" gives group
            // "ui", subgroup "grid" and name "rows", while "ui/rows" gives two parts and ends with
            // 1.
            var parts = key.Split('/');
            if (parts.Length != 3)
            {
                Console.WriteLine("the key must be group/subgroup/name");
                return 1;
            }

            var settings = new SettingsDataStructure();
            // An existing file is loaded, and a missing one is created by saving the empty
            // structure first; if either step fails the demo ends with 1.
            if (File.Exists(file) ? !settings.LoadFromFile(file) : !settings.SaveToFile(file))
            {
                Console.WriteLine("cannot use settings file " + file);
                return 1;
            }

            int number;
            bool flag;
            // The int parse is tried first, then bool, so "1" becomes int 1, "true" becomes bool
            // true and anything else stays a string.
            object value = int.TryParse(text, out number) ? number : bool.TryParse(text, out flag) ? (object)flag : text;
            settings.WriteSetting(parts[0], parts[1], parts[2], value);
            settings.SaveToFile(file);

            // A fresh instance reads the file, so the printed value and type come from disk rather
            // than from the instance that wrote them.
            var loaded = new SettingsDataStructure();
            loaded.LoadFromFile(file);
            var back = loaded.ReadSetting(parts[0], parts[1], parts[2]);
            Console.WriteLine("{0} = {1} ({2}), read back from {3}", key, back, back.GetType(), file);
            foreach (DataRow row in loaded.DataSource.Rows)
                Console.WriteLine("  {0}/{1}/{2} {3} {4}", row[0], row[1], row[2], row[3], row[4]);
            return 0;
        }

        private static int Index(int count, string expression)
        {
            var numbers = ElementsFromCollection.NumbersOfElementCollection(count, expression);
            Console.WriteLine("{0} of {1} elements: {2}", expression, count, string.Join(",", numbers));
            return 0;
        }
    }
}
