using System;

namespace InstUniPacker
{
    public class RsaUniPackerResult
    {
        public bool IsSigned { get; set; }

        public string DecriptionResult { get; set; }

        public bool IsErrorDecryption { get; set; }

        public Exception DecytionException { get; set; }
    }
}
