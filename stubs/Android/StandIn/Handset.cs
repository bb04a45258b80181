// Part of the Android stand-in: the phone while one app runs on it: its main thread, its data folder,
// the activity and the Forms app, the pages it shows, the alerts it opened, its timers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using FormsApplication = Xamarin.Forms.Application;

namespace Android.StandIn
{
    sealed class Handset
    {
        /// <summary>The size the app's pages are laid out at, in dp.</summary>
        static readonly Rectangle Window = new Rectangle(0, 0, 360, 640);

        static Handset current;

        readonly object gate = new object();
        readonly List<Alert> alerts = new List<Alert>();
        readonly List<Timer> timers = new List<Timer>();
        readonly Dictionary<Timer, DateTime> due = new Dictionary<Timer, DateTime>();
        readonly List<Exception> errors = new List<Exception>();
        readonly List<string> opened = new List<string>();
        NavigationPage shownNavigation;
        bool started;
        volatile bool ended;

        Handset(string dir, Manifest manifest)
        {
            Dir = dir;
            Manifest = manifest;
            Main = new MainThread(Crash);
        }

        public static Handset Current => Volatile.Read(ref current);

        public static Handset Require()
        {
            return Current ?? throw new InvalidOperationException("No app runs on the device: launch one first (Phone.Launch).");
        }

        /// <summary>The device's data folder: $DEVICE_DIR, read at launch (default ./device).</summary>
        public string Dir { get; }

        public Manifest Manifest { get; }
        public MainThread Main { get; }
        public Android.Content.Context ApplicationContext { get; } = new Android.App.Application();
        public Activity Activity { get; private set; }
        public FormsApplication App { get; private set; }
        public FrameTicker Ticker { get; set; }
        public bool Ended => ended;

        public Alert TopAlert
        {
            get { lock (gate) return alerts.LastOrDefault(); }
        }

        public IReadOnlyList<Exception> Errors
        {
            get { lock (gate) return errors.ToList(); }
        }

        public IReadOnlyList<string> Opened
        {
            get { lock (gate) return opened.ToList(); }
        }

        /// <summary>
        /// Installs the app whose activity this is and starts it: the activity is created and gets
        /// OnCreate, then the app gets Start and its MainPage appears, all on the main thread.
        /// </summary>
        public static Handset Launch(Type activityType)
        {
            var dir = Path.GetFullPath(Environment.GetEnvironmentVariable("DEVICE_DIR") ?? "device");
            Directory.CreateDirectory(dir);
            var manifest = Manifest.Read(Path.Combine(Path.GetDirectoryName(activityType.Assembly.Location), "AndroidManifest.xml"));
            var handset = new Handset(dir, manifest);
            Volatile.Write(ref current, handset);
            handset.Main.Invoke(() =>
            {
                handset.Activity = (Activity)Activator.CreateInstance(activityType);
                handset.Activity.Create(null);
            });
            handset.Main.Invoke(handset.Start);
            return handset;
        }

        /// <summary>Forms.Init: Forms gets the device's platform, screen, resources and property store.</summary>
        public void InitForms()
        {
            Xamarin.Forms.Internals.Ticker.SetDefault(null);
            Device.PlatformServices = new PlatformServices(this);
            Device.Info = new PhoneDisplay();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, PropertyStore>();
            RegisterDependencies(Activity.GetType().Assembly);
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, OnAlert);
        }

