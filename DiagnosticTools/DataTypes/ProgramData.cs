/*
 * Describes one program installed for a user: name, version, locale, install directory, a
 * hash-check outcome, and lists of files whose hashes changed or that are absent. The
 * parameterless constructor gives an empty record whose outcome is Cancel, while the full
 * constructor takes every value from the caller.
 */
using System.Collections.Generic;

namespace DiagnosticTools.DataTypes
{
    public enum HashesChecking
    {
        Ok,
        Cancel,
        Warning
    }

    public class ProgramData
    {
        public string User { get; set; }        
        public string Name { get; set; }
        public string Version { get; set; }
        public string Locale { get; set; }
        public string InstallDir { get; set; }
        public HashesChecking HashesChecking { get; set; }
        public List<string> HashesChanged { get; set; }
        public List<string> FileAreAbsent { get; set; }
        public bool IsOldLocation { get; set; }

        /// <summary>
        /// Every string and both lists start empty rather than null; IsOldLocation keeps its
        /// default of false.
        /// </summary>
        public ProgramData()
        {
            User = string.Empty; 
            Name = string.Empty;
            Version = string.Empty;
            Locale = string.Empty;
            InstallDir = string.Empty;
            HashesChecking = HashesChecking.Cancel;
            HashesChanged = new List<string>();
            FileAreAbsent = new List<string>();
        }


        public ProgramData(string user, string name, string version, string locale, 
            string installDir, HashesChecking checking, List<string> hashesChanged, List<string> fileAreAbsent, bool isOld)
        {
            User = user;         
            Name = name;
            Version = version;
            Locale = locale;
            InstallDir = installDir;
            HashesChecking = checking;
            // The caller's lists are kept as the same references, so the caller's later changes
            // show here.
            HashesChanged = hashesChanged;
            FileAreAbsent = fileAreAbsent;
            IsOldLocation = isOld;            
        }
    }
}
