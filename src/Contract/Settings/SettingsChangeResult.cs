namespace Torritix.Enterprise.Client.Framework.Contract.Settings
{
    /// <summary>
    /// Creates the results of a settings change.
    /// </summary>
    public static class SettingsChangeResult
    {
        /// <summary>
        /// The change was applied.
        /// </summary>
        public static SuccessChangeResult Success()
        {
            return new SuccessChangeResult(SuccessChangeState.Applied);
        }

        /// <summary>
        /// The change was cancelled by a handler of the changing event.
        /// </summary>
        public static SuccessChangeResult Cancel()
        {
            return new SuccessChangeResult(SuccessChangeState.Cancelled);
        }

        /// <summary>
        /// The change failed.
        /// </summary>
        public static FailResult Fail(FailCode failCode, DisplayableValue<string> reason)
        {
            return new FailResult(failCode, reason);
        }
    }
}
