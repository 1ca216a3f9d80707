// Device tests: the app, started from its launcher on the stand-in device with its own container, against the API stand-in.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Android.Content.PM;
using Android.StandIn;
using DalveLix.Common;
using DalveLix.Common.Cache;
using DalveLix.Droid;
using DalveLix.Droid.Services;
using DalveLix.Dtos;
using DalveLix.ModelBinders;
using DalveLix.Resources.Impl;
using DalveLix.Services.Facebook;
using DalveLix.Services.Facebook.Model;
using DryIoc;
using Org.Json;
using Plugin.Connectivity;
using Xamarin.Facebook;
using Xunit;

namespace DalveLix.Tests
{
    [Collection("Api")]
    public class DeviceTests : IDisposable
    {
        /// <summary>
        /// Taps item 0 of the ready-products list nested in item 1 of the home list.
        /// </summary>
        private const string Margherita = "tap homeRecyclerView 1 readyProductsRecyclerView 0";
        /// <summary>
        /// Taps item 1 of the ready-products list nested in item 2 of the home list.
        /// </summary>
        private const string CocaCola = "tap homeRecyclerView 2 readyProductsRecyclerView 1";
        /// <summary>
        /// Collection fixture of the "Api" collection, injected by xUnit; its Output is read to
        /// check what the app sent.
        /// </summary>
        private readonly ApiFixture _api;
        /// <summary>
        /// Screen text gathered by Do and by the polling in See since the last See. See searches
        /// it, then clears it.
        /// </summary>
        private string _seen = "";

        /// <summary>
        /// xUnit builds a new instance for each test, so each test starts from its own empty
        /// temporary folder as working directory and HOME. Restarts within one test keep that
        /// folder.
        /// </summary>
        public DeviceTests(ApiFixture api)
        {
            _api = api;
            var folder = Directory.CreateTempSubdirectory("dalvelix-device-").FullName;
            Directory.SetCurrentDirectory(folder);
            Environment.SetEnvironmentVariable("HOME", folder);
            // Local hour 17 by default: lunch is over and dinner slots remain, which is why the
            // order test expects 19:00 as the first time.
            Clock(17);
        }

        /// <summary>
        /// Quits the device after every test, failed ones included, since xUnit calls Dispose
        /// either way.
        /// </summary>
        public void Dispose()
        {
            Device.Quit();
        }

        /// <summary>
        /// Sets the process time zone so the local hour equals the given one, with minutes
        /// unchanged. Example: hour 17 at 09 UTC gives (17 - 9 + 36) % 24 - 12 = 8, so TZ becomes
        /// Etc/GMT-8, which is UTC+8 because Etc names invert the sign. Hour 23 at 09 UTC gives
        /// -10, Etc/GMT+10, which is 23 of the day before. The offset stays within -12..11, a range
        /// Etc zone names cover.
        /// </summary>
        private static void Clock(int hour)
        {
            var offset = (hour - DateTime.UtcNow.Hour + 36) % 24 - 12;
            // The three format sections write the sign explicitly for positive, negative and zero
            // values; a zero offset gives Etc/GMT+0.
            Environment.SetEnvironmentVariable("TZ", $"Etc/GMT{-offset:+0;-0;+0}");
            // Without this, TimeZoneInfo.Local would keep the zone it read earlier and ignore the
            // new TZ.
            TimeZoneInfo.ClearCachedData();
        }

        /// <summary>
        /// Blocks until the home title is on screen, which also shows that the home has loaded.
        /// </summary>
        private void Start()
        {
            Device.Start(typeof(MainActivity).Assembly);
            See("homeDescriptorHeaderTitle: Benvenuti al Tasty Corner");
        }

        /// <summary>
        /// Appends every resulting screen to _seen for a later See and returns only the last one;
        /// with no commands it returns an empty string.
        /// </summary>
        private string Do(params string[] commands)
        {
            var screen = "";
            foreach (var command in commands)
            {
                _seen += (screen = Device.Run(command)) + "\n";
            }
            return screen;
        }

