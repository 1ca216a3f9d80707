// Stand-in for Mono.Android's Android.Content, Android.Content.PM, Android.Net, Android.OS and Android.Graphics types the app uses.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.StandIn;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public virtual Context ApplicationContext => Application.Context;

        public virtual string PackageName => Device.PackageName;

        public virtual PackageManager PackageManager => new PackageManager();

        public virtual void StartActivity(Intent intent) => Device.Launch(intent, this as Activity, -1, null);

        public virtual Permission CheckSelfPermission(string permission) => Device.CheckPermission(permission);
    }

    public class ContextWrapper : Context
    {
        public Context BaseContext { get; private set; }

        protected virtual void AttachBaseContext(Context @base)
        {
            BaseContext = @base;
        }

        internal void Attach(Context @base) => AttachBaseContext(@base);
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionDial = "android.intent.action.DIAL";

        private readonly Dictionary<string, object> _extras = new Dictionary<string, object>();

        internal readonly Type Component;

        public Intent()
        {
        }

        public Intent(string action, Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public string Action { get; set; }

        public Net.Uri Data { get; }

        public Intent PutExtra(string name, string value) => Put(name, value);

        public Intent PutExtra(string name, int value) => Put(name, value);

        public Intent PutExtra(string name, string[] value) => Put(name, value);

        public Intent PutStringArrayListExtra(string name, IList<string> value) => Put(name, value);

        public string GetStringExtra(string name) => Get<string>(name);

        public IList<string> GetStringArrayListExtra(string name) => Get<IList<string>>(name);

        private Intent Put(string name, object value)
        {
            _extras[name] = value;
            return this;
        }

        /// <summary>
        /// A value stored under another type makes this cast throw InvalidCastException, whereas
        /// Android's getStringExtra returns null for a mismatched type.
        /// </summary>
        private T Get<T>(string name) where T : class => _extras.TryGetValue(name, out var value) ? (T)value : null;
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Granted = 0,
        Denied = -1
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1
    }

    public class PackageManager : Java.Lang.Object
    {
        /// <summary>
        /// The flags and the package name are ignored and a PackageInfo is always returned. Android
        /// throws NameNotFoundException for an unknown package.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => new PackageInfo { VersionName = Device.VersionName };
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; set; }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private string _uri;

        public static Uri Parse(string uriString) => new Uri { _uri = uriString };

        public override string ToString() => _uri;
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, string> _strings = new Dictionary<string, string>();

        public void PutString(string key, string value) => _strings[key] = value;

        public string GetString(string key) => _strings.TryGetValue(key, out var value) ? value : null;

        public void PutInt(string key, int value) => _strings[key] = value.ToString();

        /// <summary>
        /// Ints are stored as strings here, so a numeric string saved with PutString is parsed and
        /// other text throws FormatException. Android returns 0 for a mismatched type.
        /// </summary>
        public int GetInt(string key) => _strings.TryGetValue(key, out var value) ? int.Parse(value) : 0;
    }

    public enum BuildVersionCodes
    {
        JellyBeanMr1 = 17,
        M = 23
    }

    public class Build
    {
        public class VERSION
        {
            /// <summary>
            /// This is fixed at API 23, while on Android it reports the device's own SDK level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.M;
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        private readonly int _argb;

        public Color(int r, int g, int b, int a = 255)
        {
            _argb = (a << 24) | (r << 16) | (g << 8) | b;
        }

        public int ToArgb() => _argb;

        public static Color Orange => new Color(255, 165, 0);

    }
}
