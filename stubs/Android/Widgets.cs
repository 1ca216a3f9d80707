// Stand-in for Mono.Android's Android.Widget: text views, buttons, images, and layouts.
using Android.Content;
using Android.Graphics;
using Android.StandIn;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        private string _text;

        public TextView(Context context)
            : base(context)
        {
        }

        public string Text
        {
            get => _text ?? string.Empty;
            set => _text = value;
        }

        public string Hint { get; set; }

        public float TextSize { get; set; }

        public GravityFlags Gravity { get; set; }

        /// <summary>
        /// Empty body: the limit is ignored, whereas Android caps the lines shown.
        /// </summary>
        public void SetMaxLines(int maxLines)
        {
        }

        internal override string Display() => Text.Length == 0 && !string.IsNullOrEmpty(Hint) ? $"({Hint})" : Text;
    }

    public class EditText : TextView
    {
        public EditText(Context context)
            : base(context)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context)
            : base(context)
        {
        }
    }

    public class CompoundButton : Button
    {
        public CompoundButton(Context context)
            : base(context)
        {
        }

        public bool Checked { get; set; }

        internal override string Display() => $"{Text} [{(Checked ? "on" : "off")}]".Trim();
    }

    public class ImageView : View
    {
        internal string Source;

        public ImageView(Context context)
            : base(context)
        {
        }

        internal override string Display() => Source;
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context)
            : base(context)
        {
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context)
            : base(context)
        {
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context)
            : base(context)
        {
        }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height)
                : base(width, height)
            {
            }

            public GravityFlags Gravity { get; set; }
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context)
            : base(context)
        {
        }
    }
}
