namespace Torritix.Enterprise.Client.Framework.Contract.Test
{
    /// <summary>
    /// The test contract, named by the shared setting ITest.AllowedNetworkType.
    /// </summary>
    public interface ITest : IContract
    {
    }
}
