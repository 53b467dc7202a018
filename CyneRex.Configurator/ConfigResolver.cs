/*
 * Finds the .config file for an assembly, preferring one beside it and otherwise falling back to a
 * per-user folder under roaming application data, created once by the lazily built shared
 * instance; optional text seeds a missing fallback file.
 */
namespace CyneRex.Configurator
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.Reflection;

    public class ConfigResolver
    {
        private static readonly Lazy<ConfigResolver> _instance = new Lazy<ConfigResolver>(() => new ConfigResolver());
        protected ConfigResolver()
        {
            // Created here so later writes into the folder need no existence check.
            ConfigsPath = string.Format("{0}\\CyneRex\\Configs", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            
            if (!Directory.Exists(ConfigsPath)) 
                Directory.CreateDirectory(ConfigsPath);
        }

        public static ConfigResolver Instance
        {
            get { return _instance.Value; }
        }

        public string ConfigsPath { get; private set; }

        public Configuration Resolve(Assembly assembly, string text = null)
        {
            var location = assembly.Location;
            var name = Path.GetFileName(location);
            // For C:\app\Foo.dll this checks C:\app\Foo.dll.config; otherwise the fallback is
            // ConfigsPath\Foo.dll.config.
            var local = string.Format("{0}.config", location);
            if (File.Exists(local))
                return ConfigurationManager.OpenExeConfiguration(location);
            
            var map = new ExeConfigurationFileMap 
            { 
                ExeConfigFilename = string.Format("{0}\\{1}.config", ConfigsPath, name)
            };

            // An existing fallback file is never overwritten; text only seeds a new one.
            if (text != null && !File.Exists(map.ExeConfigFilename))
                File.WriteAllText(map.ExeConfigFilename, text);
            
            return ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
        }
        
        public bool CreateIfNotExist(Configuration config, string text)
        {
            var file = new FileInfo(config.FilePath);
            // Returns false without touching an existing file; true means text was just written.
            if (file.Exists) return false;
            File.WriteAllText(config.FilePath, text);
            return true;
        }
    }
}
