// Stand-in for the Xamarin.Essentials package: the answer to a permission check or request.
namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Disabled,
        Granted,
        Restricted
    }
}
