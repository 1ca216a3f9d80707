/*
 * Shows an about screen whose five tappable rows each hand a URI to another app: three web pages
 * and a map search open with ActionView, and a phone number opens in the dialer. OnCreate applies
 * the theme, inflates the layout, looks up the rows and the toolbar, then wires one click handler
 * per row. The toolbar's up arrow is handled in OnOptionsItemSelected, which closes the screen
 * with a slide-down animation.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace DalveLix.Droid
{
    [Activity]
    public class AboutActivity : AppCompatActivity
    {
        private RelativeLayout _websiteLink;
        private RelativeLayout _ecommerceLink;
        private RelativeLayout _zenrotorLink;
        private RelativeLayout _mapLink;
        private RelativeLayout _callLink;

        protected override void OnCreate(Bundle bundle)
        {
            // Runs before base.OnCreate and SetContentView because a theme only affects views
            // inflated after it is set.
            SetTheme(Android.Resource.Style.ThemeTranslucentNoTitleBar);

            base.OnCreate(bundle);

            SetContentView(Resource.Layout.activity_about);

            // Each id must exist in activity_about; a missing one gives null, and the Click
            // subscription below then throws.
            _websiteLink = FindViewById<RelativeLayout>(Resource.Id.website_link);
            _ecommerceLink = FindViewById<RelativeLayout>(Resource.Id.ecommerce_link);
            _zenrotorLink = FindViewById<RelativeLayout>(Resource.Id.zenrotor_link);
            _mapLink = FindViewById<RelativeLayout>(Resource.Id.maps_link);
            _callLink = FindViewById<RelativeLayout>(Resource.Id.call_link);

            SetToolbar();

            // ActionView with an http URI lets the system pick an app that can show the page;
            // StartActivity throws ActivityNotFoundException if no app can.
            _websiteLink.Click += (sender, e) =>
            {
                var uri = Android.Net.Uri.Parse("http://www.tastycorner.example/");
                var intent = new Android.Content.Intent(Intent.ActionView, uri);
                StartActivity(intent);
            };

            _ecommerceLink.Click += (sender, e) =>
            {
                var uri = Android.Net.Uri.Parse("http://dalvelix.ecommerce.devstudio.example/#categories");
                var intent = new Android.Content.Intent(Intent.ActionView, uri);
                StartActivity(intent);
            };

            _zenrotorLink.Click += (sender, e) =>
            {
                var uri = Android.Net.Uri.Parse("http://devstudio.example/blog");
                var intent = new Android.Content.Intent(Intent.ActionView, uri);
                StartActivity(intent);
            };


            _mapLink.Click += (sender, e) =>
            {
                // Coordinates of 0,0 plus a q parameter make the map app search for the query
                // instead of showing a fixed point.
                var uri = Android.Net.Uri.Parse("geo:0,0?q=tasty+corner");
                var intent = new Android.Content.Intent(Intent.ActionView, uri);
                StartActivity(intent);
            };

            _callLink.Click += (sender, e) =>
            {
                var uri = Android.Net.Uri.Parse("tel:05550100000");
                // ActionDial only opens the dialer with the number filled in, so the user still
                // places the call and no call permission is needed.
                var intent = new Android.Content.Intent(Intent.ActionDial, uri);
                StartActivity(intent);
            };
        }

        private void SetToolbar()
        {
            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowTitleEnabled(false);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The up arrow enabled in SetToolbar reports this id; OverridePendingTransition
                // follows Finish so the animation applies to this activity closing.
                case Android.Resource.Id.Home:
                    Finish();
                    OverridePendingTransition(Resource.Animation.stay, Resource.Animation.slide_down_2);
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }
    }
}
