/*
 * Snapshots a registry key into an in-memory tree and can write such a tree back. DumpKey walks a
 * key depth first. It records every value with its kind and raw, unexpanded data, and stores the
 * key's full path, hive name included, as the node name. RestoreKey reads that stored path to pick
 * the hive, recreates the key, writes its values and then recurses into the children. Each child
 * carries its own full path, so a dump can be restored without the key it came from.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace InstInterface
{
    public class RegistryUtilities
    {
        /// <summary>
        /// One registry value: its name, its stored kind and its data as read, which RestoreKey
        /// passes back to SetValue with the same kind.
        /// </summary>
        public class RegValueDump
        {
            public RegistryValueKind Kind { get; set; }
            public string Name { get; set; }
            public object Value { get; set; }

            public override string ToString()
            {
                return this.Name + @": " + this.Value;
            }
        }

        /// <summary>
        /// Node of the dumped tree, whose Name holds the full path, such as
        /// HKEY_CURRENT_USER\Software\App, which RestoreKey parses.
        /// </summary>
        public class RegKeyDump
        {
            private readonly List<RegKeyDump> subKeys = new List<RegKeyDump>();
            private readonly List<RegValueDump> values = new List<RegValueDump>();

            public string Name { get; set; }

            public List<RegKeyDump> SubKeys
            {
                get { return this.subKeys; }
            }

            public List<RegValueDump> Values
            {
                get { return this.values; }
            }

            public override string ToString()
            {
                return this.Name;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public RegKeyDump DumpKey(RegistryKey sourceKey)
        {
            RegKeyDump keyDump = new RegKeyDump();
            foreach (var valueName in sourceKey.GetValueNames())
            {
                // DoNotExpandEnvironmentNames keeps ExpandString data such as %PATH% literal, so
                // restoring with the same kind does not write expanded text.
                var value = sourceKey.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                var kind = sourceKey.GetValueKind(valueName);

                keyDump.Values.Add(new RegValueDump { Name = valueName, Kind = kind, Value = value });
            }
            foreach (var subKeyName in sourceKey.GetSubKeyNames())
            {
                var subKey = sourceKey.OpenSubKey(subKeyName);
                keyDump.SubKeys.Add(DumpKey(subKey));
            }

            keyDump.Name = sourceKey.Name;
            return keyDump;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public RegistryKey RestoreKey(RegKeyDump dump)
        {
            RegistryKey newKey = null;
            if (dump.Name.StartsWith(@"HKEY_CURRENT_USER\"))
            {
                // Replace strips every occurrence of the hive name and its backslash, not only the
                // prefix.
                newKey = Registry.CurrentUser.CreateSubKey(dump.Name.Replace(@"HKEY_CURRENT_USER\", ""));
            }
            else if (dump.Name.StartsWith(@"HKEY_LOCAL_MACHINE\"))
            {
                newKey = Registry.LocalMachine.CreateSubKey(dump.Name.Replace(@"HKEY_LOCAL_MACHINE\", ""));
            }
            else if (dump.Name.StartsWith(@"HKEY_CURRENT_CONFIG\"))
            {
                newKey = Registry.CurrentConfig.CreateSubKey(dump.Name.Replace(@"HKEY_CURRENT_CONFIG\", ""));
            }
            else if (dump.Name.StartsWith(@"HKEY_USERS\"))
            {
                newKey = Registry.Users.CreateSubKey(dump.Name.Replace(@"HKEY_USERS\", ""));
            }
            else if (dump.Name.StartsWith(@"HKEY_CLASSES_ROOT\"))
            {
                newKey = Registry.ClassesRoot.CreateSubKey(dump.Name.Replace(@"HKEY_CLASSES_ROOT\", ""));
            }

            // Names outside the five hives, or a bare hive name without a trailing backslash,
            // match no branch and return null before anything is written.
            if (newKey == null)
            {
                return null;
            }

            foreach (var value in dump.Values)
            {
                newKey.SetValue(value.Name, value.Value, value.Kind);
            }

            foreach (var subKey in dump.SubKeys)
            {
                // The returned child key is discarded, because each child reopens its own hive
                // path from its Name.
                RestoreKey(subKey);
            }

            return newKey;
        }
    }
}
