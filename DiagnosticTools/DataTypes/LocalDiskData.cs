/*
 * Holds one disk's name, file system, total size and free size, with the name cut down to its
 * first segment.
 */
using System;

namespace DiagnosticTools.DataTypes
{
    public class LocalDiskData
    {
        public string Name { get; set; }
        public string FileSystem { get; set; }
        public long Size { get; set; }
        public long FreeSize { get; set; }
        public LocalDiskData(string name, string fileSystem, long size, long freeSize)
        {
            // The name is split on colons and backslashes, keeping the first non-empty piece, so
            // "C:\" becomes "C"; a null or blank name becomes empty.
            Name = !string.IsNullOrWhiteSpace(name) ? name.Split(new []{":","\\"}, StringSplitOptions.RemoveEmptyEntries)[0].Trim() : string.Empty;
            FileSystem = fileSystem;
            Size = size;
            FreeSize = freeSize;
        }
    }
}
