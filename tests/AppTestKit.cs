// Test kit: the API stand-in shared by the app tests, the platform's services of a test app, polling.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using DalveLix.Dtos;
using DalveLix.ModelBinders;
using DalveLix.ModelBinders.Binders;
using DalveLix.Repository;
using DalveLix.Services;
using DalveLix.Services.Facebook;
using DalveLix.Services.Facebook.Model;
using DryIoc;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DalveLix.Tests
{
    [CollectionDefinition("Api")]
    public class ApiCollection : ICollectionFixture<ApiFixture>
    {
    }

    public class ApiFixture : IDisposable
    {
        /// <summary>
        /// The dotnet process running the API, killed with its process tree in Dispose.
        /// </summary>
        private readonly Process _server;
        /// <summary>
        /// Appended from the output event and read by tests on other threads, so both sides take
        /// the lock.
        /// </summary>
        private readonly StringBuilder _output = new StringBuilder();

        public ApiFixture()
        {
            // Port 0 makes the system pick a free port, and the listener is stopped so that the
            // server can bind that same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var root = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/";
            listener.Stop();
            Environment.SetEnvironmentVariable("DALVELIX_API_URL", root + "api/");
            Environment.SetEnvironmentVariable("DALVELIX_TOKEN_URL", root + "token");

            var bin = new DirectoryInfo(AppContext.BaseDirectory);
            // Four parents up from bin/<configuration>/<framework> of the test project is the
            // folder holding stubs, and the same configuration and framework folder names are
            // reused for the API's build output.
            var dll = Path.Combine(bin.Parent.Parent.Parent.Parent.FullName, "stubs", "RestaurantApi", "bin", bin.Parent.Name, bin.Name, "RestaurantApi.dll");
            _server = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls {root}")
            {
                RedirectStandardOutput = true,
                WorkingDirectory = Path.GetDirectoryName(dll)
            });
            _server.OutputDataReceived += (sender, e) =>
            {
                lock (_output)
                {
                    _output.AppendLine(e.Data);
                }
            };
            // Without this call OutputDataReceived never fires, and the wait below would time out.
            _server.BeginOutputReadLine();
            Wait.Until(() => Output.Contains("Now listening on"), 30000).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Returns a snapshot of every line received so far, one per line.
        /// </summary>
        public string Output
        {
            get
            {
                lock (_output)
                {
                    return _output.ToString();
                }
            }
        }

        public void Dispose()
        {
            // Kill(true) also ends child processes, and WaitForExit makes Dispose return only
            // after the server has exited.
            _server.Kill(true);
            _server.WaitForExit();
        }
    }

    /// <summary>
    /// The primary constructor's dbPath is passed on to TestSqlite, which is registered as ISqlite.
    /// </summary>
    public class TestApp(string dbPath = null) : MvbApp, INotification, IFacebookManager, ISpecificOrderType
    {
        public const string Mario = "mario.rossi@example.com";
        /// <summary>
        /// Holds (kind, title, subtitle) for each notification in call order. Shown returns a copy
        /// so a test can enumerate it while more are added.
        /// </summary>
        private readonly List<(string, string, string)> _shown = new List<(string, string, string)>();

        public TestSqlite Sqlite { get; } = new TestSqlite(dbPath);

        public OrderType OrderType => OrderType.Droid;

        public static T Resolve<T>()
        {
            return Container.Resolve<T>();
        }

        public static async Task LoadMenuAsync()
        {
            await Resolve<IMenuService>().LoadRemoteMenuAndSetCache();
        }

        /// <summary>
        /// Sets the product and variation keys on the container's ProductDetailBinder, then adds
        /// that product to the cart through the same binder.
        /// </summary>
        public static void AddToCart(string productKey, params string[] variationKeys)
        {
            var detail = Resolve<ProductDetailBinder>();
            detail.InitWithProductKeyAndVariations(productKey, variationKeys);
            detail.AddToCart(productKey);
        }

        public List<(string, string, string)> Shown
        {
            get
            {
                lock (_shown)
                {
                    return new List<(string, string, string)>(_shown);
                }
            }
        }

        /// <summary>
        /// Registers this instance for the three interfaces it implements, so app code that
        /// resolves them reaches the recording methods below.
        /// </summary>
        protected override void RegisterSpecificService(Container container)
        {
            container.RegisterInstance<ISqlite>(Sqlite);
            container.RegisterInstance<INotification>(this);
            container.RegisterInstance<IFacebookManager>(this);
            container.RegisterInstance<ISpecificOrderType>(this);
        }

        public void Info(string title, string subtitle) => Show("Info", title, subtitle);

        public void Success(string title, string subtitle) => Show("Success", title, subtitle);

        public void Warning(string title, string subtitle) => Show("Warning", title, subtitle);

        public void Error(string title, string subtitle) => Show("Error", title, subtitle);

        public void Login(Action<FacebookUser, FacebookResult> onLoginComplete)
        {
        }

        public void Logout()
        {
        }

        private void Show(string kind, string title, string subtitle)
        {
            lock (_shown)
            {
                _shown.Add((kind, title, subtitle));
            }
        }
    }

    public static class Wait
    {
        /// <summary>
        /// Checks about every 20 ms, so the default 10000 ms allows roughly 500 tries. An exception
        /// from the condition counts as not yet true. The deadline is checked only after a failed
        /// try, so the condition runs at least once even with a timeout of 0, and Assert.Fail
        /// throws to end the wait as a test failure.
        /// </summary>
        public static async Task Until(Func<bool> condition, int timeoutMs = 10000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (true)
            {
                try
                {
                    if (condition())
                    {
                        return;
                    }
                }
                catch (Exception)
                {
                }
                if (DateTime.UtcNow > end)
                {
                    Assert.Fail("Condizione non raggiunta in tempo");
                }
                await Task.Delay(20);
            }
        }
    }
}
