using System;
using System.Threading.Tasks;

using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Widget;
using DryIoc;
using FFImageLoading.Views;
using DalveLix.ModelBinders;
using DalveLix.ModelBinders.Binders;
using DalveLix.Services;

namespace DalveLix.Droid {
    /// <summary>
    /// Translucent screen that sends a password-reset request for a typed email and closes itself
    /// once the user binder signals completion.
    /// </summary>
    [Activity(Theme = "@style/Theme.AppCompat.Translucent")]
    public class ResetPasswordActivity : AppCompatActivity {
        private EditText _resetPasswordEmail;
        private Button _resetRequestButton;
        private ImageViewAsync _resetPasswordClose;
        private UserBinder _userBinder;

        protected override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.reset_password_activity);

            _userBinder = MvbApp.Container.Resolve<UserBinder>();

            _resetPasswordEmail = FindViewById<EditText>(Resource.Id.resetPasswordEmail);
            _resetRequestButton = FindViewById<Button>(Resource.Id.resetRequestButton);
            _resetPasswordClose = FindViewById<ImageViewAsync>(Resource.Id.resetPasswordClose);

            // Disables the button for the length of one request so repeated taps cannot send
            // duplicate resets; every exit path turns it back on.
            _resetRequestButton.Click += async (object sender, EventArgs e) => {
                _resetRequestButton.Enabled = false;
                var email = _resetPasswordEmail.Text;
                // Only null or empty text is rejected here; an address made only of spaces still
                // goes through to the binder.
                if (string.IsNullOrEmpty(email)) {
                    MvbApp.Container.Resolve<INotification>().Error("Reset Password fallita", "Inserisci una mail valida");
                    _resetRequestButton.Enabled = true;
                    return;
                }
                await _userBinder.ResetPassword(email);
                _resetRequestButton.Enabled = true;
            };

            // The close icon shuts the screen with the same transition pair as a successful reset.
            _resetPasswordClose.Click += (object sender, EventArgs e) => {
                Finish();
                OverridePendingTransition(Resource.Animation.not_move, Resource.Animation.anim);
            };

            InitActions();
        }

        private void InitActions() {
            _userBinder.ResetPasswordDone.AddAction(this, () => {
                // The success notice is started on a background task one second later and not
                // awaited, so the screen finishes at once without waiting for it.
                Task.Run(async () => {
                    await Task.Delay(1000);
                    MvbApp.Container.Resolve<INotification>().Success("Reset Password richiesta", "Riceverai a breve una mail");
                }).ConfigureAwait(false);

                // Setting the result before Finish lets the launching screen see that a reset was
                // requested.
                SetResult(Result.Ok);
                Finish();
                 OverridePendingTransition(Resource.Animation.not_move, Resource.Animation.anim);
            });
        }
    }
}
