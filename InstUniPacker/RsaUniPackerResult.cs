/*
 * A plain result record: a signed flag, the decryption text, an error flag and an exception.
 */
using System;

namespace InstUniPacker
{
    public class RsaUniPackerResult
    {
        public bool IsSigned { get; set; }

        public string DecryptionResult { get; set; }

        public bool IsErrorDecryption { get; set; }

        public Exception DecryptionException { get; set; }
    }
}
