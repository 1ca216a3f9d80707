/*
 * Drives the user account flows on top of IUserService and IUserResource: email login, Facebook
 * login, registration, password reset, profile update and logout. Most operations set IsBusy,
 * report problems through the notification service with Italian messages, and clear IsBusy in a
 * finally block. Results are signalled through public MvbActions fields that views can attach to.
 * Registration reuses Login and then checks LoggedUser to choose between RegisterDone and
 * RegisterFailed. Facebook login works through a callback, which starts the token login and the
 * picture save without awaiting either.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DalveLix.Common.Cache;
using DalveLix.Common.Exceptions;
using DalveLix.Dtos;
using DalveLix.Resources;
using DalveLix.Services;
using DalveLix.Services.Facebook;
using DalveLix.Services.Facebook.Model;
using Mvb.Core.Components.BinderActions;
using System.Collections.Generic;

namespace DalveLix.ModelBinders.Binders
{
    public class UserBinder : ModelBinderBase
    {
        private readonly IUserService _userService;
        private readonly IUserResource _userResource;
        private readonly IUserCache _userCache;
        private readonly IFacebookManager _facebookManager;
        /// <summary>
        /// Created once in the constructor and invoked after the matching outcome.
        /// </summary>
        public readonly MvbActions LoginDone;
        public readonly MvbActions RegisterDone;
        public readonly MvbActions ResetPasswordDone;
        public readonly MvbActions UpdateInfoDone;
        public readonly MvbActions UserPictureUpdated;
        public readonly MvbActions LogOutDone;
        public readonly MvbActions RegisterFailed;
        public readonly MvbActions LoginFailed;

        public UserBinder(INotification notification, IUserService userService, IUserResource userResource, IUserCache userCache, IFacebookManager facebookManager)
            : base(notification)
        {
            _userService = userService;
            _userResource = userResource;
            _userCache = userCache;
            _facebookManager = facebookManager;
            LoginDone = new MvbActions();
            LogOutDone = new MvbActions();
            RegisterDone = new MvbActions();
            ResetPasswordDone = new MvbActions();
            UpdateInfoDone = new MvbActions();
            UserPictureUpdated = new MvbActions();
            RegisterFailed = new MvbActions();
            LoginFailed = new MvbActions();
            InitBinder();
        }

        /// <summary>
        /// Yields null when the service is null or nobody is logged in.
        /// </summary>
        public ClientUserDto LoggedUser
        {
            get { return _userService?.LoggedUser; }
        }

        /// <summary>
        /// Read from the user cache on every access.
        /// </summary>
        public IList<AddressDto> UserAddresses { get { return _userCache.Addresses; } }

        /// <summary>
        /// Every read starts a new call to the service and hands back its task.
        /// </summary>
        public Task<string> UserPicUrl
        {
            get { return _userService.GetUserPicIfExist(); }
        }

        /// <summary>
        /// On Error or Canceled, busy is cleared silently. On ServerError, an error message is
        /// shown as well. On success, IsBusy stays true until the token login's finally block
        /// resets it.
        /// </summary>
        public void LoginWithFacebook()
        {
            IsBusy = true;
            _facebookManager.Login((user, result) =>
            {
                if (result == FacebookResult.Error || result == FacebookResult.Canceled)
                {
                    IsBusy = false;
                    return;
                }

                if (result == FacebookResult.ServerError)
                {
                    IsBusy = false;
                    Notificator.Error("Errore", "Si è verificato un errore durante la login con Facebook");
                    return;
                }

                // Not awaited, so the picture update below can run at the same time as the login.
                LoginWithFacebook(user.Token).ConfigureAwait(false);

                if (!string.IsNullOrEmpty(user.Picture))
                {
                    UpdateUserPic(user.Picture).ConfigureAwait(false);
                }
            });
        }

        public async Task Login(string username, string password, bool rememberMe)
        {
            IsBusy = true;
            try
            {
                // Thrown here so the ValidationException handler reports it under the "Compila i
                // dati" title instead of the generic credentials error.
                if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
                {
                    throw new ValidationException("Devi inserire email e password.");
                }

                await _userService.Login(username, password, rememberMe);
                LoginDone.Invoke();
            }

            catch (ValidationException e)
            {
                Notificator.Error("Compila i dati", e.GuiMessage);
                LoginFailed.Invoke();
            }
            catch (Exception)
            {
                Notificator.Error("Errore nel Login", "Mail e/o Password errate!");
                LoginFailed.Invoke();
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task Register(ClientUserDto newUser)
        {
            IsBusy = true;
            try
            {
                ValidateNewUser(newUser);
                await _userResource.Register(newUser);
                // Login catches its own errors and clears IsBusy in its finally block, so a failed
                // login is not thrown here. It is detected by the null check below instead, and
                // both LoginFailed and RegisterFailed fire.
                await Login(newUser.Mail, newUser.Password, false);
                if (LoggedUser == null)
                {
                    RegisterFailed.Invoke();
                    return;
                }
                RegisterDone.Invoke();
            }
            catch (ValidationException e)
            {
                // Shows the GUI message built by ValidateNewUser or any other ValidationException.
                Notificator.Error("Errore nella Registrazione", String.Format("{0}", e.GuiMessage));
                RegisterFailed.Invoke();
            }
            catch (Exception e)
            {
                Notificator.Error("Errore", e.Message);
                RegisterFailed.Invoke();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// An empty email returns early with a warning; the finally block still clears IsBusy.
        /// </summary>
        public async Task ResetPassword(string email)
        {
            IsBusy = true;
            try
            {
                if (string.IsNullOrEmpty(email))
                {
                    Notificator.Warning("Compila i dati", "Inserire la mail");
                    return;
                }
                await _userService.ResetPassword(email);
                ResetPasswordDone.Invoke();
                Notificator.Success("Richiesta Inviata!", "Riceverai una mail per reimpostare la password.");
            }
            catch (Exception)
            {
                Notificator.Error("Errore", "Si è verificato un errore. Riprova più tardi.");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Throws when the two values differ or either is empty, so "abc" and "abc" pass while ""
        /// and "" fail.
        /// </summary>
        public void ValidatePassword(string password, string repeatPassword)
        {
            if (password != repeatPassword || string.IsNullOrEmpty(password) ||
                string.IsNullOrEmpty(repeatPassword))
            {
                throw new ValidationException("Le password non coincidono. Ripetere la stessa password inserita!");
            }
        }

        /// <summary>
        /// Async void: callers cannot await it, completion is signalled only through LogOutDone,
        /// and failures are caught here.
        /// </summary>
        public async void Logout()
        {
            try
            {
                await _userService.Logout();
                LogOutDone.Invoke();
                Notificator.Info("Logout", "Ci vediamo presto!");
            }
            catch (Exception)
            {
                Notificator.Error("Errore", "Si è verificato un errore. Riprova più tardi.");
            }
        }

        public async Task UpdateCustomer(ClientUserDto customer)
        {
            IsBusy = true;

            try
            {
                // Invalid input returns early; IsBusy is still cleared in the finally block.
                if (!ValidateCustomerForUpdate(customer))
                {
                    Notificator.Warning("Dati mancanti",
                        "Tutti i campi sono obbligatori");
                    return;
                }

                // The target id comes from LoggedUser, not from the customer argument. With nobody
                // logged in, the resulting exception is caught below and its message is shown.
                var updatedCustomer = await _userResource.Put(LoggedUser.Id, customer);

                // The server's response replaces the service's current user, so LoggedUser
                // reflects the update.
                _userService.LoggedUser = updatedCustomer;

                UpdateInfoDone.Invoke();

                Notificator.Success("Operazione conclusa",
                    "I dati sono stati aggiornati correttamente");
            }
            catch (Exception e)
            {
                Notificator.Error("Errore", e.Message);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Requires a nonzero Id and non-empty name, surname, phone and mail; unlike
        /// ValidateNewUser, the password is not checked.
        /// </summary>
        private bool ValidateCustomerForUpdate(ClientUserDto customer)
        {
            return
                customer.Id != 0 &&
                !string.IsNullOrEmpty(customer.Name) &&
                !string.IsNullOrEmpty(customer.Surname) &&
                !string.IsNullOrEmpty(customer.Phone) &&
                !string.IsNullOrEmpty(customer.Mail);
        }

        /// <summary>
        /// A failure shows a generic error but does not invoke LoginFailed.
        /// </summary>
        public async Task LoginWithFacebook(string facebookToken)
        {
            IsBusy = true;
            try
            {
                await _userService.LoginWithFacebook(facebookToken);
                LoginDone.Invoke();
            }
            catch (Exception)
            {
                Notificator.Error("Errore", "Si è verificarto un errore. Riprova più tardi.");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Has no error handling of its own and is started without await from the Facebook
        /// callback.
        /// </summary>
        private async Task UpdateUserPic(string userPicUrl)
        {
            await _userService.SaveUserPic(userPicUrl);
            UserPictureUpdated.Invoke();
        }

        /// <summary>
        /// Collects every missing label before throwing: with phone and password empty, the message
        /// ends "obbligatori: Telefono,Password".
        /// </summary>
        private void ValidateNewUser(ClientUserDto newUser)
        {
            var missingFields = new List<string>();
            var errorMessage = "Devi riempire tutti i campi obbligatori:";

            if (string.IsNullOrEmpty(newUser.Name)) missingFields.Add("Nome");
            if (string.IsNullOrEmpty(newUser.Surname)) missingFields.Add("Cognome");
            if (string.IsNullOrEmpty(newUser.Phone)) missingFields.Add("Telefono");
            if (string.IsNullOrEmpty(newUser.Mail)) missingFields.Add("Email");
            if (string.IsNullOrEmpty(newUser.Password)) missingFields.Add("Password");

            if (missingFields.Any())
            {
                var fields = string.Join(",", missingFields);
                throw new ValidationException(String.Format("{0} {1}", errorMessage, fields));
            }
        }
    }
}
