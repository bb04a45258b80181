// Stands in for Android.OS.Bundle: an activity's saved state; a fresh start has none.
namespace Android.OS
{
    public class Bundle
    {
    }
}