        /// <summary>
        /// Polls every 50 ms for up to 10 seconds until each text has appeared in the screens
        /// gathered since the last See, so a text shown briefly after an earlier Do still counts.
        /// It then clears _seen, asserts each text and fails on a lower-case "errore:". Contains is
        /// case-sensitive, so upper-case titles such as "ERRORE NEL LOGIN" do not trigger that
        /// check.
        /// </summary>
        private string See(params string[] texts)
        {
            var watch = Stopwatch.StartNew();
            while (!texts.All(_seen.Contains) && watch.ElapsedMilliseconds < 10000)
            {
                Thread.Sleep(50);
                _seen += Device.Screen() + "\n";
            }
            var seen = _seen;
            _seen = "";
            Assert.All(texts, text => Assert.Contains(text, seen));
            Assert.DoesNotContain("errore:", seen);
            return seen;
        }

        private string Checked(string screen)
        {
            // Lists the checked variation names in screen order, joined by spaces, such as
            // "Integrale Funghi"; \w+ stops at a space, so only the first word of a name is
            // captured.
            return string.Join(" ", Regex.Matches(screen, @"ShowCheck\s+VariationName: (\w+)").Select(m => m.Groups[1].Value));
        }

        [Fact]
        public void Start_ShowsFourTabsAndTheHomeOnceTheNetworkIsBack()
        {
            // At 23 no slot is left for today, hence the warning expected once the home loads. The
            // network is turned off before the start so the app opens offline.
            Clock(23);
            CrossConnectivity.Current.SetNetworkOn(false);
            try
            {
                Device.Start(typeof(MainActivity).Assembly);
                var offline = See("CONNESSIONE ASSENTE! - Aspetto una connessione internet..");
                // The asterisks mark the selected tab; the home content must not be shown yet.
                Assert.Contains("tabs: *home* category cart settings", offline);
                Assert.DoesNotContain("Benvenuti", offline);
                // Turns the network back on from the device, after which the home is expected to
                // load without a restart.
                Do("net on");
            }
            finally
            {
                // Restored in finally so that a failed assertion does not leave later tests
                // offline.
                CrossConnectivity.Current.SetNetworkOn(true);
            }

            See("homeDescriptorHeaderImageView: http://localhost:5080/img/header.jpg", "homeDescriptorHeaderTitle: Benvenuti al Tasty Corner",
                "ATTENZIONE - Nessun orario disponibile per oggi.");
            var home = Do("show");
            Assert.Contains("readyProductGroupName: Le nostre pizze", home);
            Assert.Contains("readyProductTitle: Pizza Diavola", home);
            Assert.Contains("readyProductGroupName: Panini e bibite", home);
            Assert.Contains("readyProductTitle: Panino con porchetta", home);
            // No last-visited group yet, since nothing has been opened in this fresh folder.
            Assert.DoesNotContain("Ultimi prodotti visitati", home);
        }

        [Fact]
        public void Home_HeaderOpensTheCategoriesAndAReadyProductItsDetailWithItsVariations()
        {
            Start();
            // Tapping the home header image switches to the category tab.
            Assert.Contains("tabs: home *category* cart settings", Do("tap homeRecyclerView 0 homeDescriptorHeaderImageView"));

            var detail = Do("tap tabs 0", Margherita);
            Assert.Contains("productDetailName: Pizza Margherita", detail);
            Assert.Contains("productDetailImage: http://localhost:5080/img/margherita.jpg", detail);
            Assert.Contains("productDetailPrice: 7.00€", detail);
            // Opened from the home, the margherita already has Integrale and Funghi checked.
            Assert.Equal("Integrale Funghi", Checked(detail));
        }

