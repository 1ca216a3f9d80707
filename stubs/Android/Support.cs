// Stand-in for the Android support libraries v4 (fragments, view pager), v7 (AppCompat, action bar, alert dialog, toolbar) and design (tabs, snackbar).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.StandIn;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace Android.Support.V4.App
{
    public class Fragment : Java.Lang.Object
    {
        internal FragmentManager Manager;
        internal ViewGroup Container;
        internal bool Created;
        internal bool Resumed;

        public FragmentActivity Activity { get; internal set; }

        public Context Context => Activity;

        public Views.View View { get; internal set; }

        public FragmentManager FragmentManager => Manager;

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnResume()
        {
        }

        public virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        public void StartActivity(Intent intent) => Activity.StartActivity(intent);

        public void StartActivityForResult(Intent intent, int requestCode) => Device.Launch(intent, Activity, requestCode, this);

        public void RequestPermissions(string[] permissions, int requestCode) => Device.RequestPermissions(Activity, this, permissions, requestCode);

        internal void PerformResume()
        {
            if (!Resumed)
            {
                Resumed = true;
                OnResume();
            }
        }

        internal void PerformPause()
        {
            if (Resumed)
            {
                Resumed = false;
                OnPause();
            }
        }
    }

    public class FragmentActivity : Activity
    {
        private FragmentManager _manager;

        public FragmentManager SupportFragmentManager => _manager ??= new FragmentManager(this, null);

        public override void OnBackPressed()
        {
            if (!SupportFragmentManager.PopBackStackImmediate())
                base.OnBackPressed();
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        private readonly FragmentActivity _host;
        private readonly Fragment _parent;
        private readonly Stack<(Fragment Added, List<Fragment> Removed)> _backStack = new Stack<(Fragment, List<Fragment>)>();

        internal FragmentManager(FragmentActivity host, Fragment parent)
        {
            _host = host;
            _parent = parent;
        }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        public bool PopBackStackImmediate()
        {
            if (_backStack.Count == 0)
                return false;
            var (added, removed) = _backStack.Pop();
            var container = added.Container;
            Remove(added, true);
            foreach (var fragment in removed)
                Add(fragment, container);
            return true;
        }

        internal void Replace(int containerViewId, Fragment fragment, bool addToBackStack)
        {
            var root = _parent == null ? _host.Content : _parent.View;
            var container = root?.FindViewById(containerViewId) as ViewGroup
                ?? throw new InvalidOperationException($"nessun contenitore {Device.Name("Id", containerViewId)} per il fragment");
            var removed = _host.Fragments.Where(f => f.Manager == this && f.Container.Id == containerViewId).ToList();
            foreach (var old in removed)
                Remove(old, !addToBackStack);
            Add(fragment, container);
            if (addToBackStack)
                _backStack.Push((fragment, removed));
        }

        internal void Add(Fragment fragment, ViewGroup container)
        {
            fragment.Activity = _host;
            fragment.Manager = this;
            fragment.Container = container;
            _host.Fragments.Add(fragment);
            if (!fragment.Created)
            {
                fragment.Created = true;
                fragment.OnCreate(null);
            }
            fragment.View = fragment.OnCreateView(LayoutInflater.From(_host), container, null);
            if (fragment.View != null)
                container.AddView(fragment.View);
            if (_host.Resumed)
                fragment.PerformResume();
        }

        private void Remove(Fragment fragment, bool destroy)
        {
            fragment.PerformPause();
            fragment.Container.RemoveView(fragment.View);
            fragment.View = null;
            _host.Fragments.Remove(fragment);
            if (destroy)
                fragment.OnDestroy();
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManager _manager;
        private int _containerViewId;
        private Fragment _fragment;
        private bool _addToBackStack;

        internal FragmentTransaction(FragmentManager manager)
        {
            _manager = manager;
        }

        /// <summary>
        /// Only the last Replace is kept, so a second call overwrites the first. An Android
        /// transaction records every operation.
        /// </summary>
        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            _containerViewId = containerViewId;
            _fragment = fragment;
            return this;
        }

        /// <summary>
        /// Animations are ignored here, while Android plays them during the transaction.
        /// </summary>
        public FragmentTransaction SetCustomAnimations(int enter, int exit) => this;

        public FragmentTransaction AddToBackStack(string name)
        {
            _addToBackStack = true;
            return this;
        }

        public int Commit()
        {
            Device.Post(() => _manager.Replace(_containerViewId, _fragment, _addToBackStack));
            // This always returns 0. Android returns the back-stack entry's identifier, or a
            // negative number when AddToBackStack was not called.
            return 0;
        }
    }

    public abstract class FragmentPagerAdapter : PagerAdapter
    {
        internal readonly FragmentManager Manager;

        public FragmentPagerAdapter(FragmentManager fm)
        {
            Manager = fm;
        }

        public abstract Fragment GetItem(int position);
    }
}

namespace Android.Support.V4.View
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }

        public virtual ICharSequence GetPageTitleFormatted(int position) => null;
    }

    public class ViewPager : ViewGroup
    {
        private Fragment[] _pages = new Fragment[0];
        private PagerAdapter _adapter;
        private int _currentItem;

        public ViewPager(Context context)
            : base(context)
        {
        }

        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                _adapter = value;
                // A null adapter throws NullReferenceException here, whereas Android's ViewPager
                // accepts null.
                _pages = new Fragment[value.Count];
                Device.Post(Populate);
            }
        }

        public int CurrentItem
        {
            get => _currentItem;
            set
            {
                // The value is not clamped as it is on Android. An item past the last page creates
                // nothing and shows no page, instead of moving to the last page.
                _currentItem = value;
                Populate();
            }
        }

        public void SetCurrentItem(int item, bool smoothScroll) => CurrentItem = item;

        // as Android's default: the current page and one on each side
        private void Populate()
        {
            // Pages are only ever added, never detached when the current item moves away from
            // them, unlike FragmentPagerAdapter on Android.
            if (_adapter is FragmentPagerAdapter adapter)
                for (var i = Math.Max(0, _currentItem - 1); i <= Math.Min(_pages.Length - 1, _currentItem + 1); i++)
                {
                    if (_pages[i] != null)
                        continue;
                    _pages[i] = adapter.GetItem(i);
                    adapter.Manager.Add(_pages[i], this);
                }
        }

        internal override IEnumerable<Views.View> Shown => _pages.Skip(_currentItem).Take(1).Where(page => page?.View != null).Select(page => page.View);
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : FragmentActivity
    {
        public ActionBar SupportActionBar { get; private set; }

        public void SetSupportActionBar(Toolbar toolbar) => SupportActionBar = toolbar == null ? null : new ActionBar(toolbar);
    }

    public class ActionBar : Java.Lang.Object
    {
        private readonly Toolbar _toolbar;

        internal ActionBar(Toolbar toolbar)
        {
            _toolbar = toolbar;
        }

        public string Title
        {
            get => _toolbar.Title;
            set => _toolbar.Title = value;
        }

        /// <summary>
        /// This setter and the two below do nothing, while on Android they change the action bar's
        /// display.
        /// </summary>
        public void SetHomeButtonEnabled(bool enabled)
        {
        }

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
        {
        }

        public void SetDisplayShowTitleEnabled(bool showTitle)
        {
        }
    }

    public class AlertDialog : Dialog
    {
        private string _title;
        private string _message;
        private string _positive;
        private string _negative;
        private EventHandler<DialogClickEventArgs> _onPositive;
        private EventHandler<DialogClickEventArgs> _onNegative;

        protected AlertDialog(Context context)
            : base(context)
        {
        }

        internal void Press(bool positive)
        {
            Dismiss();
            (positive ? _onPositive : _onNegative)?.Invoke(this, new DialogClickEventArgs(positive ? -1 : -2));
        }

        internal override string Display() => "dialog: " + string.Join(" - ", new[] { _title, _message }.Where(s => !string.IsNullOrEmpty(s)))
            + (_positive == null ? "" : $" [positive: {_positive}]") + (_negative == null ? "" : $" [negative: {_negative}]");

        public class Builder : Java.Lang.Object
        {
            private readonly AlertDialog _dialog;

            public Builder(Context context)
            {
                _dialog = new AlertDialog(context);
            }

            public Builder SetTitle(string title)
            {
                _dialog._title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                _dialog._message = message;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog._positive = text;
                _dialog._onPositive = handler;
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog._negative = text;
                _dialog._onNegative = handler;
                return this;
            }

            public AlertDialog Show()
            {
                // Calling Show again returns the same dialog instance, while Android's Builder
                // creates a new dialog on each show.
                _dialog.Show();
                return _dialog;
            }
        }
    }
}

