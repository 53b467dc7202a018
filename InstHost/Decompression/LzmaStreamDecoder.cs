/*
 * Unpacks an LZMA stream held in a byte array and returns the decoded bytes. Decompress reads the
 * five coder property bytes, then an eight-byte output size, and hands the rest of the input to
 * the SDK decoder, which writes into a growing memory buffer. GetMessage supplies the exception
 * text when the header is cut short.
 */
using System;

using System.Text;
using System.IO;
using System.Runtime.CompilerServices;
using InstHost.SevenZip;
using InstHost.SevenZip.Compression.LZMA;


namespace Decompression
{
    class LzmaStreamDecoder {
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] Decompress(byte[] compressedData)
        {
            long outSize;
            long inSize;
            MemoryStream input = new MemoryStream(compressedData);
            try
            {
                using (MemoryStream output = new MemoryStream())
                {
                    InstHost.SevenZip.Compression.LZMA.Decoder decoder = new InstHost.SevenZip.Compression.LZMA.Decoder();
                    // The header starts with five coder property bytes; a shorter input throws
                    // before any decoding.
                    byte[] properties = new byte[5];
                    if (input.Read(properties, 0, 5) != 5)
                        throw new Exception((string)GetMessage(3250));
                    decoder.SetDecoderProperties(properties);
                    outSize = 0;
                    for (int i = 0; i < 8; i++)
                    {
                        int value = input.ReadByte();
                        // ReadByte returns -1 at the end of the stream, so an input with fewer
                        // than eight size bytes throws here.
                        if (value < 0)
                            throw new Exception((string)GetMessage(3302));
                        // The next eight bytes hold the output size, least significant first:
                        // bytes 00 10 00 00 00 00 00 00 give 4096.
                        outSize |= (long)(byte)value << 8 * i;
                    }
                    // Everything after the 13-byte header goes to the decoder as compressed input.
                    inSize = input.Length - input.Position;
                    // The size from the header is passed as the expected length of the output, and
                    // inSize counts only the bytes still unread.
                    decoder.Code(input, output, inSize, outSize, null);
                    return output.ToArray();
                }
            }
            finally
            {
                // The input stream is disposed here even when a header check throws.
                if (input != null)
                    input.Dispose();
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetMessage(int id) {
            return InstUniPacker.HiddenStrings.Get(id);
        }
    }
}