        [Fact]
        public void Categories_ShowTheirProductsAndAProductItsDetail()
        {
            Start();
            Do("tap tabs 1");
            var pizze = Do("tap categoriesRecyclerView 0");
            Assert.Contains("productCategory_name: Pizza Quattro Formaggi", pizze);
            Assert.DoesNotContain("Panino", pizze);
            // up goes back from the product list to the categories list.
            Assert.Contains("categoryName: Bibite", Do("up"));

            // The third category, then its second product, opens ProductDetailActivity for the
            // water.
            var detail = Do("tap categoriesRecyclerView 2", "tap productListRecyclerView 1");
            Assert.Contains("[ProductDetailActivity]", detail);
            Assert.Contains("productDetailName: Acqua naturale 50 cl", detail);
            Assert.Contains("productDetailPrice: 1.00€", detail);
        }

        [Fact]
        public void ProductDetail_TogglesVariationsByTheirGroupsAndAddsToTheCart()
        {
            Start();
            Do("tap tabs 1", "tap categoriesRecyclerView 0");
            // From a category list the margherita opens with the default Normale. The first group
            // acts as a single choice: tapping Integrale replaces Normale, and tapping it again
            // keeps it checked, at 6.50€.
            Assert.Equal("Normale", Checked(Do("tap productListRecyclerView 0")));
            Assert.Equal("Integrale", Checked(Do("tap variationGroupsRecyclerView 0 variationRecyclerView 1")));
            var screen = Do("tap variationGroupsRecyclerView 0 variationRecyclerView 1");
            Assert.Equal("Integrale", Checked(screen));
            Assert.Contains("productDetailPrice: 6.50€", screen);
            // The second group allows several checks: Mozzarella and Funghi bring 6.50€ to 8.00€.
            // Tapping Mozzarella again unchecks it and leaves 7.00€, so Mozzarella counts 1.00€
            // and Funghi 0.50€.
            screen = Do("tap variationGroupsRecyclerView 1 variationRecyclerView 0", "tap variationGroupsRecyclerView 1 variationRecyclerView 1");
            Assert.Equal("Integrale Mozzarella Funghi", Checked(screen));
            Assert.Contains("productDetailPrice: 8.00€", screen);
            screen = Do("tap variationGroupsRecyclerView 1 variationRecyclerView 0");
            Assert.Equal("Integrale Funghi", Checked(screen));
            Assert.Contains("productDetailPrice: 7.00€", screen);

            // The added product shows up first in the last-visited group on the home, and in the
            // cart with its variations in the description.
            Do("tap addToCartButton", "tap tabs 0");
            Assert.Matches(@"readyProductGroupName: Ultimi prodotti visitati\s+readyProductsRecyclerView\s+\[0\]\s+.*\s+readyProductTitle: Pizza Margherita",
                See("CARRELLO - Aggiunto al carrello", "Ultimi prodotti visitati"));
            Assert.Contains("cartItemDescription: Pizza Margherita con Integrale, Funghi", Do("tap tabs 2"));
        }

        [Fact]
        public void Cart_GroupsEditsAndRemovesLinesAndSurvivesARestart()
        {
            Start();
            Assert.Contains("Il carrello è vuoto", Do("tap tabs 2"));
            // The same margherita added twice merges into one line of count 2: 2 x 7.00€ = 14.00€,
            // plus 2.50€ for the drink gives 16.50€.
            Do("tap tabs 0", Margherita, "tap addToCartButton", Margherita, "tap addToCartButton", CocaCola, "tap addToCartButton");

            var cart = Do("tap tabs 2");
            Assert.Matches(@"cartItemDescription: Pizza Margherita con Integrale, Funghi\s+cartItemCount: 2\s+cartItemPrice: 14.00€", cart);
            Assert.Matches(@"cartItemDescription: Coca-Cola 33 cl classico\s+cartItemCount: 1\s+cartItemPrice: 2.50€", cart);
            Assert.Contains("cartTotalPrice: 16.50€", cart);
            Assert.DoesNotContain("Il carrello è vuoto", cart);
            // Swiping the drink line removes it, so the total drops back to 14.00€.
            cart = Do("swipe cartRecyclerView 1");
            Assert.Contains("cartTotalPrice: 14.00€", cart);
            Assert.DoesNotContain("Coca-Cola", cart);
            // The editor opens at the line's count: plus gives 3, two minus taps give 1, and
            // closing saves it, so the total becomes 7.00€.
            var edit = Do("tap cartRecyclerView 0");
            Assert.Contains("main_description: Pizza Margherita con Integrale, Funghi", edit);
            Assert.Contains("counter: 2", edit);
            Assert.Contains("counter: 3", Do("tap plus"));
            Assert.Contains("counter: 1", Do("tap minus_button", "tap minus_button"));
            Assert.Contains("cartTotalPrice: 7.00€", Do("tap cart_close"));

            // After a quit and restart in the same folder, the edited line is still there.
            Device.Quit();
            Start();
            Do("tap tabs 2");
            Assert.Matches(@"Integrale, Funghi\s+cartItemCount: 1\s+cartItemPrice: 7.00€", See("cartTotalPrice: 7.00€"));
            Assert.Contains("Il carrello è vuoto", Do("swipe cartRecyclerView 0"));
        }

