using Android.Graphics;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;
using DalveLix.Services;
using Plugin.CurrentActivity;
using System;

namespace DalveLix.Droid.Services
{
	public class SnackBarNotificator:INotification
	{
        // .Make:
        // view: Must be a View in the view hierarchy of the window from which to find a parent. It is used
        //      for:
        //      1. Finding the Activity ('s DecorView) from which to run the animation.
        //      2. Finding the CollapsingToolbarLayout or CoordinatorLayout, for dismissing the Snackbar after
        //          certain user interactions(e.g.swiping).
        //      3. Finding a fallback parent.

        public void Error(string title, string subtitle)
        {
            // .CrossCurrentActivity - DECORVIEW - root of the hierarchy
            var stringTitle = PrepareText(title, subtitle);
            // Android.Resource.Id.Content is the root content view of whatever activity is
            // current, so CrossCurrentActivity must hold a live activity when this runs.
            var snack = Snackbar.Make(CrossCurrentActivity.Current.Activity.FindViewById(Android.Resource.Id.Content), // View from which to find a parent         
                                stringTitle, 									// Message to show to the user
                                Snackbar.LengthLong);

            // CHANGING THE BACKGROUND
            snack.View.SetBackgroundColor(new Color(244, 67, 54));

            // TEXTSIZE
            var textView = snack.View.FindViewById<TextView>(Resource.Id.snackbar_text);
            // TextView.TextSize is in scaled pixels, so the user's font-size setting still
            // enlarges it.
            textView.TextSize = 20;

            // Styling happens before Show so the snackbar never appears unstyled.
            this.CenterTextOn(snack);

            snack.Show();
        }

        public void Info(string title, string subtitle)
        {
            // Info keeps the default Snackbar background; only the text is restyled.
            var stringTitle = PrepareText(title, subtitle);

            var snack = Snackbar.Make(CrossCurrentActivity.Current.Activity.FindViewById(Android.Resource.Id.Content),
                                stringTitle,
                                Snackbar.LengthLong);

            // TEXTSIZE
            var textView = snack.View.FindViewById<TextView>(Resource.Id.snackbar_text);
            textView.TextSize = 20;

            this.CenterTextOn(snack);
            snack.Show();
        }

        public void Success(string title, string subtitle)
        {
            var stringTitle = PrepareText(title, subtitle);

            // .CrossCurrentActivity - DECORVIEW - root of the hierarchy
            var snack = Snackbar.Make(CrossCurrentActivity.Current.Activity.FindViewById(Android.Resource.Id.Content), 
                                stringTitle,
                                Snackbar.LengthLong);

            // CHANGING THE BACKGROUND
            snack.View.SetBackgroundColor(new Color(58, 207, 135));;

            // TEXTSIZE
            var textView = snack.View.FindViewById<TextView>(Resource.Id.snackbar_text);
            textView.TextSize = 20;

            this.CenterTextOn(snack);
            snack.Show();
        }

        public void Warning(string title, string subtitle)
        {
            var stringTitle = PrepareText(title, subtitle);

            // .CrossCurrentActivity - DECORVIEW - root of the hierarchy
            var snack = Snackbar.Make(CrossCurrentActivity.Current.Activity.FindViewById(Android.Resource.Id.Content),
                                stringTitle,
                                Snackbar.LengthLong);

            // CHANGING THE BACKGROUND
            snack.View.SetBackgroundColor(Color.Orange);
            
            // TEXTSIZE
            var textView = snack.View.FindViewById<TextView> (Resource.Id.snackbar_text);
            textView.TextSize = 20;

            this.CenterTextOn(snack);
            snack.Show();
        }

        //https://forums.xamarin.com/discussion/73241/is-there-any-way-i-can-center-the-text-in-a-snackbar-i-am-using-xamarin-android
        void CenterTextOn(Snackbar snack)
        {
            var mainTextView = snack.View.FindViewById<TextView>(Resource.Id.snackbar_text);
            // TextAlignment is set only on SDK levels above JellyBeanMr1; Gravity below centers
            // the text on every level.
            if (Build.VERSION.SdkInt > BuildVersionCodes.JellyBeanMr1)
            {
                mainTextView.TextAlignment = TextAlignment.Center;
            }
            mainTextView.Gravity = GravityFlags.Center;
            // Three lines hold the upper-cased title plus up to two lines of subtitle after
            // wrapping; anything longer is not shown in full.
            mainTextView.SetMaxLines(3);
        }

        //https://stackoverflow.com/questions/37092858/how-to-get-snackbar-to-show-at-top-in-android
        private void TopSnack(Snackbar snack)
        {
            View view = snack.View;
            FrameLayout.LayoutParams parameters = (FrameLayout.LayoutParams)view.LayoutParameters;
            parameters.Gravity = GravityFlags.Top;
            view.LayoutParameters = parameters;
        }

        private string PrepareText(string title, string subtitle)
        {
            // Example: ("error", "Try again") gives "ERROR", a newline, then "Try again". A null
            // title throws here; a null subtitle just leaves the second line empty.
            return $"{title.ToUpper()}{Environment.NewLine}{subtitle}";
        }
    }
}
