using System.IO;
using System.Reflection;

namespace InstHost
{
    /// <summary>
    /// Assemblies the installer carries inside itself, LZMA-packed, as manifest resources named
    /// "Embedded.[assembly name].lzma".
    /// </summary>
    internal static class EmbeddedAssemblies
    {
        public static object Find(string assemblyName)
        {
            using (Stream stream = typeof(EmbeddedAssemblies).Assembly.GetManifestResourceStream("Embedded." + assemblyName + ".lzma"))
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
        public static object Decode(byte[] packed)
        {
            return Decompression.LzmaStreamDecoder.Decompress(packed);
        }
    }
}
