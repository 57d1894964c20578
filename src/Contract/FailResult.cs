namespace Torritix.Enterprise.Client.Framework.Contract
{
    /// <summary>
    /// A change that failed, with its code and reason.
    /// </summary>
    public class FailResult : Result
    {
        /// <summary>
        /// Why the change failed.
        /// </summary>
        public FailCode FailCode { get; }

        /// <summary>
        /// The reason shown to the caller.
        /// </summary>
        public DisplayableValue<string> Reason { get; }

        public FailResult(FailCode failCode, DisplayableValue<string> reason)
        {
            FailCode = failCode;
            Reason = reason;
        }
    }
}
