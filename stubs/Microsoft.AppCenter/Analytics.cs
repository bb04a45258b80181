// Stand-in for the Microsoft.AppCenter.Analytics package: the service type passed to AppCenter.Start.
namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
    }
}
