// Part of the Android stand-in: an alert dialog the app opened (Page.DisplayAlert).
using Xamarin.Forms.Internals;

namespace Android.StandIn
{
    /// <summary>An open alert; the device user answers it with Phone.Answer.</summary>
    public sealed class Alert
    {
        internal Alert(AlertArguments arguments)
        {
            Arguments = arguments;
        }

        internal AlertArguments Arguments { get; }

        public string Title => Arguments.Title;
        public string Message => Arguments.Message;

        /// <summary>The accept button's text; null when the alert has only one button.</summary>
        public string Accept => Arguments.Accept;

        public string Cancel => Arguments.Cancel;

        /// <summary>One line: "Title: Message [Accept] [Cancel]".</summary>
        public override string ToString()
        {
            var text = string.IsNullOrEmpty(Title) ? Message : Title + ": " + Message;
            if (Accept != null)
                text += " [" + Accept + "]";
            return ScreenReader.OneLine(text + " [" + Cancel + "]");
        }
    }
}
