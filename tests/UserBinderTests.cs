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
            return new ClientUserDto { Name = "Anna", Surname = "Neri", Phone = "3401234567", Mail = mail, Password = "anna123" };
        }

        [Fact]
        public async Task Login_TellsEmptyFieldsFromWrongPasswordThenLogsIn()
        {
            var app = new TestApp();
            var binder = TestApp.Resolve<UserBinder>();
            var done = 0;
            binder.LoginDone.AddAction(this, () => done++);

            await binder.Login("", "pizza123", false);
            await binder.Login(TestApp.Mario, "sbagliata", false);
            Assert.Null(binder.LoggedUser);
            await binder.Login(TestApp.Mario, "pizza123", false);

            Assert.Equal(1, done);
            Assert.Equal("Rossi", binder.LoggedUser.Surname);
            Assert.Equal(new[]
            {
                ("Error", "Compila i dati", "Devi inserire email e password."),
                ("Error", "Errore nel Login", "Mail e/o Password errate!")
            }, app.Shown);
        }

        [Fact]
        public async Task RememberMe_AutoLoginsAtTheNextStartOnlyWhenRemembered()
        {
            var first = new TestApp();
            await TestApp.Resolve<UserBinder>().Login(TestApp.Mario, "pizza123", true);
            Assert.NotEqual("pizza123", TestApp.Resolve<IQuickRepository>().Get(QuickSettingsType.Password).Value);

            new TestApp(first.Sqlite.Path);
            Assert.Equal(TestApp.Mario, (await TestApp.Resolve<IUserService>().TryAutoLogin()).Mail);
            Assert.Equal("Mario", TestApp.Resolve<UserBinder>().LoggedUser.Name);
            await TestApp.Resolve<UserBinder>().Login(TestApp.Mario, "pizza123", false);

            new TestApp(first.Sqlite.Path);
            Assert.Null(await TestApp.Resolve<IUserService>().TryAutoLogin());
            Assert.Null(TestApp.Resolve<UserBinder>().LoggedUser);
        }

        [Fact]
        public async Task LoginWithFacebook_LogsInAsTheFacebookUser()
        {
            new TestApp();
            var binder = TestApp.Resolve<UserBinder>();

            binder.LoginWithFacebook();

            await Wait.Until(() => binder.LoggedUser?.Mail == "giulia.verdi@example.com" && !binder.IsBusy);
            Assert.Equal("Giulia", binder.LoggedUser.Name);
            await Wait.Until(() => binder.UserPicUrl.Result == "http://localhost/giulia.jpg");
        }

        [Fact]
        public async Task Register_LogsInTheNewUserAndRefusesAMailAlreadyUsed()
        {
            var app = new TestApp();
            var binder = TestApp.Resolve<UserBinder>();

            await binder.Register(NewUser("anna.neri@example.com"));
            Assert.Equal("anna.neri@example.com", binder.LoggedUser.Mail);
            Assert.True(binder.LoggedUser.Id > 3);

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
            await Wait.Until(() => _api.Output.Contains("Reset password richiesto per " + TestApp.Mario));
        }

        [Fact]
        public async Task UpdateCustomer_UpdatesTheLoggedUserAndWantsEveryField()
        {
            var app = new TestApp();
            var binder = TestApp.Resolve<UserBinder>();
            await binder.Register(NewUser("paolo.gialli@example.com"));
            var edit = new ClientUserDto { Id = binder.LoggedUser.Id, Name = "Paolo", Surname = "Gialli", Phone = "3409998877", Mail = "paolo.g@example.com" };

            await binder.UpdateCustomer(edit);
            Assert.Equal("Paolo", binder.LoggedUser.Name);
            Assert.Equal("paolo.g@example.com", binder.LoggedUser.Mail);

            await binder.UpdateCustomer(new ClientUserDto { Id = edit.Id, Name = "Piero", Surname = "Gialli", Mail = edit.Mail });
            Assert.Equal("Paolo", binder.LoggedUser.Name);
            Assert.Equal(new[]
            {
                ("Success", "Operazione conclusa", "I dati sono stati aggiornati correttamente"),
                ("Warning", "Dati mancanti", "Tutti i campi sono obbligatori")
            }, app.Shown);
        }
    }
}
