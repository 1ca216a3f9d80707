// Stand-in for Mono.Android's Android.Views: views, view groups, menus, the window and the layout inflater reading Resources/layout/*.xml.
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.StandIn;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Widget;
using FFImageLoading.Views;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public enum WindowFeatures
    {
        NoTitle = 1
    }

    [Flags]
    public enum GravityFlags
    {
        Center = 17,
        Top = 48
    }

    public enum TextAlignment
    {
        Center = 4
    }

    public interface IMenu
    {
    }

    public interface IMenuItem
    {
        int ItemId { get; }
    }

    public class Window : Java.Lang.Object
    {
        public bool RequestFeature(WindowFeatures featureId) => true;
    }

    public class View : Java.Lang.Object
    {
        internal string Name;

        public View(Context context)
        {
            Context = context;
        }

        public event EventHandler Click;

        public Context Context { get; }

        public int Id { get; set; }

        public ViewStates Visibility { get; set; }

        public bool Enabled { get; set; } = true;

        public TextAlignment TextAlignment { get; set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        /// <summary>
        /// A disabled view returns false without raising Click here, whereas Android's performClick
        /// calls the click listener regardless of Enabled.
        /// </summary>
        public bool PerformClick()
        {
            if (!Enabled || Click == null)
                return false;
            Click(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// Empty body: the colour is dropped, whereas Android sets it as the view's background.
        /// </summary>
        public void SetBackgroundColor(Color color)
        {
        }

        public void SetBackgroundResource(int resid)
        {
        }

        public View FindViewById(int id) => id == 0 ? null : Find(view => view.Id == id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        internal virtual View Find(Predicate<View> match) => match(this) ? this : null;

        internal virtual IEnumerable<View> Shown => Enumerable.Empty<View>();

        internal virtual string Display() => null;
    }

    public class ViewGroup : View
    {
        internal readonly List<View> Views = new List<View>();

        public ViewGroup(Context context)
            : base(context)
        {
        }

        public void AddView(View child)
        {
            lock (Device.Gate)
                Views.Add(child);
        }

        public void RemoveView(View view)
        {
            lock (Device.Gate)
                Views.Remove(view);
        }

        public void RemoveAllViews()
        {
            lock (Device.Gate)
                Views.Clear();
        }

        internal override View Find(Predicate<View> match)
        {
            lock (Device.Gate)
                return base.Find(match) ?? Views.Select(view => view.Find(match)).FirstOrDefault(view => view != null);
        }

        internal override IEnumerable<View> Shown
        {
            get
            {
                lock (Device.Gate)
                    return Views.ToArray();
            }
        }

        public class LayoutParams : Java.Lang.Object
        {
            /// <summary>
            /// Width and height are discarded.
            /// </summary>
            public LayoutParams(int width, int height)
            {
            }
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        private static readonly XNamespace _android = "http://schemas.android.com/apk/res/android";
        private readonly Context _context;

        private LayoutInflater(Context context)
        {
            _context = context;
        }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        /// <summary>
        /// Parses the layout XML under Resources/layout in the base directory at run time; a root
        /// that is not attached to is ignored, though Android uses it to build layout parameters.
        /// </summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var name = Device.Name("Layout", resource) ?? throw new InvalidOperationException($"layout {resource} assente in Resource.Layout");
            var view = Create(XElement.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "layout", name + ".xml")));
            if (!attachToRoot)
                return view;
            root.AddView(view);
            return root;
        }

        private View Create(XElement element)
        {
            string Attribute(string name) => (string)element.Attribute(_android + name);
            var tag = element.Name.LocalName;
            // Unknown tags give a plain ViewGroup or View here, where Android's inflater throws an
            // InflateException.
            var view = tag == "include"
                ? Inflate(Device.Id("Layout", ((string)element.Attribute("layout")).Split('/')[1]), null, false)
                : tag.Split('.').Last() switch
                {
                    "TextView" => new TextView(_context),
                    "EditText" => new EditText(_context),
                    "Button" => new Button(_context),
                    "SwitchCompat" => new SwitchCompat(_context),
                    "ImageView" => new ImageView(_context),
                    "ImageViewAsync" => new ImageViewAsync(_context),
                    "LinearLayout" => new LinearLayout(_context),
                    "RelativeLayout" => new RelativeLayout(_context),
                    "FrameLayout" => new FrameLayout(_context),
                    "ScrollView" => new ScrollView(_context),
                    "CardView" => new CardView(_context),
                    "RecyclerView" => new RecyclerView(_context),
                    "Toolbar" => new Toolbar(_context),
                    "TabLayout" => new TabLayout(_context),
                    "ViewPager" => new ViewPager(_context),
                    _ => element.HasElements ? new ViewGroup(_context) : new View(_context)
                };
            // Only id, visibility, enabled, text, hint, checked and src are read; all other
            // attributes are ignored.
            var id = Attribute("id");
            if (id != null)
            {
                view.Name = id.Split('/')[1];
                view.Id = Device.Id("Id", view.Name);
            }
            view.Visibility = Attribute("visibility") switch
            {
                "gone" => ViewStates.Gone,
                "invisible" => ViewStates.Invisible,
                _ => view.Visibility
            };
            if (tag == "include")
                return view;
            view.Enabled = Attribute("enabled") != "false";
            if (view is TextView text)
            {
                text.Text = Attribute("text");
                text.Hint = Attribute("hint");
            }
            if (view is CompoundButton button)
                button.Checked = Attribute("checked") == "true";
            if (view is ImageView image)
                image.Source = Attribute("src");
            if (view is ViewGroup group)
                foreach (var child in element.Elements())
                    group.AddView(Create(child));
            return view;
        }
    }
}
