// Stand-in for an Android device: runs the app's activities on one UI thread, shows the top screen as text and takes typed commands.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Plugin.Connectivity;

namespace Android.StandIn
{
    public static class Device
    {
        internal static readonly object Gate = new object();
        private static readonly XNamespace _android = "http://schemas.android.com/apk/res/android";
        private static readonly List<Activity> _stack = new List<Activity>();
        private static readonly List<Dialog> _dialogs = new List<Dialog>();
        private static readonly List<string> _notices = new List<string>();
        private static readonly HashSet<string> _granted = new HashSet<string>();
        private static Dictionary<string, Dictionary<string, int>> _resources = new Dictionary<string, Dictionary<string, int>>();
        private static XElement _manifest = new XElement("manifest");
        private static UiLoop _ui;
        private static Application _application;

        public static Activity Activity
        {
            get
            {
                lock (Gate)
                    return _stack.LastOrDefault();
            }
        }

        internal static string PackageName => (string)_manifest.Attribute("package");

        internal static string VersionName => (string)_manifest.Attribute(_android + "versionName");

        public static void Start(Assembly app)
        {
            Quit();
            _resources = app.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Layout") != null)?.GetNestedTypes().ToDictionary(
                t => t.Name, t => t.GetFields().Where(f => f.FieldType == typeof(int)).ToDictionary(f => f.Name, f => (int)f.GetValue(null)))
                ?? new Dictionary<string, Dictionary<string, int>>();
            var manifest = Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml");
            _manifest = File.Exists(manifest) ? XElement.Load(manifest) : new XElement("manifest");
            lock (Gate)
            {
                _dialogs.Clear();
                _notices.Clear();
                _granted.Clear();
            }
            _ui = new UiLoop();
            Invoke(() =>
            {
                var type = app.GetTypes().FirstOrDefault(t => t.IsDefined(typeof(ApplicationAttribute)));
                _application = type == null ? new Application() : (Application)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                    null, new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer }, null);
                Application.Context = _application;
                _application.OnCreate();
                Launch(new Intent(_application, app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)), null, -1, null);
            });
        }

        public static string Run(string command)
        {
            var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.FirstOrDefault() == "quit")
                Quit();
            else if (words.FirstOrDefault() == "wait")
                Thread.Sleep(words.Length > 1 && int.TryParse(words[1], out var ms) ? ms : 1000);
            else if (_ui != null)
                Invoke(() => Execute(command, words));
            return Screen();
        }

        public static string Screen()
        {
            var ui = _ui;
            if (ui == null)
                return "(spento)";
            string screen = null;
            using var done = new ManualResetEventSlim();
            void Settle(int rounds)
            {
                if (rounds > 0 && ui.Pending > 0)
                {
                    ui.Post(_ => Settle(rounds - 1), null);
                    return;
                }
                try
                {
                    screen = Render();
                }
                finally
                {
                    done.Set();
                }
            }
            ui.Post(_ => Settle(20), null);
            done.Wait();
            return screen;
        }

        public static bool WaitFor(string text, int timeoutMs = 10000)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (!Screen().Contains(text))
            {
                if (watch.ElapsedMilliseconds > timeoutMs)
                    return false;
                Thread.Sleep(100);
            }
            return true;
        }

        public static void Quit()
        {
            var ui = _ui;
            if (ui == null)
                return;
            Invoke(() =>
            {
                foreach (var activity in _stack.AsEnumerable().Reverse().ToArray())
                {
                    activity.PerformPause();
                    activity.PerformDestroy();
                }
            });
            lock (Gate)
                _stack.Clear();
            _ui = null;
            ui.Stop();
        }

        internal static void Post(Action action) => _ui?.Post(_ => action(), null);

        internal static void RunOnUiThread(Action action)
        {
            if (Thread.CurrentThread == _ui?.Thread)
                action();
            else
                Post(action);
        }

        internal static void Launch(Intent intent, Activity caller, int requestCode, Fragment fragment)
        {
            // An intent without a component only leaves a notice on the screen in this stub,
            // unlike Android, which resolves an implicit intent to a matching activity or throws
            // when none matches.
            if (intent.Component == null)
            {
                Notice($"intent: {intent.Action} {intent.Data}".TrimEnd());
                return;
            }
            if (fragment != null)
                caller.FragmentRequests["r" + requestCode] = fragment;
            Post(() =>
            {
                var activity = (Activity)Activator.CreateInstance(intent.Component);
                activity.Intent = intent;
                activity.Caller = caller;
                activity.RequestCode = requestCode;
                activity.Attach(_application);
                // The activity below is paused but never stopped here, unlike Android, which also
                // calls OnStop once the new activity covers it.
                var below = Activity;
                below?.PerformPause();
                lock (Gate)
                    _stack.Add(activity);
                activity.PerformCreate();
            });
        }

        internal static void Finish(Activity activity)
        {
            if (activity.IsFinishing)
                return;
            activity.IsFinishing = true;
            Post(() =>
            {
                var top = activity == Activity;
                activity.PerformPause();
                lock (Gate)
                {
                    _stack.Remove(activity);
                    // Dialogs of a finished activity are dropped without any report here, unlike
                    // Android, which logs a leaked window when an activity finishes with a dialog
                    // still showing.
                    _dialogs.RemoveAll(dialog => dialog.Owner == activity);
                }
                if (activity.RequestCode >= 0)
                    activity.Caller?.Results.Add((activity.RequestCode, activity.ResultCode, activity.ResultData));
                if (top)
                    Activity?.PerformRestart();
                activity.PerformDestroy();
            });
        }

        internal static void RequestPermissions(Activity host, Fragment fragment, string[] permissions, int requestCode)
        {
            if (fragment != null)
                host.FragmentRequests["p" + requestCode] = fragment;
            Post(() =>
            {
                // A permission is granted exactly when the manifest declares it, with no prompt,
                // unlike Android, which asks the user for dangerous permissions and lets the user
                // deny them.
                var declared = _manifest.Elements("uses-permission").Select(e => (string)e.Attribute(_android + "name")).Intersect(permissions).ToList();
                lock (Gate)
                    _granted.UnionWith(declared);
                host.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => declared.Contains(p) ? Permission.Granted : Permission.Denied).ToArray());
            });
        }

        /// <summary>
        /// Only permissions granted through RequestPermissions since Start count here, unlike
        /// Android, where normal permissions declared in the manifest are granted at install.
        /// </summary>
        internal static Permission CheckPermission(string permission)
        {
            lock (Gate)
                return _granted.Contains(permission) ? Permission.Granted : Permission.Denied;
        }

        internal static void ShowDialog(Dialog dialog, bool show)
        {
            lock (Gate)
            {
                _dialogs.Remove(dialog);
                if (show)
                    _dialogs.Add(dialog);
            }
        }

        internal static void Notice(string line)
        {
            lock (Gate)
                _notices.Add(Flat(line));
        }

        internal static void Error(Exception e)
        {
            while ((e is TargetInvocationException || e is AggregateException) && e.InnerException != null)
                e = e.InnerException;
            if (e is DeviceException)
            {
                Notice("errore: " + e.Message);
                return;
            }
            Console.Error.WriteLine(e);
            var frame = new System.Diagnostics.StackTrace(e, true).GetFrames().FirstOrDefault(f => f.GetFileName() != null);
            Notice($"errore: {e.GetType().Name}: {e.Message}" + (frame == null ? "" : $" ({Path.GetFileName(frame.GetFileName())}:{frame.GetFileLineNumber()})"));
        }

        internal static int Id(string kind, string name) => _resources.TryGetValue(kind, out var ids) && ids.TryGetValue(name, out var id) ? id : 0;

        internal static string Name(string kind, int id) => _resources.TryGetValue(kind, out var ids) ? ids.FirstOrDefault(pair => pair.Value == id).Key : null;

        private static void Invoke(Action action) => _ui.Send(_ =>
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Error(e);
            }
        }, null);

        private static void Execute(string command, string[] words)
        {
            var top = Activity ?? throw new DeviceException("l'app è chiusa");
            var dialog = Dialogs(top).LastOrDefault();
            switch (words.FirstOrDefault())
            {
                case null:
                case "show":
                    break;
                case "tap" when dialog is AlertDialog alert && words.Length == 2 && (words[1] == "positive" || words[1] == "negative"):
                    alert.Press(words[1] == "positive");
                    break;
                case "tap" when words.Length == 3 && int.TryParse(words[2], out var position) && Resolve(top, words.Skip(1).Take(1)) is TabLayout tabs:
                    (tabs.GetTabAt(position) ?? throw new DeviceException($"{words[1]} non ha la scheda {position}")).Select();
                    break;
                case "tap":
                case "switch":
                    var view = Resolve(top, words.Skip(1));
                    if (words[0] == "switch" && !(view is CompoundButton))
                        throw new DeviceException($"{words[^1]} non è un interruttore");
                    if (view is CompoundButton button)
                        button.Checked = !button.Checked;
                    view.PerformClick();
                    break;
                case "type":
                    var rest = command.Trim().Substring(4).TrimStart();
                    var space = rest.IndexOf(' ');
                    var edit = Resolve(top, new[] { space < 0 ? rest : rest.Substring(0, space) }) as EditText ?? throw new DeviceException("non è un campo di testo");
                    edit.Text = space < 0 ? string.Empty : rest.Substring(space + 1);
                    break;
                case "swipe" when words.Length > 2 && int.TryParse(words[^1], out var item):
                    var list = Resolve(top, words.Skip(1).SkipLast(1)) as RecyclerView ?? throw new DeviceException($"{words[^2]} non è una lista");
                    var holder = list.Holders.ElementAtOrDefault(item) ?? throw new DeviceException($"{words[^2]} non ha l'elemento {item}");
                    var callback = list.TouchHelper?.Handler;
                    // The callback gets the lowest allowed swipe bit, unlike Android, where the
                    // direction comes from the gesture: SimpleItemTouchHelperCallback gives swipe
                    // flags 16|32 = 48 in bits 8 to 15, so directions is 48 and 48 & -48 = 16,
                    // Start.
                    var directions = callback == null || !callback.IsItemViewSwipeEnabled ? 0 : (callback.GetMovementFlags(list, holder) >> 8) & 255;
                    if (directions == 0)
                        throw new DeviceException($"{words[^2]} non si può scorrere");
                    callback.OnSwiped(holder, directions & -directions);
                    break;
                case "up":
                    top.OnOptionsItemSelected(new MenuItem(Resource.Id.Home));
                    break;
                case "back":
                    if (dialog == null)
                        top.OnBackPressed();
                    else if (dialog.Cancelable)
                        dialog.Dismiss();
                    break;
                case "net" when words.Length == 2 && (words[1] == "on" || words[1] == "off"):
                    CrossConnectivity.Current.SetNetworkOn(words[1] == "on");
                    break;
                default:
                    throw new DeviceException($"comando sconosciuto: {command.Trim()}");
            }
        }

        private static View Resolve(Activity top, IEnumerable<string> path)
        {
            lock (Gate)
            {
                View view = top.Content;
                var name = top.GetType().Name;
                foreach (var step in path)
                {
                    if (int.TryParse(step, out var index))
                        view = ((view as RecyclerView)?.Holders.ElementAtOrDefault(index) ?? throw new DeviceException($"{name} non ha l'elemento {index}")).ItemView;
                    else
                        view = Search(view, step) ?? throw new DeviceException($"nessuna vista {step} visibile in {name}");
                    name = step;
                }
                return view;
            }
        }

        private static View Search(View parent, string name)
        {
            foreach (var child in parent.Shown.Where(v => v.Visibility == ViewStates.Visible))
            {
                var found = NameOf(child) == name ? child : Search(child, name);
                if (found != null)
                    return found;
            }
            return null;
        }

        private static string NameOf(View view) => view.Name ?? (view.Id == 0 ? null : Name("Id", view.Id));

        private static Dialog[] Dialogs(Activity top)
        {
            lock (Gate)
                return _dialogs.Where(dialog => dialog.Owner == top).ToArray();
        }

        private static string Render()
        {
            lock (Gate)
            {
                var top = Activity;
                var text = new StringBuilder(top == null ? "(app chiusa)\n" : $"[{top.GetType().Name}]\n");
                if (top != null)
                {
                    Draw(text, top.Content, 0);
                    foreach (var dialog in Dialogs(top))
                        text.AppendLine(Flat(dialog.Display()));
                }
                foreach (var notice in _notices)
                    text.AppendLine(notice);
                _notices.Clear();
                return text.ToString().TrimEnd();
            }
        }

        private static void Draw(StringBuilder text, View view, int depth)
        {
            if (view.Visibility != ViewStates.Visible)
                return;
            var name = NameOf(view);
            var shown = Flat(view.Display());
            if (name != null || !string.IsNullOrEmpty(shown))
            {
                text.Append(' ', depth * 2).AppendLine(name == null ? shown : string.IsNullOrEmpty(shown) ? name : $"{name}: {shown}");
                depth++;
            }
            if (view is RecyclerView list)
                for (var i = 0; i < list.Holders.Count; i++)
                {
                    text.Append(' ', depth * 2).AppendLine($"[{i}]");
                    Draw(text, list.Holders[i].ItemView, depth + 1);
                }
            foreach (var child in view.Shown)
                Draw(text, child, depth);
        }

        private static string Flat(string text) => text?.Replace("\r\n", " - ").Replace("\n", " - ");

        private sealed class DeviceException : Exception
        {
            public DeviceException(string message)
                : base(message)
            {
            }
        }

        private sealed class MenuItem : Java.Lang.Object, IMenuItem
        {
            public MenuItem(int itemId)
            {
                ItemId = itemId;
            }

            public int ItemId { get; }
        }
    }

    internal sealed class UiLoop : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback Callback, object State)> _queue = new BlockingCollection<(SendOrPostCallback, object)>();
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        internal readonly Thread Thread;

        public UiLoop()
        {
            Thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            Thread.Start();
        }

        internal int Pending => _queue.Count;

        public override void Post(SendOrPostCallback d, object state)
        {
            if (!_stop.IsCancellationRequested)
                _queue.Add((d, state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == Thread)
            {
                d(state);
                return;
            }
            using var done = new ManualResetEventSlim();
            Post(_ =>
            {
                try
                {
                    d(state);
                }
                finally
                {
                    done.Set();
                }
            }, null);
            done.Wait();
        }

        public override SynchronizationContext CreateCopy() => this;

        internal void Stop() => _stop.Cancel();

        private void Loop()
        {
            SetSynchronizationContext(this);
            try
            {
                foreach (var (callback, state) in _queue.GetConsumingEnumerable(_stop.Token))
                {
                    try
                    {
                        callback(state);
                    }
                    catch (Exception e)
                    {
                        // An exception from a queued callback is logged and shown as a notice
                        // while the loop keeps running, unlike Android, where an uncaught
                        // exception on the main thread ends the app.
                        Device.Error(e);
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
        }
    }
}
