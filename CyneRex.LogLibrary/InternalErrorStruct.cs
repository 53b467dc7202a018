/*
 * Describes one logged entry: its kind, text, operation path, owning Guid, creation time and
 * expiry time. Each instance gets a unique, increasing Id when it is constructed. Equality rests
 * on that Id alone, so two entries with identical text are still different.
 */
using System;
using System.Globalization;
using System.Reflection;

namespace CyneRex.LogLibrary
{
    /// <summary>
    /// Any internal error entry structure.
    /// </summary>
    [Serializable]
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class InternalErrorStruct
    {
        /// <summary>
        /// Shared by all instances; Interlocked.Increment gives concurrent constructors distinct
        /// Ids, starting at 1.
        /// </summary>
        private static long _globalCounter;

        public enum ErrorType
        {
            Error = 0,
            Message = 1,
            Warning = 2,
            Basic = 3,
            path = 4,
            wrong = 5,
            info = 6
        }

        public const ErrorType ERROR = ErrorType.Error;
        public const ErrorType MESSAGE = ErrorType.Message;
        public const ErrorType WARNING = ErrorType.Warning;

        public ErrorType TypeOfError { get; set; }
        /// <summary>
        /// Set once in the constructor. LiveTime is set by InternalError.PutError, and entries past
        /// it are dropped there.
        /// </summary>
        internal DateTime ErrorTime { get; set; }
        internal DateTime LiveTime { get; set; }
        public string ErrorMessage { get; set; }
        public string ErrorWay { get; set; }
        public Guid AssociatedGuid { get; set; }
        public long Id { get; private set; }

        public InternalErrorStruct()
        {
            Id = System.Threading.Interlocked.Increment(ref _globalCounter);
            ErrorTime = DateTime.Now;
            TypeOfError = ErrorType.Warning;
            AssociatedGuid = Guid.Empty;
        }

        public string ClassOfErrorMessage
        {
            get { return TypeOfError.ToString("G"); }
        }

        public string ErrorTimeAsString
        {
            get
            {
                string msStr = ErrorTime.Millisecond.ToString(CultureInfo.InvariantCulture);

                // Milliseconds are padded to three digits, so 7 becomes "007" and 45 becomes
                // "045". They follow the time part, which ends in "::".
                if (msStr.Length == 2)
                    msStr = "0" + msStr;

                if (msStr.Length == 1)
                    msStr = "00" + msStr;

                return ErrorTime.ToString("yyyy-MM-dd   H:mm:ss::") + msStr;
            }
        }

        public string ErrorTimeAsShortString
        {
            get { return ErrorTime.ToString("HH:mm:ss"); }
        }

        /// <summary>
        /// An entry matches only another entry with the same Id.
        /// </summary>
        private bool Equals(InternalErrorStruct error)
        {
            return Id == error.Id;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            var error = obj as InternalErrorStruct;
            if (error == null)
            {
                return false;
            }
            return Equals(error);
        }

    }
}