        [Fact]
        public void Order_WantsACartAndALoginValidatesTheOrderAndSendsIt()
        {
            Start();
            // Ordering first needs a non-empty cart, then a login. The login opens the order
            // screen with take-away, the first free time 19:00 and cash.
            Do("tap tabs 2", "tap orderButton");
            See("ATTENZIONE - Il tuo carrello è vuoto");
            Do("tap tabs 0", Margherita, "tap addToCartButton", CocaCola, "tap addToCartButton", "tap tabs 2");
            Assert.Contains("[LoginActivity]", Do("tap orderButton"));
            Do("type login_username " + TestApp.Mario, "type login_password pizza123", "tap login_button");
            See("[OrderActivity]", "orderDescriptorTextView: Verrai a prendere il tuo ordine al Gusto Rapido", "Orario selezionato: 19:00",
                "Pagamento selezionato: contanti", "1X Pizza Margherita con Integrale, Funghi", "1X Coca-Cola 33 cl classico", "LOGIN ESEGUITO - Ben tornato Mario!");

            // The address form needs both street and ring; each missing one gives its own warning.
            Do("tap orderRecyclerView 1", "type addressRing Rossi", "tap deliveryButton");
            See("ATTENZIONE - Indirizzo obbligatorio");
            Do("type addressStreet Via Roma 1", "type addressRing", "tap deliveryButton");
            See("ATTENZIONE - Campanello obbligatorio");
            Assert.Contains("orderDescriptorTextView: Via Roma 1", Do("type addressRing Rossi", "tap deliveryButton"));
            // Delivery with 7.00€ + 2.50€ = 9.50€ is under the delivery minimum, so sending is
            // refused.
            Do("tap sendOrderButton");
            See("ORDINE MINIMO PER CONSEGNA A DOMICILIO");
            // After switching back to take-away, the time list runs to 22:00. Choice 1 is the
            // second slot, 19:15, and payment choice 1 changes the payment.
            Assert.Contains("choiceText: 22:00", Do("tap orderRecyclerView 1", "tap takeAwayButton", "tap orderRecyclerView 2"));
            Assert.Contains("Orario selezionato: 19:15", Do("tap choiceRecyclerView 1"));
            Assert.Contains("Pagamento selezionato: PayPal", Do("tap orderRecyclerView 3", "tap choiceRecyclerView 1"));
            // Sending shows a recap dialog; the positive button sends the order, thanks the user
            // and empties the cart.
            Do("tap sendOrderButton");
            See("dialog: Riepilogo ordine - Indirizzo: Verrai a ritirare il tuo ordine in negozio. - Orario: 19:15 - Pagamento: PayPal");
            Do("tap positive");
            See("ORDINE INVIATO - Grazie per il tuo ordine!", "Il carrello è vuoto");
            // The API output must hold the order line: user, time, take-away as consegna=False,
            // payment, and each product with its variation keys.
            Assert.True(SpinWait.SpinUntil(() => _api.Output.Contains(TestApp.Mario + " 19:15 consegna=False pagamento=PayPal: pizza-margherita[integrale,funghi]; coca-cola[]"), 10000));

            // A new order starts with the payment chosen last time.
            Do("tap tabs 0", CocaCola, "tap addToCartButton", "tap tabs 2", "tap orderButton");
            See("[OrderActivity]", "Pagamento selezionato: PayPal");
        }

