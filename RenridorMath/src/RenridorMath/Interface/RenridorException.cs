using System;

namespace RenridorMath.Interface
{
    /// <summary>
    /// Result of a calculation call: ErrorCode 0 means success, any other code comes with a
    /// Message telling what was wrong with the input.
    /// </summary>
    public class RenridorException : Exception
    {
        public static readonly RenridorException None = new RenridorException(0, string.Empty);

        public RenridorException(int errorCode, string message)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; private set; }
    }
}
