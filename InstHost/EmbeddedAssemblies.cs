using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace InstHost
{
    /// <summary>
    /// Assemblies the installer carries inside itself as manifest resources:
    /// "Embedded.[assembly name].lzma", LZMA-packed, or "Embedded.[assembly name].dll", stored
    /// plain (the LZMA decoder's own assemblies, which cannot be unpacked by themselves).
    /// </summary>
    internal static class EmbeddedAssemblies
    {
        private static readonly Dictionary<string, Assembly> loaded = new Dictionary<string, Assembly>();

        /// <summary>
        /// Program.Main uses types of the carried assemblies, so their resolver is hooked when the
        /// installer's module is loaded, before Main is compiled.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook()
        {
            AppDomain.CurrentDomain.AssemblyResolve += Resolve;
        }

        private static Assembly Resolve(object sender, ResolveEventArgs args)
        {
            string name = new AssemblyName(args.Name).Name;
            lock (loaded)
            {
                Assembly assembly;
                if (!loaded.TryGetValue(name, out assembly))
                {
                    try
                    {
                        assembly = Assembly.Load((byte[])AssemblyDecoder.Decode((byte[])Find(name)));
                    }
                    catch (Exception)
                    {
                        assembly = null;
                    }
                    loaded[name] = assembly;
                }
                return assembly;
            }
        }

        public static object Find(string assemblyName)
        {
            Assembly self = typeof(EmbeddedAssemblies).Assembly;
            using (Stream stream = self.GetManifestResourceStream("Embedded." + assemblyName + ".lzma")
                                   ?? self.GetManifestResourceStream("Embedded." + assemblyName + ".dll"))
            {
                if (stream == null)
                    throw new FileNotFoundException("No embedded assembly " + assemblyName);
                byte[] data = new byte[stream.Length];
                int read = 0;
                while (read < data.Length)
                    read += stream.Read(data, read, data.Length - read);
                return data;
            }
        }
    }

    internal static class AssemblyDecoder
    {
        /// <summary>
        /// Unpacks an LZMA-packed assembly; a plain one (a PE image, starting with "MZ") is
        /// returned as it is.
        /// </summary>
        public static object Decode(byte[] packed)
        {
            if (packed.Length > 1 && packed[0] == 'M' && packed[1] == 'Z')
                return packed;
            return Decompression.LzmaStreamDecoder.Decompress(packed);
        }
    }
}
