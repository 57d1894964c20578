namespace Torritix.Enterprise.Client.Framework.Contract.Settings
{
    /// <summary>
    /// A settings change that did not fail: applied or cancelled.
    /// </summary>
    public class SuccessChangeResult : Result
    {
        public SuccessChangeState State { get; }

        public SuccessChangeResult(SuccessChangeState state)
        {
            State = state;
        }
    }

    /// <summary>
    /// What became of a change that did not fail.
    /// </summary>
    public enum SuccessChangeState
    {
        Applied,
        Cancelled,
    }
}
