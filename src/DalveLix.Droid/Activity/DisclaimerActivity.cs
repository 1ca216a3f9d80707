/*
 * Shows a static disclaimer layout whose only control, a close image, finishes the activity with
 * the app's slide-down exit animation.
 */
using Android.OS;
using Android.App;
using Android.Support.V7.App;
using FFImageLoading.Views;

namespace DalveLix.Droid
{
    [Activity(Theme = "@style/Theme.AppCompat.Translucent")]
    public class DisclaimerActivity : AppCompatActivity
    {
        private ImageViewAsync _disclaimerClose;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.activity_disclaimer);
            _disclaimerClose = FindViewById<ImageViewAsync>(Resource.Id.disclaimer_close);

            _disclaimerClose.Click += (sender, e) =>
            {
                Finish();
                // Called after Finish so the transition applies to this activity's exit.
                OverridePendingTransition(Resource.Animation.stay, Resource.Animation.slide_down_2);
            };
        }
    }
}
