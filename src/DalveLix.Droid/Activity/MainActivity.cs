/*
 * Hosts the app's four main tabs and routes the activity results and permission answers that come
 * back to it. OnCreate initialises the Facebook SDK and records itself on MainApplication if no
 * activity is recorded yet. It then fills a ViewPager with home, categories, cart and settings
 * fragments, and their tabs get icons by position. An Ok result for code 4 opens OrderActivity,
 * and every activity result is passed to the Facebook callback manager. A granted permission for
 * code 0 asks the settings fragment to place its phone call.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Calligraphy;
using DryIoc;
using DalveLix.Droid.Adapters;
using DalveLix.Droid.Fragments;
using DalveLix.Droid.Services;
using DalveLix.ModelBinders;
using DalveLix.ModelBinders.Binders;

namespace DalveLix.Droid
{
    [Activity(Label = "Tasty Corner", MainLauncher = true, Icon = "@mipmap/ic_launcher", Theme = "@style/Theme.Splash")]
    public class MainActivity : AppCompatActivity
    {
        private Android.Support.Design.Widget.TabLayout _tabLayout;
        private HomeFragment _homeFragment;
        private CategoriesFragment _categoryFragment;
        private CartFragment _cartFragment;
        private SettingsFragment _settingsFragment;

        public ViewPager ViewPager { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Initialised at the start of OnCreate, before any screen that uses the SDK.
            Xamarin.Facebook.FacebookSdk.SdkInitialize(this);
            SetContentView(Resource.Layout.main_activity);
            var app = Application.Context as MainApplication;
            // Only the first instance is stored; a later MainActivity leaves the existing
            // reference in place.
            if (app.MainActivity == null)
            {
                app.MainActivity = this;
            }

            _tabLayout = FindViewById<Android.Support.Design.Widget.TabLayout>(Resource.Id.tabs);
            ViewPager = FindViewById<ViewPager>(Resource.Id.viewpager);

            // The adapter has to be set before SetupWithViewPager, which builds one tab per
            // adapter page.
            SetupMainViewPager(ViewPager);
            _tabLayout.SetupWithViewPager(ViewPager);

            // Indices 0 to 3 follow the AddFragment order in SetupMainViewPager; GetTabAt returns
            // null for an index with no page.
            _tabLayout.GetTabAt(0).SetIcon(Resource.Drawable.home);
            _tabLayout.GetTabAt(1).SetIcon(Resource.Drawable.category);
            _tabLayout.GetTabAt(2).SetIcon(Resource.Drawable.cart);
            _tabLayout.GetTabAt(3).SetIcon(Resource.Drawable.settings);

            InitActions();
        }

        private void SetupMainViewPager(ViewPager viewPager)
        {
            _homeFragment = new HomeFragment();
            _categoryFragment = new CategoriesFragment();
            _cartFragment = new CartFragment();
            _settingsFragment = new SettingsFragment();
            var adapter = new MainAdapterTabsLayout(SupportFragmentManager);
            // Titles are empty because the tabs show only the icons set in OnCreate.
            adapter.AddFragment(_homeFragment, string.Empty);
            adapter.AddFragment(_categoryFragment, string.Empty);
            adapter.AddFragment(_cartFragment, string.Empty);
            adapter.AddFragment(_settingsFragment, string.Empty);
            viewPager.Adapter = adapter;
        }

        private void InitActions()
        {
        }

        protected override void AttachBaseContext(Context @base)
        {
            // Wrapping the base context lets Calligraphy apply its fonts to every view this
            // activity inflates.
            base.AttachBaseContext(CalligraphyContextWrapper.Wrap(@base));
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:

                    // Swaps a new CategoriesFragment into fragmentContainer and adds it to the
                    // back stack, so Back restores the previous fragment.
                    var ft = SupportFragmentManager.BeginTransaction();
                    var viewCategories = new CategoriesFragment();
                    ft.SetCustomAnimations(Android.Resource.Animation.SlideInLeft, Resource.Animation.slide_out_right);
                    ft.Replace(Resource.Id.fragmentContainer, viewCategories);
                    ft.AddToBackStack(null);
                    ft.Commit();
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// For the Facebook registration
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // After OrderActivity opens the method continues, so the same result still reaches
            // base and the Facebook manager.
            if (requestCode == 4 && resultCode == Result.Ok)
            {

                var orderIntent = new Intent(this, typeof(OrderActivity));
                StartActivity(orderIntent);
                this.OverridePendingTransition(Resource.Animation.stay, Resource.Animation.slide_down_2);
            }
            base.OnActivityResult(requestCode, resultCode, data);
            // Every result is forwarded, not only Facebook request codes; the singleton
            // registration yields the same manager each time.
            var facebookManager = MvbApp.Container.Resolve<DalveLix.Services.Facebook.IFacebookManager>();
            if (facebookManager != null)
                (facebookManager as FacebookManagerDroid).CallbackManager.OnActivityResult(requestCode, (int)resultCode, data);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        protected override void OnRestart()
        {
            base.OnRestart();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Nothing happens when grantResults is empty, as when the request is cancelled, or
            // when permission is denied; only the first result is checked.
            if (requestCode == 0 && grantResults.Length > 0 && grantResults[0] == Permission.Granted)
                this._settingsFragment.MakePhoneCall();
        }
    }
}
