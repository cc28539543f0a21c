// Stand-in for the Windows Runtime's XAML host (Windows.UI.Xaml), which exists only on Windows: it
// creates, launches, activates and suspends the app, and runs the app's work on one UI thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Xml.Linq;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;

namespace Windows.UI.Xaml
{
    public delegate void ApplicationInitializationCallback(ApplicationInitializationCallbackParams p);

    public sealed class ApplicationInitializationCallbackParams
    {
    }

    public sealed class DebugSettings
    {
        public bool EnableFrameRateCounter { get; set; }
    }

    public class Application
    {
        private static readonly UIThread ui = new UIThread();

        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public DebugSettings DebugSettings { get; } = new DebugSettings();

        public IDictionary<object, object> Resources { get; } = new Dictionary<object, object>();

        public event EventHandler<SuspendingEventArgs> Suspending;

        /// <summary>
        /// Creates the app and launches it on the UI thread, as the generated Main does.
        /// </summary>
        public static void Start(ApplicationInitializationCallback callback)
        {
            ui.Run(() =>
            {
                callback(new ApplicationInitializationCallbackParams());
                Current.OnLaunched(new LaunchActivatedEventArgs());
            });
        }

        // The host's side. Each call runs on the UI thread and returns once the app's work has ended.

        public void Run(Action work) => ui.Run(work);

        public void Activate(IActivatedEventArgs args) => ui.Run(() => OnActivated(args));

        public void Suspend() => ui.Run(() => Suspending?.Invoke(this, new SuspendingEventArgs()));

        protected virtual void OnLaunched(LaunchActivatedEventArgs args)
        {
        }

        protected virtual void OnActivated(IActivatedEventArgs args)
        {
        }

        /// <summary>
        /// Does what the XAML compiler generates: creates each entry of Application.Resources in
        /// the class's .xaml and keeps it under its x:Key.
        /// </summary>
        protected void InitializeComponent()
        {
            var resources = LoadXaml(this).Elements().Where(e => e.Name.LocalName == "Application.Resources");
            foreach (var entry in resources.Elements())
            {
                var typeName = entry.Name.NamespaceName.Substring("using:".Length) + "." + entry.Name.LocalName;
                var key = (string)entry.Attribute(XName.Get("Key", "http://schemas.microsoft.com/winfx/2006/xaml"));
                Resources[key] = Activator.CreateInstance(GetType().Assembly.GetType(typeName, true));
            }
        }

        /// <summary>
        /// Loads the .xaml of a component's class from the app folder (ms-appx:///).
        /// </summary>
        internal static XElement LoadXaml(object component) =>
            XElement.Load(Path.Combine(AppContext.BaseDirectory, component.GetType().Name + ".xaml"));
    }

    public sealed class Window
    {
        public static Window Current { get; } = new Window();

        public object Content { get; set; }

        /// <summary>
        /// Shows the window; there is no screen here.
        /// </summary>
        public void Activate()
        {
        }
    }

    /// <summary>
    /// The app's UI thread: runs posted work one item at a time and counts the async void
    /// operations that the work starts.
    /// </summary>
    internal sealed class UIThread : SynchronizationContext
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private readonly object gate = new object();
        private int pending;
        private ExceptionDispatchInfo error;

        public UIThread()
        {
            new Thread(Loop) { IsBackground = true, Name = "UI" }.Start();
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            OperationStarted();
            queue.Add(() => d(state));
        }

        public override void OperationStarted()
        {
            lock (gate) pending++;
        }

        public override void OperationCompleted()
        {
            lock (gate) if (--pending == 0) Monitor.PulseAll(gate);
        }

        /// <summary>
        /// Runs work on this thread and returns once it, and all the work it started, has ended;
        /// rethrows what the app's work threw.
        /// </summary>
        public void Run(Action work)
        {
            if (Current == this)
            {
                work();
                return;
            }
            Post(_ => work(), null);
            lock (gate) while (pending > 0) Monitor.Wait(gate);
            Interlocked.Exchange(ref error, null)?.Throw();
        }

        private void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var work in queue.GetConsumingEnumerable())
            {
                try
                {
                    work();
                }
                catch (Exception e)
                {
                    error = error ?? ExceptionDispatchInfo.Capture(e);
                }
                OperationCompleted();
            }
        }
    }
}
