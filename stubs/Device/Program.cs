// Stands in for the Android phone the app is installed on: it launches the app's main activity, shows
// the screen as text and reads the user's actions from standard input, one a line.
using System;
using System.Reflection;
using Android.StandIn;

namespace TalroRen.Device
{
    static class Program
    {
        const string Help = "commands: show, tap TEXT, type FIELD = VALUE, submit FIELD, ok, cancel, back, scan CODE, sign, sleep, resume, wait TEXT, quit";
        static readonly TimeSpan WaitLimit = TimeSpan.FromSeconds(30);

        static int Main()
        {
            var quitting = false;
            Phone.AlertOpened += alert => Console.WriteLine("alert: " + alert);
            // When the app ends itself, the program exits at once, where a phone would go back to
            // its home screen; after quit, Main returns instead.
            Phone.Ended += () =>
            {
                Console.WriteLine("app closed");
                if (!quitting)
                    Environment.Exit(0);
            };
            Phone.Launch(Assembly.Load("TalroRen.Droid"));
            Console.Write(Phone.Screen());

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0)
                    continue;
                if (line == "quit")
                    break;
                try
                {
                    Run(line);
                }
                catch (InvalidOperationException error)
                {
                    Console.WriteLine("error: " + error.Message);
                }
            }
            quitting = true;
            Phone.End();
            return 0;
        }

        static void Run(string line)
        {
            var space = line.IndexOf(' ');
            var command = space < 0 ? line : line.Substring(0, space);
            var argument = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (command)
            {
                case "show":
                    Console.Write(Phone.Screen());
                    break;
                case "tap":
                    Phone.Tap(argument);
                    break;
                case "type":
                    // The line is trimmed, so "type FIELD =" with nothing after it empties the field.
                    var equals = (argument + " ").IndexOf(" = ", StringComparison.Ordinal);
                    if (equals < 0)
                        throw new InvalidOperationException("type FIELD = VALUE");
                    Phone.Type(argument.Substring(0, equals).Trim(), argument.Substring(Math.Min(equals + 3, argument.Length)));
                    break;
                case "submit":
                    Phone.Submit(argument);
                    break;
                case "ok":
                    Phone.Answer(true);
                    break;
                case "cancel":
                    Phone.Answer(false);
                    break;
                case "back":
                    Phone.Back();
                    break;
                case "scan":
                    Phone.Scan(argument);
                    break;
                case "sign":
                    Phone.Sign();
                    break;
                case "sleep":
                    Phone.Sleep();
                    break;
                case "resume":
                    Phone.Resume();
                    break;
                case "wait":
                    Console.WriteLine(Phone.WaitFor(argument, WaitLimit) ? "found: " + argument : "not found: " + argument);
                    break;
                default:
                    Console.WriteLine(Help);
                    break;
            }
        }
    }
}
