/*
 * Signs a user in by email and password or through Facebook, and reports success to its caller
 * with Result.Ok. The login button shows a progress dialog and calls UserBinder.Login. The
 * LoginDone and LoginFailed callbacks registered in InitActions dismiss that dialog, and LoginDone
 * also closes the screen. Register and reset-password screens are started for a result with codes
 * 10 and 34, and an Ok from either closes this screen with Ok too. Facebook results are routed to
 * the Facebook callback manager.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using DryIoc;
using FFImageLoading.Views;
using DalveLix.Droid.Services;
using DalveLix.ModelBinders;
using DalveLix.ModelBinders.Binders;
using DalveLix.Services;
using DalveLix.Services.Facebook;
using Xamarin.Facebook;
using static Android.Views.View;

namespace DalveLix.Droid
{
    [Activity(Theme = "@style/Theme.AppCompat.Translucent")]
    public class LoginActivity : AppCompatActivity
    {
        private UserBinder _userBinder;
        private EditText _username;
        private EditText _password;
        private SwitchCompat _rememberMeSwitch;
        private Button _loginButton;
        private ImageViewAsync _loginClose;
        private TextView _loginRegisterButton;
        private TextView _resetPasswordButton;
        private IProgressDialog _progressDialogManager;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.login_layout);

            var fb = FindViewById<Button>(Resource.Id.FacebookButton);
            // The handler reads _userBinder only when tapped, so the assignment a few lines below
            // still runs before any click.
            fb.Click += (object sender, System.EventArgs args) =>
            {
                _userBinder.LoginWithFacebook();
            };

            _userBinder = MvbApp.Container.Resolve<UserBinder>();
            _progressDialogManager = MvbApp.Container.Resolve<IProgressDialog>();
            _username = FindViewById<EditText>(Resource.Id.login_username);
            _password = FindViewById<EditText>(Resource.Id.login_password);
            _rememberMeSwitch = FindViewById<SwitchCompat>(Resource.Id.login_remember_me_switch);
            _loginButton = FindViewById<Button>(Resource.Id.login_button);
            _loginClose = FindViewById<ImageViewAsync>(Resource.Id.login_close);
            _loginRegisterButton = FindViewById<TextView>(Resource.Id.login_register_button);
            _resetPasswordButton = FindViewById<TextView>(Resource.Id.login_reset_password);
            _loginButton.Click += async (sender, e) =>
            {
                var mail = _username.Text;
                var plainTextPassword = _password.Text;
                var rememberMe = _rememberMeSwitch.Checked;

                var loadingMessage = _progressDialogManager.LoadingMessageList.GetValueOrDefault(LoadingMessages.Login);
                // The outcome of the await is not used here; the dialog stays up until LoginDone
                // or LoginFailed dismisses it.
                _progressDialogManager.ShowProgressDialog(this, loadingMessage, true);

                await _userBinder.Login(mail, plainTextPassword, rememberMe);
            };

            _loginClose.Click += (sender, e) =>
            {
                this.Finish();
                this.OverridePendingTransition(Resource.Animation.stay, Resource.Animation.slide_down_2);
            };

            _loginRegisterButton.Click += (sender, e) =>
            {
                var registerIntent = new Intent(this, typeof(RegisterActivity));
                StartActivityForResult(registerIntent, 10);
                this.OverridePendingTransition(Resource.Animation.stay, Resource.Animation.slide_down_2);
            };

            _resetPasswordButton.Click += (sender, e) =>
            {
                var resetPasswordIntent = new Intent(this, typeof(ResetPasswordActivity));
                StartActivityForResult(resetPasswordIntent, 34);
                this.OverridePendingTransition(Resource.Animation.stay, Resource.Animation.slide_down_2);
            };

            InitActions();
        }

        private void InitActions()
        {
            this._userBinder.LoginDone.AddAction(this, () =>
            {
                // Runs off the UI thread and waits one second so the welcome message shows after
                // this screen has closed; it reads LoggedUser.Name at that moment.
                System.Threading.Tasks.Task.Run(async () =>
                {
                    await System.Threading.Tasks.Task.Delay(1000);
                    MvbApp.Container.Resolve<INotification>().Success("Login eseguito", $"Ben tornato {_userBinder.LoggedUser.Name}!");
                }).ConfigureAwait(false);
                _progressDialogManager.DismissProgressDialog();
                // Set before Finish so the starting activity receives Ok in its OnActivityResult.
                this.SetResult(Result.Ok);
                Finish();
                OverridePendingTransition(Resource.Animation.stay, Resource.Animation.slide_down_2);
            });

            this._userBinder.LoginFailed.AddAction(this, () =>
            {
                // Only the dialog is dismissed on failure, so the form stays open with the entered
                // values for another try.
                _progressDialogManager.DismissProgressDialog();
            });
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Facebook SDK request codes are checked first so they never reach the switch.
            if (Xamarin.Facebook.FacebookSdk.IsFacebookRequestCode(requestCode))
            {
                var facebookManager = MvbApp.Container.Resolve<IFacebookManager>();
                // IFacebookManager is registered as a singleton FacebookManagerDroid, so every
                // resolve returns the same instance; any other type would make the as-cast null
                // and this line throw.
                if (facebookManager != null)
                    (facebookManager as FacebookManagerDroid).CallbackManager.OnActivityResult(requestCode, (int)resultCode, data);
            }
            else
                switch (requestCode)
                {
                    // Matches the code used for RegisterActivity; a non-Ok result, such as backing
                    // out, leaves the login screen open.
                    case 10:
                        if (resultCode == Result.Ok)
                        {
                            this.SetResult(Result.Ok);
                            Finish();
                            OverridePendingTransition(Resource.Animation.stay, Resource.Animation.slide_down_2);
                        }
                        break;
                    // Matches the code used for ResetPasswordActivity, and an Ok is handled the
                    // same way.
                    case 34:
                        if (resultCode == Result.Ok)
                        {
                            this.SetResult(Result.Ok);
                            Finish();
                            OverridePendingTransition(Resource.Animation.stay, Resource.Animation.slide_down_2);
                        }
                        break;
                    default:
                        base.OnActivityResult(requestCode, resultCode, data);
                        break;
                }
        }
    }
}
