// Stand-in for Microsoft.WindowsAPICodePack.Net.NetworkCategory (Windows API Code Pack, not served by the
// package registry here). Values as the Windows network list manager reports a network's category.
namespace Microsoft.WindowsAPICodePack.Net
{
    /// <summary>
    /// The category (firewall profile) of a network the computer is connected to.
    /// </summary>
    public enum NetworkCategory
    {
        Public = 0,
        Private = 1,
        Authenticated = 2
    }
}
