/*
 * Tests the packets RsaUniPacker builds between two parties. Each side is made from its own
 * private key and, where it sends to the other, the other's public key. The tests check round
 * trips in both directions, a tampered byte, a packet signed by the wrong key and a packet meant
 * for a different receiver.
 */
using System;
using System.Text;
using InstUniPacker;
using Xunit;

namespace Tests.Launcher
{
    public class RsaUniPackerTests
    {
        private static string PrivateKey()
        {
            string pair = new RsaUniPacker((string)null).GenKeysPair();
            // GenKeysPair returns two blocks separated by a blank line; the first is taken as the
            // private key in XML.
            return pair.Split(new[] { Environment.NewLine + Environment.NewLine }, StringSplitOptions.None)[0];
        }

        private static string PublicKey(string privateKey)
        {
            // Loading the private XML and exporting with false gives the public half only.
            var provider = RsaUniPacker.GenRSAProvider(RsaUniPacker.KEY_SIZE_INT);
            provider.FromXmlString(privateKey);
            return provider.ToXmlString(false);
        }

        [Fact]
        public void PacketsRoundTripBetweenTwoKeyPairs()
        {
            string clientKey = PrivateKey();
            string serverKey = PrivateKey();
            var client = new RsaUniPacker(clientKey, new[] { PublicKey(serverKey) });
            // The server is given no public key of the client, yet the test expects the client's
            // packet to be reported as signed.
            var server = new RsaUniPacker(serverKey);

            RsaUniPackerResult request = server.DecryptData(client.EncryptData("login=user"));
            Assert.False(request.IsErrorDecryption);
            Assert.True(request.IsSigned);
            Assert.Equal("login=user", request.DecryptionResult);

            RsaUniPackerResult reply = client.DecryptData(server.EncryptData("OK:42"));
            Assert.False(reply.IsErrorDecryption);
            Assert.True(reply.IsSigned);
            Assert.Equal("OK:42", reply.DecryptionResult);

            // DecryptDataAsChars reads the plaintext bytes as UTF-16, so text encoded with
            // Encoding.Unicode comes back unchanged.
            Assert.Equal("login=abc", server.DecryptDataAsChars(client.EncryptData(Encoding.Unicode.GetBytes("login=abc"))).DecryptionResult);
            // 40000 zero bytes read back as 20000 characters, two bytes per UTF-16 character.
            Assert.Equal(20000, server.DecryptDataAsChars(client.EncryptData(new byte[40000])).DecryptionResult.Length);
        }

        [Fact]
        public void TamperedPacketFailsTheSignature()
        {
            string serverKey = PrivateKey();
            string clientKey = PrivateKey();
            var client = new RsaUniPacker(clientKey, new[] { PublicKey(serverKey) });
            byte[] packet = client.EncryptData("login=user");
            // Flipping every bit of the byte 20 from the end changes the packet without changing
            // its length.
            packet[packet.Length - 20] ^= 0xFF;

            RsaUniPackerResult result = new RsaUniPacker(serverKey).DecryptData(packet);
            Assert.False(result.IsSigned);

            // The stranger encrypts for the client but signs with an unrelated key, so the text is
            // expected to decrypt while the signature check fails.
            var stranger = new RsaUniPacker(PrivateKey(), new[] { PublicKey(clientKey) });
            RsaUniPackerResult reply = client.DecryptData(stranger.EncryptData("OK:42"));
            Assert.Equal("OK:42", reply.DecryptionResult);
            Assert.False(reply.IsSigned);
        }

        [Fact]
        public void ForeignPacketIsNotDecrypted()
        {
            var client = new RsaUniPacker(PrivateKey(), new[] { PublicKey(PrivateKey()) });
            byte[] packet = client.EncryptData("login=user");

            // A receiver the packet was not made for gets an error result carrying the exception
            // and an empty string, not a throw.
            RsaUniPackerResult result = new RsaUniPacker(PrivateKey()).DecryptData(packet);
            Assert.True(result.IsErrorDecryption);
            Assert.NotNull(result.DecryptionException);
            Assert.Equal(string.Empty, result.DecryptionResult);
        }
    }
}
