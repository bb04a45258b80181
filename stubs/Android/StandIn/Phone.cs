// Part of the Android stand-in: the phone's screen and the user's finger, one API for the start
// command (stubs/Device) and the tests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Rg.Plugins.Popup.Services;
using SignaturePad.Forms;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace Android.StandIn
{
    /// <summary>
    /// One app at a time runs on the phone. Every action runs on the phone's main thread and returns
    /// once the main thread is idle and no animation runs, so the screen is settled; work that waits
    /// on the network goes on after it, hence WaitFor.
    /// </summary>
    public static class Phone
    {
        static readonly TimeSpan SettleLimit = TimeSpan.FromSeconds(10);

        /// <summary>Raised, on the main thread, as the app opens an alert.</summary>
        public static event Action<Alert> AlertOpened;

        /// <summary>Raised as the device ends: the app finished, or its process was killed.</summary>
        public static event Action Ended;

        /// <summary>True from a launch until the app finishes or the device is ended.</summary>
        public static bool IsRunning => Handset.Current?.Ended == false;

        /// <summary>The data folder of the running device ($DEVICE_DIR as it was at launch).</summary>
        public static string DeviceDir => Handset.Current?.Dir;

        /// <summary>The alert on top, or null.</summary>
        public static Alert Alert => Handset.Current?.TopAlert;

        /// <summary>The addresses other apps were asked to open since the launch, in order.</summary>
        public static IReadOnlyList<string> Opened => Handset.Current?.Opened ?? new string[0];

        /// <summary>The exceptions the app's UI work threw since the launch (a phone would crash).</summary>
        public static IReadOnlyList<Exception> Errors => Handset.Current?.Errors ?? new Exception[0];

        /// <summary>
        /// Ends the app that runs (see End), then starts the activity: it gets OnCreate, the app gets
        /// Start, its MainPage appears. DEVICE_DIR is read now.
        /// </summary>
        public static void Launch(Type activityType)
        {
            End();
            try
            {
                Handset.Launch(activityType).Settle(SettleLimit);
            }
            catch
            {
                End();
                throw;
            }
        }

        /// <summary>Launches the activity of the assembly whose ActivityAttribute has MainLauncher.</summary>
        public static void Launch(Assembly assembly)
        {
            var launchers = assembly.GetTypes()
                .Where(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                .ToList();
            if (launchers.Count != 1)
                throw new InvalidOperationException(assembly.GetName().Name + " has " + launchers.Count + " main launcher activities.");
            Launch(launchers[0]);
        }

        /// <summary>
        /// The screen as text: the top page's type name (a popup first), one line for each visible
        /// label, button, entry and editor ("placeholder = text"), image (file name), list row (the
        /// texts of its cell), map pin and running activity indicator ("busy"), then the open alert.
        /// </summary>
        public static string Screen()
        {
            var handset = Running();
            return handset.Main.Invoke(() => ScreenReader.Render(ScreenReader.Top(handset.App), handset.TopAlert));
        }

        /// <summary>The page on top (a popup first).</summary>
        public static Page TopPage => Run(() => ScreenReader.Top(Handset.Current.App));

        /// <summary>
        /// Taps the first visible element whose text, placeholder or image file name is the text
        /// (else the first that contains it); the nearest of it and its ancestors that takes a tap
        /// gets it. While an alert is open only its buttons can be tapped.
        /// </summary>
        public static void Tap(string text)
        {
            Act(handset =>
            {
                var alert = handset.TopAlert;
                if (alert != null)
                {
                    if (text != alert.Accept && text != alert.Cancel)
                        throw new InvalidOperationException("An alert is open: " + alert);
                    handset.Answer(text == alert.Accept);
                    return;
                }
                var page = Top(handset);
                var item = ScreenReader.Find(ScreenReader.Items(page), text)
                    ?? throw new InvalidOperationException("No \"" + text + "\" on " + page.GetType().Name + ".");
                handset.Deliver(ScreenReader.Tap(item.Element, text));
            });
        }

        /// <summary>Types the value into the Entry or Editor whose placeholder, x:Name or text is field.</summary>
        public static void Type(string field, string value)
        {
            Act(handset =>
            {
                var input = ScreenReader.Field(Top(handset), field);
                handset.Deliver(() => ((IElementController)input).SetValueFromRenderer(InputView.TextProperty, value));
            });
        }

        /// <summary>
        /// Presses the keyboard's action key in the Entry: it sends Completed. An entry type with a
        /// public InvokeCompleted() has a renderer of its own that calls it on the action key (the
        /// renderers are not compiled here), so the device calls it too.
        /// </summary>
        public static void Submit(string field)
        {
            Act(handset =>
            {
                var entry = ScreenReader.Field(Top(handset), field) as Entry
                    ?? throw new InvalidOperationException("\"" + field + "\" is not an Entry.");
                var method = entry.GetType().GetMethod("InvokeCompleted", System.Type.EmptyTypes);
                var invokeCompleted = method == null ? null : (Action)Delegate.CreateDelegate(typeof(Action), entry, method);
                handset.Deliver(() =>
                {
                    entry.SendCompleted();
                    invokeCompleted?.Invoke();
                });
            });
        }

        /// <summary>Answers the alert on top: accept (its accept button) or cancel.</summary>
        public static void Answer(bool accept)
        {
            Act(handset => handset.Answer(accept));
        }

        /// <summary>
        /// The back key: it cancels an open alert; else the top popup gets it (and goes unless it
        /// takes it); else the MainPage gets it (a NavigationPage pops); unhandled, the activity
        /// finishes.
        /// </summary>
        public static void Back()
        {
            Act(handset =>
            {
                if (handset.TopAlert != null)
                {
                    handset.Answer(false);
                    return;
                }
                handset.Deliver(() =>
                {
                    var popups = PopupNavigation.PopupStack;
                    if (popups.Count > 0)
                    {
                        if (!popups[popups.Count - 1].SendBackButtonPressed())
                            PopupNavigation.PopAsync();
                    }
                    else if (handset.App?.MainPage?.SendBackButtonPressed() != true)
                        handset.Activity.Finish();
                });
            });
        }

        /// <summary>Shows the code to the camera of the scanner view on the top page.</summary>
        public static void Scan(string code)
        {
            Act(handset =>
            {
                var scanner = ScreenReader.First<ZXingScannerView>(Top(handset));
                handset.Deliver(() => scanner.Show(code));
            });
        }

        /// <summary>Draws a stroke on the signature pad of the top page or popup.</summary>
        public static void Sign()
        {
            Act(handset =>
            {
                var pad = ScreenReader.First<SignaturePadView>(Top(handset));
                handset.Deliver(() => pad.DrawStroke(new[]
                {
                    new Point(20, 80), new Point(60, 30), new Point(100, 90), new Point(140, 40), new Point(180, 70)
                }));
            });
        }

        /// <summary>The user leaves the app: it goes to sleep and saves its Properties.</summary>
        public static void Sleep()
        {
            Act(handset => handset.Deliver(handset.App.SendSleep));
        }

        /// <summary>The user comes back to the app.</summary>
        public static void Resume()
        {
            Act(handset => handset.Deliver(handset.App.SendResume));
        }

        /// <summary>Time passes on the device: the timers that run out within the span fire.</summary>
        public static void Elapse(TimeSpan span)
        {
            Act(handset => handset.Elapse(span));
        }

        /// <summary>Reads the screen until it contains the text; false if the time runs out or the app ends.</summary>
        public static bool WaitFor(string text, TimeSpan timeout)
        {
            var deadline = DateTime.UtcNow + timeout;
            while (true)
            {
                var handset = Handset.Current;
                if (handset == null || handset.Ended)
                    return false;
                try
                {
                    if (Screen().Contains(text, StringComparison.Ordinal))
                        return true;
                }
                catch (InvalidOperationException) when (handset.Ended)
                {
                    return false;
                }
                if (DateTime.UtcNow >= deadline)
                    return false;
                Thread.Sleep(50);
            }
        }

        /// <summary>Runs the code on the main thread, as UI code runs, and waits for the screen to settle.</summary>
        public static T Run<T>(Func<T> func)
        {
            var handset = Running();
            var result = handset.Main.Invoke(func);
            handset.Settle(SettleLimit);
            return result;
        }

        public static void Run(Action action)
        {
            Run(() => { action(); return true; });
        }

        /// <summary>
        /// Ends the device, as when the user leaves the app and the system later removes it: a
        /// running app goes to sleep (its Properties are saved), its popups, timers and main thread
        /// end. The next launch then finds the app's static state as a new process has it and
        /// reads DEVICE_DIR anew. Does nothing when no device was launched.
        /// </summary>
        public static void End()
        {
            var handset = Handset.Current;
            if (handset == null)
                return;
            handset.Close();
            handset.Forget();
        }

        internal static void OnAlertOpened(Alert alert)
        {
            AlertOpened?.Invoke(alert);
        }

        internal static void OnEnded()
        {
            Ended?.Invoke();
        }

        static Handset Running()
        {
            var handset = Handset.Require();
            if (handset.Ended)
                throw new InvalidOperationException("The app is not running.");
            return handset;
        }

        static void Act(Action<Handset> action)
        {
            var handset = Running();
            handset.Main.Invoke(() => action(handset));
            handset.Settle(SettleLimit);
        }

        /// <summary>The top page, which a finger can reach only while no alert covers it.</summary>
        static Page Top(Handset handset)
        {
            var alert = handset.TopAlert;
            if (alert != null)
                throw new InvalidOperationException("An alert is open: " + alert);
            return ScreenReader.Top(handset.App) ?? throw new InvalidOperationException("No page is shown.");
        }
    }
}
