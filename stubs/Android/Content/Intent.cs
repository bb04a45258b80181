// Stands in for Android.Content.Intent: a request to open something in another app.
namespace Android.Content
{
    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; }
        public Android.Net.Uri Data { get; }
        public string Package { get; private set; }
        public ActivityFlags Flags { get; private set; }

        public Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }
    }
}
