/*
 * Registers a new user. The button first checks the two password fields through
 * UserBinder.ValidatePassword and shows the ValidationException message on failure. Otherwise it
 * shows a progress dialog and awaits UserBinder.Register with a ClientUserDto built from the form.
 * The outcome is not handled after the await. It comes back through the binder's RegisterDone and
 * RegisterFailed actions, registered in InitActions, which dismiss the progress dialog; on success
 * the screen also returns Result.Ok and closes.
 */
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Widget;
using DryIoc;
using FFImageLoading.Views;
using DalveLix.Common.Exceptions;
using DalveLix.Droid.Services;
using DalveLix.Dtos;
using DalveLix.ModelBinders;
using DalveLix.ModelBinders.Binders;
using DalveLix.Services;

namespace DalveLix.Droid
{
    [Activity(Theme = "@style/Theme.AppCompat.Translucent")]
    public class RegisterActivity : AppCompatActivity
    {
        private UserBinder _userBinder;
        private IProgressDialog _progressDialogManager;
        private EditText _name;
        private EditText _surname;
        private EditText _phone;
        private EditText _mail;
        private EditText _password;
        private EditText _repeatPassword;
        private Button _registerButton;
        private ImageViewAsync _close;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_register);

            _userBinder = MvbApp.Container.Resolve<UserBinder>();
            _progressDialogManager = MvbApp.Container.Resolve<IProgressDialog>();
            _name = FindViewById<EditText>(Resource.Id.registerName);
            _surname = FindViewById<EditText>(Resource.Id.registerSurname);
            _phone = FindViewById<EditText>(Resource.Id.registerPhone);
            _mail = FindViewById<EditText>(Resource.Id.registerMail);
            _password = FindViewById<EditText>(Resource.Id.registerPassword);
            _repeatPassword = FindViewById<EditText>(Resource.Id.registerRepeatPassword);
            _registerButton = FindViewById<Button>(Resource.Id.registerButton);
            _close = FindViewById<ImageViewAsync>(Resource.Id.registerClose);

            _registerButton.Click += async (sender, e) =>
            {
                try
                {
                    // A mismatch or other rule violation surfaces as ValidationException. The
                    // catch shows its GuiMessage and returns before any network call is made.
                    _userBinder.ValidatePassword(_password.Text, _repeatPassword.Text);
                }
                catch (ValidationException ex)
                {
                    MvbApp.Container.Resolve<INotification>().Error("Errore nella Registrazione", ex.GuiMessage);
                    return;
                }

                // A missing Registration key yields a null message for the dialog.
                var loadingMessage = _progressDialogManager.LoadingMessageList.GetValueOrDefault(LoadingMessages.Registration);
                _progressDialogManager.ShowProgressDialog(this, loadingMessage, false);
                // The progress dialog is not dismissed after this await. Dismissal relies on one
                // of the binder actions firing.
                await _userBinder.Register(new ClientUserDto
                {
                    Name = _name.Text,
                    Surname = _surname.Text,
                    Phone = _phone.Text,
                    Mail = _mail.Text,
                    Password = _password.Text
                });
            };

            _close.Click += (sender, e) =>
            {
                Finish();
                OverridePendingTransition(Resource.Animation.stay, Resource.Animation.slide_down_2);
            };

            InitActions();
        }

        private void InitActions()
        {
            _userBinder.RegisterDone.AddAction(this, () =>
            {
                _progressDialogManager.DismissProgressDialog();
                // Result.Ok tells an activity that started this one for a result that registration
                // succeeded.
                SetResult(Result.Ok);
                Finish();
                OverridePendingTransition(Resource.Animation.stay, Resource.Animation.slide_down_2);
            });

            // On failure only the dialog is closed, and the form stays open with the entered
            // values so the user can retry.
            _userBinder.RegisterFailed.AddAction(this, () =>
            {
                _progressDialogManager.DismissProgressDialog();
            });
        }
    }
}