        [Fact]
        public void Login_TellsEmptyFieldsFromWrongCredentialsAndRemembersTheUser()
        {
            Start();
            Assert.Contains("accountName: Accedi o registrati", Do("tap tabs 3"));
            // An empty password and a wrong one get different messages.
            Do("tap accountButton", "type login_username " + TestApp.Mario, "tap login_button");
            See("COMPILA I DATI - Devi inserire email e password.");
            Do("type login_password sbagliata", "tap login_button");
            See("ERRORE NEL LOGIN - Mail e/o Password errate!");
            // With remember-me on, the login survives a quit and restart.
            Do("type login_password pizza123", "switch login_remember_me_switch", "tap login_button");
            See("accountName: Ciao Mario!", "LOGIN ESEGUITO - Ben tornato Mario!");

            Device.Quit();
            Start();
            Assert.Contains("accountName: Ciao Mario!", Do("tap tabs 3"));
        }

        [Fact]
        public void LoginWithFacebook_GreetsTheFacebookUserWithHisPicture()
        {
            Start();
            Do("tap tabs 3", "tap accountButton");
            // Offline, the Facebook login shows an error. After the network is restored, a second
            // tap logs in with the name and picture the API returns.
            CrossConnectivity.Current.SetNetworkOn(false);
            try
            {
                Do("tap FacebookButton");
                See("ERRORE - Si è verificato un errore durante la login con Facebook");
            }
            finally
            {
                CrossConnectivity.Current.SetNetworkOn(true);
            }
            Do("tap FacebookButton");
            See("accountName: Ciao Giulia!", "userImg: http://localhost:5080/img/giulia.jpg", "LOGIN ESEGUITO - Ben tornato Giulia!");

            // Calls the Graph callback directly with JSON to check that last_name reaches
            // FacebookUser.LastName; OnLoginComplete is replaced to capture the user.
            var manager = (FacebookManagerDroid)MvbApp.Container.Resolve<IFacebookManager>();
            FacebookUser user = null;
            manager.OnLoginComplete = (facebookUser, result) => user = facebookUser;
            manager.OnCompleted(new JSONObject("{\"first_name\": \"Giulia\", \"last_name\": \"Verdi\"}"), new GraphResponse());
            Assert.Equal("Verdi", user.LastName);
        }

        [Fact]
        public void Register_WantsThePasswordRepeatedThenLogsIn()
        {
            Start();
            // A repeated password that differs is refused, and no login happens until the two
            // match.
            Do("tap tabs 3", "tap accountButton", "tap login_register_button", "type registerName Sara", "type registerSurname Blu", "type registerPhone 3471112233",
                "type registerMail sara.blu@example.com", "type registerPassword sara123", "type registerRepeatPassword sara321", "tap registerButton");
            See("ERRORE NELLA REGISTRAZIONE - Le password non coincidono. Ripetere la stessa password inserita!");
            Do("type registerRepeatPassword sara123", "tap registerButton");
            See("accountName: Ciao Sara!", "LOGIN ESEGUITO - Ben tornato Sara!");
        }

        [Fact]
        public void ResetPassword_WantsAMailThenConfirmsTheRequest()
        {
            Start();
            // An empty mail is refused; a valid one shows both messages, and the API output
            // records the request.
            Do("tap tabs 3", "tap accountButton", "tap login_reset_password", "tap resetRequestButton");
            See("RESET PASSWORD FALLITA - Inserisci una mail valida");
            Do("type resetPasswordEmail luca.bianchi@example.com", "tap resetRequestButton");
            See("accountName: Accedi o registrati", "RICHIESTA INVIATA! - Riceverai una mail per reimpostare la password.",
                "RESET PASSWORD RICHIESTA - Riceverai a breve una mail");
            Assert.True(SpinWait.SpinUntil(() => _api.Output.Contains("Reset password richiesto per luca.bianchi@example.com"), 10000));
        }

