/*
 * Shows the logged-in user's name, surname, email and phone in editable fields and sends edits
 * back through the shared UserBinder. OnCreate fills the fields from UserBinder.LoggedUser, wires
 * the logout, close and update buttons, and registers a callback on UpdateInfoDone. An update
 * shows a progress dialog, builds a ClientUserDto from the fields and awaits UpdateCustomer. The
 * UpdateInfoDone callback then refills the fields, dismisses the dialog and closes the screen
 * after a short pause. If the stored phone is missing, a warning appears half a second after
 * opening.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using DryIoc;
using FFImageLoading.Views;
using DalveLix.Dtos;
using DalveLix.Services;
using FFImageLoading;
using DalveLix.Droid.Services;
using DalveLix.ModelBinders.Binders;
using DalveLix.ModelBinders;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace DalveLix.Droid
{
    [Activity(Theme = "@style/Theme.AppCompat.Translucent")]
    public class AccountInfoActivity : AppCompatActivity
    {
        private UserBinder _userBinder;
        private IProgressDialog _progressDialogManager;
        private TextView _loggedUserName;
        private TextView _loggedUserSurname;
        private TextView _loggedUserTelephone;
        private TextView _loggedUserEmail;
        private TextView _logoutButton;
        private Button _updateInfoButton;
        private ImageViewAsync _close;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // RequestFeature must come before SetContentView, because Android throws once content
            // has been added.
            Window.RequestFeature(WindowFeatures.NoTitle);

            SetContentView(Resource.Layout.activity_account_info);

            // Resolved from the app-wide container, so LoggedUser here is the one the binder
            // holds; it must be non-null for FillAccountInfo, the update and NotifyIfNotComplete.
            _userBinder = MvbApp.Container.Resolve<UserBinder>();
            _progressDialogManager = MvbApp.Container.Resolve<IProgressDialog>();
            _loggedUserName = FindViewById<TextView>(Resource.Id.logged_user_name);
            _loggedUserSurname = FindViewById<TextView>(Resource.Id.logged_user_surname);
            _loggedUserEmail = FindViewById<TextView>(Resource.Id.logged_user_email);
            _loggedUserTelephone = FindViewById<TextView>(Resource.Id.logged_user_telephone);
            _logoutButton = FindViewById<TextView>(Resource.Id.logout_button);
            _updateInfoButton = FindViewById<Button>(Resource.Id.account_update_button);
            _close = FindViewById<ImageViewAsync>(Resource.Id.account_close);

            _logoutButton.Click += (sender, e) =>
            {
                // The binder's logout runs first, then this screen closes with the same slide-down
                // used by the close button and the up arrow.
                _userBinder.Logout();
                Finish();
                OverridePendingTransition(Resource.Animation.stay, Resource.Animation.slide_down_2);
            };

            _close.Click += (sender, e) =>
            {
                Finish();
                OverridePendingTransition(Resource.Animation.stay, Resource.Animation.slide_down_2);
            };

            _updateInfoButton.Click += async (sender, e) =>
            {
                var loadingMessage = _progressDialogManager.LoadingMessageList.GetValueOrDefault(LoadingMessages.AccountInfo);
                _progressDialogManager.ShowProgressDialog(this, loadingMessage, false);
                // Keeps the stored Id and takes the current text of all four fields, so unchanged
                // fields are resent as they are.
                var newUserData = new ClientUserDto
                {
                    Id = _userBinder.LoggedUser.Id,
                    Name = _loggedUserName.Text,
                    Surname = _loggedUserSurname.Text,
                    Phone = _loggedUserTelephone.Text,
                    Mail = _loggedUserEmail.Text
                };
                await _userBinder.UpdateCustomer(newUserData);
                _progressDialogManager.DismissProgressDialog();
            };

            FillAccountInfo();
            InitActions();
            // Not awaited, so OnCreate returns without waiting for the delay inside.
            NotifyIfNotComplete().ConfigureAwait(false);
        }

        private void InitActions()
        {
            _userBinder.UpdateInfoDone.AddAction(this, async () =>
            {
                this.FillAccountInfo();
                _progressDialogManager.DismissProgressDialog();
                // Keeps the refreshed values visible for 800 ms before the screen closes.
                await Task.Delay(800);
                Finish();
                OverridePendingTransition(Resource.Animation.stay, Resource.Animation.slide_down_2);
            });
        }

        private void FillAccountInfo()
        {
            // Reads the binder's current LoggedUser on each call, so after an update the callback
            // shows whatever the binder now holds.
            var loggedUser = _userBinder.LoggedUser;
            _loggedUserName.Text = loggedUser.Name;
            _loggedUserSurname.Text = loggedUser.Surname;
            _loggedUserEmail.Text = loggedUser.Mail;
            _loggedUserTelephone.Text = loggedUser.Phone;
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
                case Android.Resource.Id.Home:
                    Finish();
                    OverridePendingTransition(Resource.Animation.stay, Resource.Animation.slide_down_2);
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        private async Task NotifyIfNotComplete()
        {
            // A null phone and an empty phone both trigger the warning; the 500 ms delay lets the
            // screen appear first.
            if (string.IsNullOrEmpty(_userBinder.LoggedUser.Phone))
            {
                var notificator = MvbApp.Container.Resolve<INotification>();
                await Task.Delay(500);
                notificator.Warning("Completa i dati", "Numero di telefono obbligatorio.");
            }
        }
    }
}
