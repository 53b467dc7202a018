// Stands in for the licence web service's reading of an InstUniPacker.RsaUniPacker envelope:
// [512 bytes sender public key XML, 0-padded][3 x 256 bytes RSA blocks for the sender]
// [int32 n][n x 3 x 256 bytes RSA blocks, one triple per recipient][256 bytes signature][AES data].
// Only the service's private key opens a recipient triple; the stand-in has none, so it reads the
// envelope's frame and sender, never its content.
using System;
using System.Security.Cryptography;
using System.Text;

namespace LicenseServer
{
    internal static class Envelope
    {
        private const int KeySize = 512;
        private const int RsaBlock = 256;

        public static bool IsWellFormed(string base64)
        {
            if (string.IsNullOrEmpty(base64))
                return false;

            byte[] data;
            try
            {
                data = Convert.FromBase64String(base64);
            }
            catch (FormatException)
            {
                return false;
            }

            int offset = KeySize + 3 * RsaBlock;
            if (data.Length < offset + 4)
                return false;

            string keyXml = Encoding.ASCII.GetString(data, 0, KeySize).TrimEnd('\0');
            try
            {
                using (var sender = new RSACryptoServiceProvider())
                    sender.FromXmlString(keyXml);
            }
            catch (Exception)
            {
                return false;
            }

            int recipients = BitConverter.ToInt32(data, offset);
            offset += 4;
            if (recipients < 0 || recipients > (data.Length - offset) / (3 * RsaBlock))
                return false;
            offset += recipients * 3 * RsaBlock + RsaBlock;
            if (data.Length <= offset)
                return false;

            return true;
        }
    }
}
