/*
 * Loads a plugin assembly by file name and returns an instance of the first type in it that is
 * assignable to T and can be created. Types that fail to instantiate are skipped. Returns null
 * when no type matches. Loaded assemblies are cached per name in a static table guarded by a lock,
 * so a later call with the same name reuses the assembly instead of reading the file again.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;

namespace Global
{
    public class ServiceModuleManager
    {
        protected ServiceModuleManager() { }

        private static readonly Lazy<ServiceModuleManager> _instance = new Lazy<ServiceModuleManager>(() => new ServiceModuleManager());
        
        /// <summary>
        /// Keyed by the dllName argument exactly as given, so the same file under two spellings is
        /// cached twice.
        /// </summary>
        private static readonly Hashtable Modules = new Hashtable();
        
        public static ServiceModuleManager Instance
        {
            get { return _instance.Value; }
        }

        public T CreateService<T>(string dllName, string dirPath = null) where T : class
        {
            var type = typeof (T);

            bool isLoaded;
            lock (Modules)
            {
                isLoaded = Modules.ContainsKey(dllName);
            }

            if (isLoaded)
            {
                Assembly assembly;
                lock (Modules)
                {
                    assembly = (Assembly) Modules[dllName];
                }

                var types = assembly.GetTypes();
                foreach (var t in types)
                {
                    try
                    {
                        if (type.IsAssignableFrom(t))
                        {
                            return (T) Activator.CreateInstance(t);
                        }
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }
            }
            else
            {
                var path = string.Empty;

                try
                {
                    // With no directory given, the file is looked up next to the assembly that
                    // contains this code.
                    if (string.IsNullOrEmpty(dirPath))
                        dirPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                    path = string.IsNullOrEmpty(dirPath) ? dllName : Path.Combine(dirPath, dllName);
                }
                catch (Exception)
                {
                    return default(T);
                }

                // LoadFile and GetTypes sit outside any catch, so a missing file or a type-load
                // failure propagates to the caller.
                var assembly = Assembly.LoadFile(path);
                var types = assembly.GetTypes();

                foreach (var t in types)
                {
                    try
                    {
                        if (type.IsAssignableFrom(t))
                        {
                            var instance = Activator.CreateInstance(t);

                            // The assembly is cached only once an instance has been created, so a
                            // file with no usable type is loaded again on every call; ContainsKey
                            // covers two threads loading the same name at once.
                            lock (Modules)
                            {
                                if (!Modules.ContainsKey(dllName))
                                    Modules.Add(dllName, assembly);
                            }

                            return (T) instance;
                        }
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }
            }

            return default(T);
        }
    }
}
