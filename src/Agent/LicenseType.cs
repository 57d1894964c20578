/*
 * Two license levels, with Trial fixed at 0 and Premium at 1.
 */
namespace Torritix.Enterprise.Client.Framework.Agent
{
    public enum LicenseType
    {
        Trial = 0,
        Premium = 1,
    }
}
