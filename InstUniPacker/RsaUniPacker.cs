/*
 * Encrypts data for several RSA key holders at once and decrypts such packets. Encrypt draws a
 * fresh Rijndael key and IV and writes a packet made of: the master public key as ASCII XML padded
 * to 512 bytes, three 256-byte RSA-OAEP blocks (marker, IV, key) for the master key, a 4-byte
 * recipient count, three such blocks per other recipient, a 256-byte signature by the master key,
 * and then the ciphertext. Decrypt walks the same layout, looking for a marker block that the
 * master private key can open. Decrypt stores the sender's public key in cipherProvider, and a
 * later Encrypt adds that key as the first recipient.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using DotNet4Replacement;

namespace InstUniPacker
{
    public class RsaUniPacker
    {
        public const int KEY_SIZE_INT = 2048;

        /// <summary>
        /// The master key starts as a freshly generated 2048-bit pair, so a null or empty XML
        /// string leaves the instance with a random key of its own.
        /// </summary>
        public RsaUniPacker(string masterRSAKeys)
        {
            masterProvider = GenRSAProvider(KEY_SIZE_INT);
            if (!string.IsNullOrEmpty(masterRSAKeys))
            {
                masterProvider.FromXmlString(masterRSAKeys);
            }
            otherProviders = new List<RSACryptoServiceProvider>();
            // Two hundred bytes of value 1 are encrypted as each recipient's first block, so a
            // reader can tell which block its private key opens; OAEP with a 2048-bit key takes at
            // most 214 bytes, so 200 fits.
            markerBytes = new byte[200];
            for (int i = 0; i < markerBytes.Length; i++)
            {
                markerBytes[i] = 1;
            }
        }

        /// <summary>
        /// Each string in otherKeyPairs is loaded as RSA key XML and becomes an extra recipient; a
        /// public-only key is enough, because these providers only encrypt and have their public
        /// XML compared.
        /// </summary>
        public RsaUniPacker(string masterRSAKeys, IEnumerable<string> otherKeyPairs)
        {
            markerBytes = new byte[200];
            for (int i = 0; i < markerBytes.Length; i++)
            {
                markerBytes[i] = 1;
            }

            masterProvider = GenRSAProvider(KEY_SIZE_INT);
            if (!string.IsNullOrEmpty(masterRSAKeys))
            {
                masterProvider.FromXmlString(masterRSAKeys);
            }
            otherProviders = new List<RSACryptoServiceProvider>();
            if (otherKeyPairs != null)
            {
                RSACryptoServiceProvider provider;
                foreach (string keyPair in otherKeyPairs)
                {
                    provider = GenRSAProvider(KEY_SIZE_INT);
                    provider.FromXmlString(keyPair);
                    otherProviders.Add(provider);
                }
            }
        }

        public const string ERR_NO_VALID_KEY = "NO_VALID_KEY";
        private readonly RSACryptoServiceProvider masterProvider;
        /// <summary>
        /// Stays null until Decrypt first runs, and then holds the public key of the last packet's
        /// sender.
        /// </summary>
        private RSACryptoServiceProvider cipherProvider;
        private readonly List<RSACryptoServiceProvider> otherProviders;
        private readonly byte[] markerBytes;

        public static int PackerState;
        public static int SequentalErrors;

        public static RSACryptoServiceProvider GenRSAProvider(int keysize) => new RSACryptoServiceProvider(keysize);

        /// <summary>
        /// Returns the private key XML, a blank line and then the public key XML of one new pair.
        /// </summary>
        public string GenKeysPair()
        {
            RSACryptoServiceProvider provider = GenRSAProvider(KEY_SIZE_INT);
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(provider.ToXmlString(true));
            builder.AppendLine();
            builder.Append(provider.ToXmlString(false));
            provider.Clear();
            return builder.ToString();
        }

        public RSACryptoServiceProvider CipherProvider => cipherProvider;

        public byte[] EncryptData(string source) => Encrypt(source);

        public byte[] EncryptData(byte[] source) => Encrypt(source);

        /// <summary>
        /// Every RSA block is assumed to be 256 bytes, which holds for 2048-bit keys, and the
        /// header must fit in 512 bytes because Decrypt reads exactly that much.
        /// </summary>
        private byte[] Encrypt(object source)
        {
            List<byte> result = new List<byte>();
            List<byte> publicKeyBytes = new List<byte>(Encoding.ASCII.GetBytes(masterProvider.ToXmlString(false)));
            while (publicKeyBytes.Count < 512)
            {
                publicKeyBytes.Add((byte)0x00);
            }

            result.AddRange(publicKeyBytes.ToArray());
            result.AddRange(masterProvider.Encrypt(markerBytes, true));
            RijndaelManaged aes = new RijndaelManaged();
            aes.GenerateIV();
            aes.GenerateKey();
            // The IV and key are wrapped separately for the master key, right after its marker
            // block, in the same order Decrypt reads them back.
            result.AddRange(masterProvider.Encrypt(aes.IV, true));
            result.AddRange(masterProvider.Encrypt(aes.Key, true));
            // The last sender is put at index 0 only for this call and removed afterwards, so it
            // never stays in the configured recipient list.
            if (cipherProvider != null)
            {
                otherProviders.Insert(0, cipherProvider);
            }

            // The count is written in the machine's byte order by BitConverter, and Decrypt reads
            // it back the same way.
            result.AddRange(BitConverter.GetBytes(otherProviders.Count));
            foreach (RSACryptoServiceProvider provider in otherProviders)
            {
                result.AddRange(provider.Encrypt(markerBytes, true));
                result.AddRange(provider.Encrypt(aes.IV, true));
                result.AddRange(provider.Encrypt(aes.Key, true));
            }

            if (cipherProvider != null)
            {
                otherProviders.Remove(cipherProvider);
            }

            ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);
            MemoryStream memoryStream = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);
            // Strings go through a StreamWriter as encoded text; byte arrays go through
            // BinaryWriter.Write(byte[]), which writes the raw bytes with no length prefix.
            if (source is string)
            {
                StreamWriter textWriter = new StreamWriter(cryptoStream);
                textWriter.Write((string)source);
                textWriter.Close();
            }
            else
            {
                BinaryWriter binaryWriter = new BinaryWriter(cryptoStream);
                binaryWriter.Write((byte[])source);
                binaryWriter.Close();
            }

            // Closing the crypto stream writes the final padded block; MemoryStream.ToArray still
            // works after the stream is closed.
            cryptoStream.Close();
            memoryStream.Close();
            aes.Clear();

            byte[] encrypted = memoryStream.ToArray();
            // Only the ciphertext is signed, not the header; if signing fails, SignData returns
            // 256 zero bytes so the layout stays the same.
            result.AddRange(SignData(encrypted));
            result.AddRange(encrypted);
            return result.ToArray();
        }

        public RsaUniPackerResult DecryptData(byte[] sourceBytes) => Decrypt(sourceBytes, false);

        public RsaUniPackerResult DecryptDataAsChars(byte[] sourceBytes) => Decrypt(sourceBytes, true);

        /// <summary>
        /// Any failure in parsing, RSA decryption or AES decryption is caught below and reported
        /// through IsErrorDecryption and DecryptionException instead of being thrown.
        /// </summary>
        private RsaUniPackerResult Decrypt(byte[] sourceBytes, bool asRawChars = false)
        {
            RsaUniPackerResult result = new RsaUniPackerResult();
            result.IsSigned = false;
            result.DecryptionResult = string.Empty;
            result.IsErrorDecryption = false;
            RijndaelManaged aes = new RijndaelManaged();
            List<byte> data = new List<byte>(sourceBytes);
            if (cipherProvider == null)
            {
                cipherProvider = GenRSAProvider(KEY_SIZE_INT);
            }
            try
            {
                List<byte> publicKeyBytes = new List<byte>(DotNet4Replacement.Linq.Take<byte>(sourceBytes, 512));
                data.RemoveRange(0, 512);
                // Removes the zero padding that Encrypt added, so only the ASCII XML of the sender
                // key is left.
                while (DotNet4Replacement.Linq.Last<byte>(publicKeyBytes) == 0)
                {
                    publicKeyBytes.RemoveAt(publicKeyBytes.Count - 1);
                }

                cipherProvider.FromXmlString(Encoding.ASCII.GetString(publicKeyBytes.ToArray()));
                publicKeyBytes.Clear();
                bool keyFound = false;
                List<byte> markerBlock = new List<byte>(DotNet4Replacement.Linq.Take<byte>(data, 256));
                data.RemoveRange(0, 256);
                // Starts as a zero-filled array, so if the master key cannot open the block, the
                // marker check fails instead of using stale data.
                byte[] marker = new byte[markerBytes.Length];
                try
                {
                    marker = masterProvider.Decrypt(markerBlock.ToArray(), true);
                }
                catch (Exception)
                {
                }

                markerBlock.Clear();
                if (IsMarker(marker))
                {
                    List<byte> ivBlock = new List<byte>(DotNet4Replacement.Linq.Take<byte>(data, 256));
                    data.RemoveRange(0, 256);
                    // Only the first 16 bytes are used as the IV and the first 32 as the key,
                    // which match Rijndael's default 128-bit block and 256-bit key.
                    aes.IV = DotNet4Replacement.Linq.ToArray<byte>(DotNet4Replacement.Linq.Take<byte>(masterProvider.Decrypt(ivBlock.ToArray(), true), 16));
                    ivBlock.Clear();
                    List<byte> keyBlock = new List<byte>(DotNet4Replacement.Linq.Take<byte>(data, 256));
                    data.RemoveRange(0, 256);
                    aes.Key = DotNet4Replacement.Linq.ToArray<byte>(DotNet4Replacement.Linq.Take<byte>(masterProvider.Decrypt(keyBlock.ToArray(), true), 32));
                    keyBlock.Clear();
                    int recipientCount = BitConverter.ToInt32(DotNet4Replacement.Linq.ToArray<byte>(DotNet4Replacement.Linq.Take<byte>(data, 4)), 0);
                    data.RemoveRange(0, 4);
                    // Skips every recipient's three blocks to reach the signature; for example, a
                    // count of 2 skips 2 × 3 × 256 = 1536 bytes.
                    data.RemoveRange(0, recipientCount * 3 * 256);
                    keyFound = true;
                }
                else
                {
                    // The master key did not open the first marker, so that entry's IV and key
                    // blocks are skipped and the recipient blocks are tried in turn.
                    data.RemoveRange(0, 512);
                    int recipientCount = BitConverter.ToInt32(DotNet4Replacement.Linq.ToArray<byte>(DotNet4Replacement.Linq.Take<byte>(data, 4)), 0);
                    data.RemoveRange(0, 4);
                    for (int i = 0; i < recipientCount; i++)
                    {
                        // Once a matching entry is found, each later recipient is skipped as a
                        // whole 768-byte entry so the read position ends at the signature.
                        if (keyFound)
                        {
                            data.RemoveRange(0, 768);
                        }
                        else
                        {
                            markerBlock = new List<byte>(DotNet4Replacement.Linq.Take<byte>(data, 256));
                            data.RemoveRange(0, 256);
                            try
                            {
                                marker = masterProvider.Decrypt(markerBlock.ToArray(), true);
                            }
                            catch
                            {
                            }

                            markerBlock.Clear();
                            if (IsMarker(marker))
                            {
                                List<byte> ivBlock = new List<byte>(DotNet4Replacement.Linq.Take<byte>(data, 256));
                                data.RemoveRange(0, 256);
                                aes.IV = DotNet4Replacement.Linq.ToArray<byte>(DotNet4Replacement.Linq.Take<byte>(masterProvider.Decrypt(ivBlock.ToArray(), true), 16));
                                ivBlock.Clear();
                                List<byte> keyBlock = new List<byte>(DotNet4Replacement.Linq.Take<byte>(data, 256));
                                data.RemoveRange(0, 256);
                                aes.Key = DotNet4Replacement.Linq.ToArray<byte>(DotNet4Replacement.Linq.Take<byte>(masterProvider.Decrypt(keyBlock.ToArray(), true), 32));
                                keyBlock.Clear();
                                keyFound = true;
                            }
                            else
                            {
                                // The marker did not match, so this entry's IV and key blocks are
                                // skipped.
                                data.RemoveRange(0, 512);
                            }
                        }
                    }
                }

                if (!keyFound)
                {
                    throw new Exception(InstUniPacker.HiddenStrings.Get(0x8A28));
                }

                List<byte> signature = new List<byte>(DotNet4Replacement.Linq.Take<byte>(data, 256));
                data.RemoveRange(0, 256);
                string senderKey = cipherProvider.ToXmlString(false);
                // The packet counts as signed only if the signature checks out against the
                // embedded sender key and that sender is either one of the configured other keys
                // or no other keys are configured.
                result.IsSigned = (otherProviders.Count == 0 || DotNet4Replacement.Linq.Any<RSACryptoServiceProvider>(otherProviders, provider => provider.ToXmlString(false) == senderKey))
                    && VerifyData(cipherProvider, data.ToArray(), signature.ToArray());
                ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);
                MemoryStream memoryStream = new MemoryStream(data.ToArray());
                CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);
                // Reads 32 KB chunks until a read returns less than a full chunk, then packs the
                // bytes into UTF-16 characters.
                if (asRawChars)
                {
                    BinaryReader binaryReader = new BinaryReader(cryptoStream);
                    List<byte> plainBytes = new List<byte>();
                    int readCount = 32768;
                    while (readCount == 32768)
                    {
                        byte[] buffer = new byte[32768];
                        readCount = binaryReader.Read(buffer, 0, 32768);
                        plainBytes.AddRange(DotNet4Replacement.Linq.Take<byte>(buffer, readCount));
                    }

                    result.DecryptionResult = BytesToString(plainBytes.ToArray());
                }
                else
                {
                    StreamReader textReader = new StreamReader(cryptoStream);
                    result.DecryptionResult = textReader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                result.IsErrorDecryption = true;
                result.DecryptionException = ex;
            }
            finally
            {
                aes.Clear();
                data.Clear();
            }

            return result;
        }

        private static string BytesToString(byte[] bytes)
        {
            // Two bytes make one char, rounded up; for example, 3 bytes give 2 chars, and the last
            // char gets a zero for its missing byte.
            char[] chars = new char[((bytes.Length + 1) / 2)];
            Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
            return new string(chars);
        }

        /// <summary>
        /// Returns true when no byte differs from markerBytes at the same position; any exception,
        /// for example from input longer than the marker, gives false.
        /// </summary>
        private bool IsMarker(IEnumerable<byte> bytes)
        {
            try
            {
                return !DotNet4Replacement.Linq.Any<byte>(DotNet4Replacement.Linq.Where<byte>(bytes, (value, index) => markerBytes[index] != value));
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// A failure gives a zero-filled 256-byte block in place of a signature, which keeps the
        /// packet layout fixed.
        /// </summary>
        public byte[] SignData(byte[] dataToSign)
        {
            try
            {
                return masterProvider.SignData(dataToSign, new SHA1CryptoServiceProvider());
            }
            catch
            {
                return new byte[256];
            }
        }

        /// <summary>
        /// Any exception during verification, such as a bad key or bad data, is reported as false.
        /// </summary>
        public static bool VerifyData(RSACryptoServiceProvider provider, byte[] dataToVerify, byte[] signature)
        {
            try
            {
                return provider.VerifyData(dataToVerify, new SHA1CryptoServiceProvider(), signature);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// These static fields are shared by all instances and are set once, when the type is first
        /// used.
        /// </summary>
        static RsaUniPacker()
        {
            PackerState = int.MaxValue;
            SequentalErrors = 0;
        }
    }
}
