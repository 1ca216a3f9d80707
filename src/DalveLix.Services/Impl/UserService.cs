/*
 * Manages the logged-in user and the credentials kept for automatic login. Login sets LoggedUser
 * from the remote call, then either saves the username and the encrypted password or deletes both.
 * TryAutoLogin reads the two back, decrypts the password and goes through Login with rememberMe
 * set, so the saved values are written again. Logout clears the user, the token, the credentials,
 * the saved picture and the Facebook session. Facebook login sets LoggedUser but saves nothing, so
 * TryAutoLogin cannot restore that session.
 */
using System;
using System.Threading.Tasks;
using DalveLix.Common.Cache;
using DalveLix.Domain.Model;
using DalveLix.Dtos;
using DalveLix.Repository;
using DalveLix.Resources;
using DalveLix.Services.Facebook;

namespace DalveLix.Services.Impl
{
    public class UserService : IUserService
    {
        private readonly IUserResource _userResource;
        private readonly IQuickRepository _quickRepository;
        private readonly IEncryptionService _encryptionService;
        private readonly IApplicationCache _applicationCache;
        private readonly IFacebookManager _facebookManager;

        public UserService(IUserResource userResource, IQuickRepository quickRepository, IEncryptionService encryptionService,
            IApplicationCache applicationCache, IFacebookManager facebookManager)
        {
            _userResource = userResource;
            _quickRepository = quickRepository;
            _encryptionService = encryptionService;
            _applicationCache = applicationCache;
            _facebookManager = facebookManager;
        }

        public ClientUserDto LoggedUser { get; set; }

        public async Task<ClientUserDto> Login(string username, string password, bool rememberMe)
        {
            // If the remote login throws, the exception leaves before LoggedUser is assigned and
            // before any setting is saved or deleted.
            LoggedUser = await _userResource.Login(username, password);
            if (rememberMe)
            {
                await _quickRepository.AddOrUpdateAsync(QuickSettingsType.Username, username);
                // The password is stored only as EncryptionService output, which can be read back
                // only while the same installation key exists.
                await _quickRepository.AddOrUpdateAsync(QuickSettingsType.Password, _encryptionService.Encrypt(password));
            }
            else
            {
                await ForgetCredentials();
            }
            return LoggedUser;
        }

        public async Task<ClientUserDto> TryAutoLogin()
        {
            var username = await _quickRepository.GetAsync(QuickSettingsType.Username);
            var password = await _quickRepository.GetAsync(QuickSettingsType.Password);
            // Both settings must exist; if either is missing, null is returned without any remote
            // call.
            if (username == null || password == null)
                return null;
            try
            {
                // Any failure here, whether bad stored data, a decryption error, a network error
                // or rejected credentials, gives null. Because Login throws before changing the
                // settings, the stored credentials stay and are tried again next time.
                return await Login(username.Value, _encryptionService.Decrypt(password.Value), true);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task Logout()
        {
            LoggedUser = null;
            _applicationCache.Token = null;
            await ForgetCredentials();
            await _quickRepository.DeleteByKeyAsync(QuickSettingsType.UserPic);
            _facebookManager.Logout();
        }

        public Task ResetPassword(string email)
        {
            return _userResource.ResetPassword(email);
        }

        public async Task UpdateAccountInfo(ClientUserDto user)
        {
            LoggedUser = await _userResource.Put(user.Id, user);
        }

        public async Task<ClientUserDto> LoginWithFacebook(string facebookToken)
        {
            // A fresh GUID is sent with every call, written as 32 hex digits without hyphens.
            LoggedUser = await _userResource.LoginWithFacebook(facebookToken, Guid.NewGuid().ToString("N"));
            return LoggedUser;
        }

        public Task SaveUserPic(string userUrl)
        {
            return _quickRepository.AddOrUpdateAsync(QuickSettingsType.UserPic, userUrl);
        }

        public async Task<string> GetUserPicIfExist()
        {
            // Returns null when no picture has been saved.
            return (await _quickRepository.GetAsync(QuickSettingsType.UserPic))?.Value;
        }

        private async Task ForgetCredentials()
        {
            await _quickRepository.DeleteByKeyAsync(QuickSettingsType.Username);
            await _quickRepository.DeleteByKeyAsync(QuickSettingsType.Password);
        }
    }
}