        [Fact]
        public void AccountInfo_AsksForThePhoneWantsEveryFieldUpdatesAndLogsOut()
        {
            // Registers the account before the app starts, with no phone number, so the order flow
            // has to ask for one.
            new UserResource(new CommonSettings(), CrossConnectivity.Current, new ApplicationCache())
                .Register(new ClientUserDto { Name = "Nina", Surname = "Neri", Mail = "nina.neri@example.com", Password = "nina123" }).Wait();
            Start();
            Do("tap tabs 3", "tap accountButton", "type login_username nina.neri@example.com", "type login_password nina123", "tap login_button");
            See("accountName: Ciao Nina!", "LOGIN ESEGUITO - Ben tornato Nina!");
            Do("tap tabs 0", CocaCola, "tap addToCartButton", "tap tabs 2", "tap orderButton");
            // Ordering with the phone missing opens the account info screen, with an empty phone
            // field and a warning, instead of the order screen.
            Assert.Contains("logged_user_telephone: (Telefono)", See("[AccountInfoActivity]", "COMPLETA I DATI - Numero di telefono obbligatorio."));

            // Clearing the name must refuse the update, and no progress indicator may be left on
            // screen.
            Do("type logged_user_telephone 3331112222", "type logged_user_name", "tap account_update_button");
            See("DATI MANCANTI - Tutti i campi sono obbligatori");
            Assert.DoesNotContain("progress:", Do("show"));
            Do("type logged_user_name Ninetta", "tap account_update_button");
            // After a successful update, the cart total of 2.50€ appears again.
            See("OPERAZIONE CONCLUSA - I dati sono stati aggiornati correttamente", "cartTotalPrice: 2.50€");
            Assert.Contains("accountName: Ciao Ninetta!", Do("tap tabs 3"));
            Assert.Contains("logged_user_telephone: 3331112222", Do("tap accountButton"));
            // Logging out returns the account tab to its guest text, and the account button leads
            // to the login again.
            Do("tap logout_button");
            See("accountName: Accedi o registrati", "LOGOUT - Ci vediamo presto!");
            Assert.Contains("[LoginActivity]", Do("tap accountButton"));
        }

        [Fact]
        public void Settings_OpenTheirLinksAboutAndDisclaimer()
        {
            Start();
            Assert.Contains("appVersion: Versione: 1.0", Do("tap tabs 3"));
            // The phone permission starts denied and is granted once the call button is tapped.
            // Each button is checked by the intent it fires.
            Assert.Equal(Permission.Denied, Device.Activity.CheckSelfPermission("android.permission.CALL_PHONE"));
            Assert.Contains("intent: android.intent.action.DIAL tel:05550100000", Do("tap phonecallButton"));
            Assert.Equal(Permission.Granted, Device.Activity.CheckSelfPermission("android.permission.CALL_PHONE"));
            Assert.Contains("intent: android.intent.action.VIEW geo:0,0?q=sample+restaurant", Do("tap mapButton"));
            Assert.Contains("intent: android.intent.action.VIEW http://www.restaurant.example/", Do("tap websiteButton"));

            // Checks the about screen's links, then goes up to settings and opens the disclaimer,
            // whose close returns to MainActivity.
            Do("tap aboutButton");
            Assert.Contains("VIEW http://www.tastycorner.example/", Do("tap website_link"));
            Assert.Contains("VIEW http://dalvelix.ecommerce.devstudio.example/#categories", Do("tap ecommerce_link"));
            Assert.Contains("VIEW http://devstudio.example/blog", Do("tap zenrotor_link"));
            Assert.Contains("VIEW geo:0,0?q=tasty+corner", Do("tap maps_link"));
            Assert.Contains("DIAL tel:05550100000", Do("tap call_link"));
            Assert.Contains("Prezzi e immagini sono indicativi.", Do("up", "tap disclaimerButton"));
            Assert.Contains("[MainActivity]", Do("tap disclaimer_close"));
        }
    }
}
