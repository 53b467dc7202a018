using System;
using InstUniPacker;

namespace Examples
{
    internal static class UniPackerExample
    {
        // rsaunipacker [text]: a client and a server, each with its own key pair. The client seals the
        // text for the server, the server opens it and checks the client's signature, then answers the
        // client; last, one flipped byte of the first packet fails the signature.
        public static int RoundTrip(string[] args)
        {
            string text = args.Length > 0 ? args[0] : "hello";
            string clientKey = PrivateKey();
            string serverKey = PrivateKey();
            var client = new RsaUniPacker(clientKey, new[] { PublicKey(serverKey) });
            var server = new RsaUniPacker(serverKey);

            byte[] packet = client.EncryptData(text);
            Console.WriteLine("packet: {0} bytes", packet.Length);
            RsaUniPackerResult request = server.DecryptData(packet);
            Print("server reads", request);
            RsaUniPackerResult reply = client.DecryptData(server.EncryptData("OK:" + text));
            Print("client reads", reply);

            packet[packet.Length - 1] ^= 0xFF;
            RsaUniPackerResult tampered = server.DecryptData(packet);
            Print("tampered packet", tampered);
            return request.IsSigned && reply.IsSigned && !tampered.IsSigned ? 0 : 1;
        }

        private static void Print(string what, RsaUniPackerResult result)
        {
            Console.WriteLine("{0}: \"{1}\" signed={2} error={3}", what, result.DecryptionResult, result.IsSigned, result.IsErrorDecryption);
        }

        private static string PrivateKey()
        {
            string pair = new RsaUniPacker((string)null).GenKeysPair();
            return pair.Split(new[] { Environment.NewLine + Environment.NewLine }, StringSplitOptions.None)[0];
        }

        private static string PublicKey(string privateKey)
        {
            var provider = RsaUniPacker.GenRSAProvider(RsaUniPacker.KEY_SIZE_INT);
            provider.FromXmlString(privateKey);
            return provider.ToXmlString(false);
        }
    }
}
