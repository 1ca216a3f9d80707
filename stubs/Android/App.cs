// Stand-in for Mono.Android's Android.App types (activities, the application, dialogs) and the platform's Android.Resource ids.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.StandIn;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;

namespace Android
{
    public sealed class Resource
    {
        public sealed class Id
        {
            public const int Content = 16908290;
            public const int Home = 16908332;
        }

        public sealed class Style
        {
            public const int ThemeTranslucentNoTitleBar = 16973840;
        }

        public sealed class Animation
        {
            public const int SlideInLeft = 17432578;
        }
    }
}

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public bool MainLauncher { get; set; }

        public string Icon { get; set; }

        public string Theme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }

    public class Application : ContextWrapper
    {
        public Application()
        {
        }

        protected Application(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        public static Context Context { get; internal set; }

        public virtual void OnCreate()
        {
        }
    }

    public class Activity : ContextWrapper
    {
        internal readonly FrameLayout Content;
        internal readonly List<Fragment> Fragments = new List<Fragment>();
        internal readonly Dictionary<string, Fragment> FragmentRequests = new Dictionary<string, Fragment>();
        internal readonly List<(int Code, Result Result, Intent Data)> Results = new List<(int, Result, Intent)>();
        internal Activity Caller;
        internal int RequestCode = -1;
        internal Result ResultCode;
        internal Intent ResultData;
        internal bool Resumed;

        public Activity()
        {
            Content = new FrameLayout(this) { Id = Resource.Id.Content };
        }

        public Intent Intent { get; set; }

        public Application Application => (Application)Application.Context;

        public Window Window { get; } = new Window();

        public bool IsFinishing { get; internal set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if (FragmentRequests.Remove("r" + requestCode, out var fragment))
                fragment.OnActivityResult(requestCode, resultCode, data);
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            if (FragmentRequests.Remove("p" + requestCode, out var fragment))
                fragment.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual void OnBackPressed() => Finish();

        /// <summary>
        /// The resource id is ignored in this stub, unlike Android, where SetTheme applies that
        /// theme to the activity's views.
        /// </summary>
        public virtual void SetTheme(int resid)
        {
        }

        public virtual void SetContentView(int layoutResID)
        {
            Content.RemoveAllViews();
            LayoutInflater.From(this).Inflate(layoutResID, Content, true);
        }

        public View FindViewById(int id) => Content.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public void StartActivityForResult(Intent intent, int requestCode) => Device.Launch(intent, this, requestCode, null);

        /// <summary>
        /// Both animation ids are ignored in this stub, unlike Android, which uses them for the
        /// next activity transition.
        /// </summary>
        public void OverridePendingTransition(int enterAnim, int exitAnim)
        {
        }

        public void RunOnUiThread(Action action) => Device.RunOnUiThread(action);

        public void RequestPermissions(string[] permissions, int requestCode) => Device.RequestPermissions(this, null, permissions, requestCode);

        public void SetResult(Result resultCode) => SetResult(resultCode, null);

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public void Finish() => Device.Finish(this);

        /// <summary>
        /// OnCreate always gets a null bundle here, unlike Android, which passes the saved state
        /// when it recreates an activity.
        /// </summary>
        internal void PerformCreate()
        {
            OnCreate(null);
            OnStart();
            PerformResume();
        }

        internal void PerformRestart()
        {
            OnRestart();
            OnStart();
            foreach (var (code, result, data) in Results.ToArray())
            {
                Results.RemoveAt(0);
                OnActivityResult(code, result, data);
            }
            PerformResume();
        }

        internal void PerformResume()
        {
            OnResume();
            Resumed = true;
            foreach (var fragment in Fragments.ToArray())
                fragment.PerformResume();
        }

        internal void PerformPause()
        {
            if (!Resumed)
                return;
            foreach (var fragment in Fragments.ToArray())
                fragment.PerformPause();
            Resumed = false;
            OnPause();
        }

        internal void PerformDestroy()
        {
            foreach (var fragment in Fragments.ToArray())
                fragment.OnDestroy();
            OnDestroy();
        }
    }

    public class Dialog : Java.Lang.Object
    {
        internal readonly Activity Owner;
        internal bool Cancelable = true;

        public Dialog(Context context)
        {
            Owner = context as Activity ?? Device.Activity;
        }

        public bool IsShowing { get; private set; }

        public void Show()
        {
            IsShowing = true;
            Device.ShowDialog(this, true);
        }

        public void Dismiss()
        {
            IsShowing = false;
            Device.ShowDialog(this, false);
        }

        internal virtual string Display() => null;
    }

    public enum ProgressDialogStyle
    {
        Spinner = 0,
        Horizontal = 1
    }

    public class ProgressDialog : Dialog
    {
        private string _message;

        public ProgressDialog(Context context)
            : base(context)
        {
        }

        /// <summary>
        /// The title and the indeterminate flag are dropped here and only the message is kept for
        /// Display, unlike Android's ProgressDialog, which shows the title too.
        /// </summary>
        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate, bool cancelable)
        {
            var dialog = new ProgressDialog(context) { _message = message, Cancelable = cancelable };
            dialog.Show();
            return dialog;
        }

        /// <summary>
        /// The style is ignored in this stub, unlike Android, where the horizontal style shows a
        /// progress bar instead of a spinner.
        /// </summary>
        public void SetProgressStyle(ProgressDialogStyle style)
        {
        }

        internal override string Display() => "progress: " + _message;
    }
}