        /// <summary>LoadApplication: the app becomes the one shown; its MainPage is put on screen.</summary>
        public void Load(FormsApplication app)
        {
            FormsApplication.SetCurrentApplication(app);
            App = app;
            app.DescendantAdded += (sender, e) => Enable(e.Element);
            app.PropertyChanging += (sender, e) =>
            {
                if (e.PropertyName == nameof(FormsApplication.MainPage) && app.MainPage != null)
                    Hide(app.MainPage);
            };
            app.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(FormsApplication.MainPage) && app.MainPage != null)
                    Show(app.MainPage);
            };
            if (app.MainPage != null)
                Show(app.MainPage);
        }

        /// <summary>Runs after OnCreate, as the activity starts: the app's Start, then its page appears.</summary>
        void Start()
        {
            if (App == null)
                return;
            started = true;
            App.SendStart();
            App.MainPage?.SendAppearing();
        }

        void Show(Page page)
        {
            Enable(page);
            foreach (var element in page.Descendants())
                Enable(element);
            if (page is NavigationPage navigation)
            {
                shownNavigation = navigation;
                navigation.Pushed += OnPushed;
                navigation.Popped += OnPopped;
                navigation.PoppedToRoot += OnPoppedToRoot;
            }
            page.Layout(Window);
            if (started)
                page.SendAppearing();
        }

        void Hide(Page page)
        {
            if (started)
                page.SendDisappearing();
            if (page == shownNavigation)
            {
                shownNavigation.Pushed -= OnPushed;
                shownNavigation.Popped -= OnPopped;
                shownNavigation.PoppedToRoot -= OnPoppedToRoot;
                shownNavigation = null;
            }
        }

        void OnPushed(object sender, NavigationEventArgs e)
        {
            var navigation = (NavigationPage)sender;
            var stack = navigation.Navigation.NavigationStack;
            navigation.Layout(Window);
            if (!started)
                return;
            if (stack.Count > 1)
                stack[stack.Count - 2].SendDisappearing();
            e.Page.SendAppearing();
        }

        void OnPopped(object sender, NavigationEventArgs e)
        {
            if (!started)
                return;
            e.Page.SendDisappearing();
            ((NavigationPage)sender).CurrentPage.SendAppearing();
        }

        void OnPoppedToRoot(object sender, NavigationEventArgs e)
        {
            if (!started)
                return;
            foreach (var page in ((PoppedToRootEventArgs)e).PoppedPages)
                page.SendDisappearing();
            ((NavigationPage)sender).CurrentPage.SendAppearing();
        }

        /// <summary>A native view now stands behind the element: Forms lays it out and lets it show alerts.</summary>
        static void Enable(Element element)
        {
            if (element is VisualElement visual)
                ((IVisualElementController)visual).IsPlatformEnabled = true;
        }

        void OnAlert(Page page, AlertArguments arguments)
        {
            var alert = new Alert(arguments);
            lock (gate)
                alerts.Add(alert);
            Phone.OnAlertOpened(alert);
        }

        /// <summary>The device user presses a button of the top alert: accept, or cancel.</summary>
        public void Answer(bool accept)
        {
            Alert alert;
            lock (gate)
            {
                alert = alerts.LastOrDefault() ?? throw new InvalidOperationException("No alert is open.");
                alerts.Remove(alert);
            }
            Deliver(() => alert.Arguments.SetResult(accept && alert.Accept != null));
        }

        /// <summary>
        /// Runs the app's code that a user's action reaches; what it throws is a crash of the app,
        /// as on a phone, not an error of the action.
        /// </summary>
        public void Deliver(Action appCode)
        {
            try
            {
                appCode();
            }
            catch (Exception error)
            {
                Crash(error);
            }
        }

        /// <summary>Another app opens the address: the device prints it.</summary>
        public void Open(string uri)
        {
            lock (gate)
                opened.Add(uri);
            Console.WriteLine("open: " + uri);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Main.Enqueue(() =>
            {
                if (callback())
                    Arm(timer, interval);
                else
                    lock (gate) due.Remove(timer);
            }), null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
            lock (gate)
                timers.Add(timer);
            Arm(timer, interval);
        }

        void Arm(Timer timer, TimeSpan interval)
        {
            lock (gate)
                due[timer] = DateTime.UtcNow + interval;
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>Time passes on the device: each timer that runs out within the span fires now.</summary>
        public void Elapse(TimeSpan span)
        {
            lock (gate)
                foreach (var entry in due.Where(e => e.Value <= DateTime.UtcNow + span).ToList())
                    entry.Key.Change(TimeSpan.Zero, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Waits until the main thread has nothing to do and no animation runs, so what the screen
        /// shows is settled; gives up after the limit.
        /// </summary>
        public void Settle(TimeSpan limit)
        {
            var quiet = 0;
            var deadline = DateTime.UtcNow + limit;
            while (!ended && DateTime.UtcNow < deadline)
            {
                quiet = Main.IsIdle && !(Ticker?.Running ?? false) ? quiet + 1 : 0;
                if (quiet >= 3)
                    return;
                Thread.Sleep(10);
            }
        }

        /// <summary>The activity finishes: the app goes to sleep, its Properties are saved, the device ends.</summary>
        public void Finish()
        {
            Main.Enqueue(async () =>
            {
                try
                {
                    if (App != null)
                        await App.SendSleepAsync();
                }
                finally
                {
                    Shut();
                }
            });
        }

        /// <summary>The system closes the app as when the user leaves it and it is later removed.</summary>
        public void Close()
        {
            if (ended)
                return;
            var sleep = Main.Invoke(() => App?.SendSleepAsync() ?? Task.CompletedTask);
            try { sleep.Wait(TimeSpan.FromSeconds(10)); } catch (AggregateException) { }
            if (!ended)
                Main.Invoke(Shut);
        }

        /// <summary>The app's process is killed: nothing more runs, nothing is saved.</summary>
        public void Kill()
        {
            if (Main.IsCurrent)
                Shut();
            else if (!ended)
                Main.Invoke(Shut);
        }

        /// <summary>Ends the device, on its main thread: popups go, timers stop, the loop ends.</summary>
        void Shut()
        {
            if (ended)
                return;
            for (int i = PopupNavigation.PopupStack.Count; i > 0; i--)
                PopupNavigation.PopAsync(false);
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            lock (gate)
            {
                foreach (var timer in timers)
                    timer.Dispose();
                timers.Clear();
            }
            Ticker?.Dispose();
            ended = true;
            Main.Stop();
            Phone.OnEnded();
        }

        /// <summary>After the end: the next launch finds the process as new (see ProcessState).</summary>
        public void Forget()
        {
            var assemblies = new List<Assembly>();
            if (Activity != null)
                assemblies.Add(Activity.GetType().Assembly);
            if (App != null)
                assemblies.Add(App.GetType().Assembly);
            ProcessState.Reset(assemblies);
            FormsApplication.ClearCurrent();
            Xamarin.Forms.Internals.Ticker.SetDefault(null);
            Interlocked.CompareExchange(ref current, null, this);
        }

        void Crash(Exception error)
        {
            lock (gate)
                errors.Add(error);
            Console.Error.WriteLine("crash: " + error);
        }

        /// <summary>The services the app's assembly declares with [assembly: Dependency].</summary>
        static void RegisterDependencies(Assembly assembly)
        {
            var register = typeof(DependencyService).GetMethods()
                .Single(m => m.Name == nameof(DependencyService.Register) && m.GetGenericArguments().Length == 1);
            foreach (var attribute in assembly.GetCustomAttributesData().Where(a => a.AttributeType == typeof(DependencyAttribute)))
                register.MakeGenericMethod((Type)attribute.ConstructorArguments[0].Value).Invoke(null, null);
        }
    }
}
