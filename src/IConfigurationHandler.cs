namespace Torritix.Enterprise.Client.Framework
{
    /// <summary>
    /// Configuration Handler interface
    /// <para>ItemOnly</para>
    /// </summary>
    public interface IConfigurationHandler
    {
        /// <summary>
        /// Handler is created
        /// </summary>
        /// <param name="contractName">Configuration contract name</param>
        void OnCreate(string contractName);

        /// <summary>
        /// Handler will be destroyed
        /// </summary>
        void OnDispose();
    }
}
