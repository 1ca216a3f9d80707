/*
 * Drives UserBinder through TestApp against the shared API fixture to test remember-me auto login,
 * registration errors and password reset. Services are resolved through the static TestApp.Resolve
 * after each new TestApp is built. A new TestApp with no path stands for a fresh installation.
 * Passing an earlier Sqlite.Path stands for restarting the same one. Messages shown to the user
 * are collected in Shown as (kind, title, text) triples and compared in order.
 */
using System.Security.Cryptography;
using System.Threading.Tasks;
using DalveLix.Domain.Model;
using DalveLix.Dtos;
using DalveLix.ModelBinders.Binders;
using DalveLix.Repository;
using DalveLix.Services;
using Xunit;

namespace DalveLix.Tests
{
    [Collection("Api")]
    public class UserBinderTests
    {
        private readonly ApiFixture _api;

        public UserBinderTests(ApiFixture api)
        {
            _api = api;
        }

        private static ClientUserDto NewUser(string mail)
        {
            // Every required field is filled, so a test can blank a single field to trigger
            // exactly one missing-field error.
            return new ClientUserDto { Name = "Anna", Surname = "Neri", Phone = "3401234567", Mail = mail, Password = "anna123" };
        }

        [Fact]
        public async Task RememberMe_AutoLoginsAtTheNextStartOnlyWhenRemembered()
        {
            var first = new TestApp();
            await TestApp.Resolve<UserBinder>().Login(TestApp.Mario, "pizza123", true);
            var saved = TestApp.Resolve<IQuickRepository>().Get(QuickSettingsType.Password).Value;
            // The remembered password must not be stored as plain text.
            Assert.NotEqual("pizza123", saved);
            new TestApp();
            // A second installation either fails to decrypt the saved value with
            // CryptographicException or gets something other than the password.
            var decryptError = Record.Exception(() => Assert.NotEqual("pizza123", TestApp.Resolve<IEncryptionService>().Decrypt(saved)));
            Assert.True(decryptError == null || decryptError is CryptographicException, "another installation reads the password");

            // Restarting on the first database finds the remembered login and signs Mario in
            // without a password.
            new TestApp(first.Sqlite.Path);
            Assert.Equal(TestApp.Mario, (await TestApp.Resolve<IUserService>().TryAutoLogin()).Mail);
            Assert.Equal("Mario", TestApp.Resolve<UserBinder>().LoggedUser.Name);
            // Logging in again without remember-me must stop the next start from logging in
            // automatically.
            await TestApp.Resolve<UserBinder>().Login(TestApp.Mario, "pizza123", false);

            new TestApp(first.Sqlite.Path);
            Assert.Null(await TestApp.Resolve<IUserService>().TryAutoLogin());
            Assert.Null(TestApp.Resolve<UserBinder>().LoggedUser);
        }

        [Fact]
        public async Task Register_LogsInTheNewUserAndRefusesAMailAlreadyUsed()
        {
            var app = new TestApp();
            var binder = TestApp.Resolve<UserBinder>();

            await binder.Register(NewUser("anna.neri@example.com"));
            Assert.Equal("anna.neri@example.com", binder.LoggedUser.Mail);
            Assert.True(binder.LoggedUser.Id > 3);

            // A failed registration does not throw; each failure adds one error message to Shown.
            await binder.Register(NewUser(TestApp.Mario));
            var missing = NewUser("altra@example.com");
            missing.Phone = "";
            await binder.Register(missing);

            Assert.Equal(new[]
            {
                ("Error", "Errore", "Mail già registrata"),
                ("Error", "Errore nella Registrazione", "Devi riempire tutti i campi obbligatori: Telefono")
            }, app.Shown);
        }

        [Fact]
        public async Task ResetPassword_SendsTheRequestForAKnownMailAndWarnsOnAnEmptyOne()
        {
            var app = new TestApp();
            var binder = TestApp.Resolve<UserBinder>();
            var done = false;
            // The handler is registered under this test instance and only sets a flag when the
            // reset succeeds.
            binder.ResetPasswordDone.AddAction(this, () => done = true);

            await binder.ResetPassword("");
            Assert.False(done);
            await binder.ResetPassword(TestApp.Mario);

            Assert.True(done);
            Assert.Equal(new[]
            {
                ("Warning", "Compila i dati", "Inserire la mail"),
                ("Success", "Richiesta Inviata!", "Riceverai una mail per reimpostare la password.")
            }, app.Shown);
            // The server side is checked by waiting until the fixture's output contains the
            // request line, rather than asserting at once.
            await Wait.Until(() => _api.Output.Contains("Reset password richiesto per " + TestApp.Mario));
        }
    }
}
