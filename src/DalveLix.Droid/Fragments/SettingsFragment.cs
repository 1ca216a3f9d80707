/*
 * Builds the settings screen: an account entry with a greeting and a round profile picture, the
 * app version, and rows that open a map, the dialer, a website, and the about and disclaimer
 * screens. OnCreate resolves the user binder and registers login, logout and info-update actions.
 * OnCreateView binds the views, sets each row's click handler and fills in the greeting when a
 * user is already logged in. The greeting and picture are refreshed both at view creation and from
 * those binder actions, and UpdateUserImgIfICan loads the picture.
 */
using Android.Net;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using DryIoc;
using FFImageLoading;
using FFImageLoading.Transformations;
using FFImageLoading.Views;
using DalveLix.ModelBinders;
using DalveLix.ModelBinders.Binders;

namespace DalveLix.Droid.Fragments
{
    public class SettingsFragment : Fragment
    {
        private UserBinder _userBinder;

        private RelativeLayout _accountButton;
        private RelativeLayout _mapButton;
        private RelativeLayout _phonecallButton;
        private RelativeLayout _websiteButton;
        private RelativeLayout _aboutButton;
        private RelativeLayout _disclaimerButton;
        private TextView _accountName;
        private TextView _appVersion;
        private ImageViewAsync _userImg;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _userBinder = MvbApp.Container.Resolve<UserBinder>();

            InitActions();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_settings, container, false);
            
            _userImg = view.FindViewById<ImageViewAsync>(Resource.Id.userImg);
            _accountButton = view.FindViewById<RelativeLayout>(Resource.Id.accountButton);
            _mapButton = view.FindViewById<RelativeLayout>(Resource.Id.mapButton);
            _phonecallButton = view.FindViewById<RelativeLayout>(Resource.Id.phonecallButton);
            _websiteButton = view.FindViewById<RelativeLayout>(Resource.Id.websiteButton);
            _aboutButton = view.FindViewById<RelativeLayout>(Resource.Id.aboutButton);
            _disclaimerButton = view.FindViewById<RelativeLayout>(Resource.Id.disclaimerButton);
            _accountName = view.FindViewById<TextView>(Resource.Id.accountName);
            _appVersion = view.FindViewById<TextView>(Resource.Id.appVersion);

            // VersionName is read from the package info of the running app; flag 0 requests no
            // extra details.
            _appVersion.Text = $"Versione: {Context.ApplicationContext.PackageManager.GetPackageInfo(Context.ApplicationContext.PackageName, 0).VersionName}";

            _accountButton.Click += (sender, e) =>
            {
                // A logged-in user goes to account details, and anyone else goes to login.
                var intent = _userBinder.LoggedUser != null ? 
                    new Android.Content.Intent(Context, typeof(AccountInfoActivity)) : 
                    new Android.Content.Intent(Context, typeof(LoginActivity));
                Context.StartActivity(intent);
                Activity.OverridePendingTransition(Resource.Animation.xamarin_slide_from_right, Resource.Animation.xamarin_slide_to_left);
            };
            _mapButton.Click += (sender, e) =>
            {
                Uri geo = Uri.Parse("geo:0,0?q=sample+restaurant");
                // ACTION_VIEW on a geo URI lets whichever installed map app handles such URIs open
                // it.
                var intent = new Android.Content.Intent(Android.Content.Intent.ActionView, geo);
                StartActivity(intent);
            };
            _phonecallButton.Click += (sender, e) =>
            {
                string permission = "android.permission.CALL_PHONE";
                // Dials straight away when CALL_PHONE is already granted. Otherwise it asks for
                // the permission with request code 0, and the answer comes back to this fragment's
                // OnRequestPermissionsResult.
                if (Activity.CheckSelfPermission(permission) == Android.Content.PM.Permission.Granted)
                {
                    MakePhoneCall();
                }
                else
                {
                    var permissions = new string[] { "android.permission.CALL_PHONE" };
                    RequestPermissions(permissions, 0);
                }
            };
            _websiteButton.Click += (sender, e) =>
            {
                var uri = Uri.Parse("http://www.restaurant.example/");
                var intent = new Android.Content.Intent(Android.Content.Intent.ActionView, uri);
                StartActivity(intent);
            };
            _aboutButton.Click += (sender, e) =>
            {
                Context.StartActivity(new Android.Content.Intent(Context, typeof(AboutActivity)));
                Activity.OverridePendingTransition(Resource.Animation.xamarin_slide_from_right, Resource.Animation.xamarin_slide_to_left);
            };
            _disclaimerButton.Click += (sender, e) =>
            {
                Context.StartActivity(new Android.Content.Intent(Context, typeof(DisclaimerActivity)));
                Activity.OverridePendingTransition(Resource.Animation.xamarin_slide_from_right, Resource.Animation.xamarin_slide_to_left);
            };

            // Covers a user who was already logged in before this view was created, since the
            // binder actions react only to later changes.
            if (_userBinder.LoggedUser != null)
            {
                _accountName.Text = $"Ciao {_userBinder.LoggedUser.Name}!";
                UpdateUserImgIfICan();
            }

            return view;
        }
              
        private void InitActions()
        {
            // Registered in OnCreate, these actions keep the greeting and picture in step with
            // later logins, logouts and profile edits; an info update changes only the name.
            _userBinder.LoginDone.AddAction(this, () => {
                _accountName.Text = $"Ciao {_userBinder.LoggedUser.Name}!";
                UpdateUserImgIfICan();
            });
            _userBinder.LogOutDone.AddAction(this, () => {
                // After logout the greeting returns to the sign-in prompt and the picture is
                // reloaded, falling back to the launcher icon if the binder then gives no URL.
                _accountName.Text = "Accedi o registrati";
                UpdateUserImgIfICan();
            });
            _userBinder.UpdateInfoDone.AddAction(this, () => {
                _accountName.Text = $"Ciao {_userBinder.LoggedUser.Name}!";
            });
        }

        public void MakePhoneCall()
        {
            Uri number = Uri.Parse("tel:05550100000");
            // ACTION_DIAL opens the dialer with the number filled in; the user still places the
            // call.
            var callIntent = new Android.Content.Intent(Android.Content.Intent.ActionDial, number);
            StartActivity(callIntent);
        }

        /// <summary>
        /// Awaits the user's picture URL from the binder, then loads it cropped to a circle; a null
        /// or empty URL shows the bundled launcher icon, also made circular.
        /// </summary>
        private async void UpdateUserImgIfICan()
        {
            var userPicUrl = await _userBinder.UserPicUrl;
            if (!string.IsNullOrEmpty(userPicUrl))
            {
                ImageService.Instance.LoadUrl(userPicUrl)
                    .Transform(new CircleTransformation())
                    .Into(_userImg);
            }
            else
            {
                ImageService.Instance.LoadCompiledResource("ic_launcher")
                    .Transform(new CircleTransformation())
                    .Into(_userImg);
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