namespace Android.Support.V7.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context)
            : base(context)
        {
        }

        public string Title { get; set; }

        internal override string Display() => Title;
    }

    public class SwitchCompat : CompoundButton
    {
        public SwitchCompat(Context context)
            : base(context)
        {
        }
    }

    public class CardView : FrameLayout
    {
        public CardView(Context context)
            : base(context)
        {
        }
    }
}

namespace Android.Support.Design.Widget
{
    public class TabLayout : ViewGroup
    {
        private readonly List<Tab> _tabs = new List<Tab>();
        private ViewPager _viewPager;

        public TabLayout(Context context)
            : base(context)
        {
        }

        public int TabCount => _tabs.Count;

        public Tab GetTabAt(int index) => _tabs.ElementAtOrDefault(index);

        public void SetupWithViewPager(ViewPager viewPager)
        {
            _viewPager = viewPager;
            _tabs.Clear();
            for (var i = 0; i < viewPager.Adapter.Count; i++)
                _tabs.Add(new Tab(this, i) { Text = viewPager.Adapter.GetPageTitleFormatted(i)?.ToString() });
        }

        internal override string Display() => string.Join(" ", _tabs.Select(tab => tab.Position == _viewPager?.CurrentItem ? $"*{tab.Label}*" : tab.Label));

        public class Tab : Java.Lang.Object
        {
            private readonly TabLayout _parent;
            private int _icon;

            internal Tab(TabLayout parent, int position)
            {
                _parent = parent;
                Position = position;
            }

            public int Position { get; }

            public string Text { get; set; }

            internal string Label => string.IsNullOrEmpty(Text) ? Device.Name("Drawable", _icon) ?? Position.ToString() : Text;

            public Tab SetIcon(int resId)
            {
                _icon = resId;
                return this;
            }

            public void Select() => _parent._viewPager.CurrentItem = Position;
        }
    }

    public sealed class Snackbar : Java.Lang.Object
    {
        public const int LengthLong = 0;

        private readonly TextView _text;

        private Snackbar(Views.View view, string text)
        {
            _text = new TextView(view.Context) { Id = Device.Id("Id", "snackbar_text"), Text = text };
            var layout = new FrameLayout(view.Context);
            layout.AddView(_text);
            View = layout;
        }

        public Views.View View { get; }

        /// <summary>
        /// The duration is ignored and Show only reports the text, unlike Android, which displays
        /// the bar for that duration.
        /// </summary>
        public static Snackbar Make(Views.View view, string text, int duration) => new Snackbar(view ?? throw new ArgumentNullException(nameof(view)), text);

        public void Show() => Device.Notice("snackbar: " + _text.Text);
    }
}
