/*
 * Copies a registry key tree into an in-memory snapshot and writes such a snapshot back. DumpKey
 * walks a key recursively and records each value's name, kind and raw data, plus one dump per
 * subkey. RestoreKey reads the hive from the dumped full key name, creates the key below that
 * hive, sets its values and recurses into its subkeys. RestoreKey depends on the full paths that
 * DumpKey stores in each Name.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace InstInterface
{
    public class RegistryUtilities
    {
        /// <summary>
        /// One stored value; Kind is kept so RestoreKey can write the data back with the same
        /// registry type.
        /// </summary>
        public class RegValueDump
        {
            public RegistryValueKind Kind { get; set; }
            public string Name { get; set; }
            public object Value { get; set; }

            public override string ToString()
            {
                return this.Name + "=" + this.Value;
            }
        }

        /// <summary>
        /// One node of the snapshot tree, whose Name holds the full path including the hive name.
        /// </summary>
        public class RegKeyDump
        {
            private readonly List<RegKeyDump> subKeys = new List<RegKeyDump>();

            public string Name { get; set; }

            public List<RegKeyDump> SubKeys { get { return this.subKeys; } }

            private readonly List<RegValueDump> values = new List<RegValueDump>();

            public List<RegValueDump> Values { get { return this.values; } }

            public override string ToString()
            {
                return this.Name;
            }
        }

        public static RegKeyDump DumpKey(RegistryKey sourceKey)
        {
            var keyDump = new RegKeyDump();

            // A full path such as HKEY_CURRENT_USER\Software\X; RestoreKey picks the hive from
            // this prefix.
            keyDump.Name = sourceKey.Name;

            var valueNames = sourceKey.GetValueNames();
            foreach (var valueName in valueNames)
            {
                // Expandable strings are read unexpanded, so the environment variables in them are
                // stored.
                var value = sourceKey.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                // The kind is read separately so that types such as DWord or ExpandString survive
                // the restore instead of being inferred from the object.
                var kind = sourceKey.GetValueKind(valueName);

                var valueDump = new RegValueDump();

                valueDump.Name = valueName;
                valueDump.Kind = kind;
                valueDump.Value = value;

                keyDump.Values.Add(valueDump);
            }

            var subKeyNames = sourceKey.GetSubKeyNames();
            foreach (string name in subKeyNames)
            {
                // Each subkey dump carries its own full name, so restoring it later does not
                // depend on its parent.
                var subKey = sourceKey.OpenSubKey(name);

                var subKeyDump = DumpKey(subKey);

                keyDump.SubKeys.Add(subKeyDump);
            }
            return keyDump;
        }

        /// <summary>
        /// Returns the created or opened key, or null when no handled hive prefix matches, as with
        /// a bare "HKEY_CURRENT_USER" that has no trailing backslash.
        /// </summary>
        public static RegistryKey RestoreKey(RegKeyDump dump)
        {
            RegistryKey rootKey;
            if (dump.Name.StartsWith(@"HKEY_LOCAL_MACHINE\"))
            {
                // CreateSubKey also opens an existing key, so values already there that are not in
                // the dump are left in place.
                rootKey = Registry.LocalMachine.CreateSubKey(dump.Name.Replace(@"HKEY_LOCAL_MACHINE\", ""));
            }
            else if (dump.Name.StartsWith(@"HKEY_USERS\"))
            {
                rootKey = Registry.Users.CreateSubKey(dump.Name.Replace(@"HKEY_USERS\", ""));
            }
            else if (dump.Name.StartsWith(@"HKEY_CLASSES_ROOT\"))
            {
                rootKey = Registry.ClassesRoot.CreateSubKey(dump.Name.Replace(@"HKEY_CLASSES_ROOT\", ""));
            }
            else if (dump.Name.StartsWith(@"HKEY_CURRENT_USER\"))
            {
                rootKey = Registry.CurrentUser.CreateSubKey(dump.Name.Replace(@"HKEY_CURRENT_USER\", ""));
            }
            else if (dump.Name.StartsWith(@"HKEY_CURRENT_CONFIG\"))
            {
                rootKey = Registry.CurrentConfig.CreateSubKey(dump.Name.Replace(@"HKEY_CURRENT_CONFIG\", ""));
            }
            else
            {
                rootKey = null;
            }

            if (rootKey == null)
                return null;

            foreach (var value in dump.Values)
            {
                // The stored kind is passed explicitly so the data is written with the dumped
                // type.
                rootKey.SetValue(value.Name, value.Value, value.Kind);
            }

            foreach (var subKey in dump.SubKeys)
            {
                // Each child is reopened by its own full path from the hive, and the key returned
                // for it is discarded.
                RestoreKey(subKey);
            }

            return rootKey;
        }
    }
}
