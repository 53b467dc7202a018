/*
 * Decodes an LZMA stream into an output stream through SharpCompress's LzmaStream. Code uses the
 * property bytes stored by SetDecoderProperties, so that call must come first. Code copies the
 * decoded bytes in 64 KiB blocks, reports progress after each block and checks the total length at
 * the end.
 */
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace InstHost.SevenZip.Compression.LZMA
{
    /// <summary>
    /// LZMA decoder with the LZMA SDK's calling pattern; the decoding itself is SharpCompress's.
    /// </summary>
    public class Decoder : ICoder, ISetDecoderProperties
    {
        private byte[] properties;

        public void SetDecoderProperties(byte[] properties)
        {
            if (properties == null || properties.Length < 5)
                throw new InvalidParamException();
            this.properties = properties;
        }

        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            using (LzmaStream lzma = new LzmaStream(properties, inStream, inSize, outSize))
            {
                byte[] buffer = new byte[65536];
                long written = 0;
                // A negative outSize means the length is unknown: the loop then runs until Read
                // returns no bytes, and the final length check is skipped.
                while (outSize < 0 || written < outSize)
                {
                    int count = lzma.Read(buffer, 0, buffer.Length);
                    if (count <= 0)
                        break;
                    outStream.Write(buffer, 0, count);
                    written += count;
                    if (progress != null)
                        progress.SetProgress(inStream.Position, written);
                }
                if (outSize >= 0 && written != outSize)
                    throw new DataErrorException();
            }
        }
    }
}
