/*
 * Tests the binders on a TestApp container. It covers menu caching keyed by a version, product and
 * category lists that fill once the menu arrives, variation toggling with prices, home retries as
 * connectivity changes, and the last-visited group. FlakyConnectivity replaces IConnectivity in
 * the container to control what the home sees as the network comes and goes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DalveLix.Domain.Model;
using DalveLix.Dtos;
using DalveLix.ModelBinders.Binders;
using DalveLix.Repository;
using DalveLix.ModelBinders;
using DalveLix.Services;
using DryIoc;
using Plugin.Connectivity.Abstractions;
using Xunit;

namespace DalveLix.Tests
{
    [Collection("Api")]
    public class MenuBinderTests
    {
        /// <summary>
        /// Reports connected for a set number of IsConnected reads, then disconnected; starting at
        /// 0, it is offline until Change.
        /// </summary>
        private class FlakyConnectivity : IConnectivity
        {
            private int _connectedReads;

            /// <summary>
            /// Post-decrement: starting from 1, the first read sees 1 &gt; 0 (true) and leaves 0,
            /// and the next sees 0 (false). Every read uses one.
            /// </summary>
            public bool IsConnected => _connectedReads-- > 0;

            public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

            public void Change(int connectedReads)
            {
                _connectedReads = connectedReads;
                // The event always reports connected, whatever the read budget, so the home's
                // reaction is tested against an IsConnected that can turn false right after.
                ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = true });
            }
        }

        [Fact]
        public async Task Menu_LoadsAndIsCachedByVersion()
        {
            var first = new TestApp();
            await TestApp.LoadMenuAsync();
            Assert.Equal(3, TestApp.Resolve<IMenuService>().Categories.Count());
            Assert.Equal(7, TestApp.Resolve<IMenuService>().Products.Count());
            TestApp.AddToCart("coca-cola");
            // Rewrites the cached MENU entry so that a later load shows whether the cache or the
            // remote menu was used.
            var repository = TestApp.Resolve<IJsonObjectRepository>();
            var cached = repository.FilterByKey("MENU").Single();
            var menu = cached.DeserializeTo<MenuDto>();
            menu.Products[0].Name = "Margherita dalla cache";
            cached.SetJson(menu);
            repository.Update(cached);

            // A second TestApp on the same SQLite path sees the rewritten cache and the saved
            // cart.
            new TestApp(first.Sqlite.Path);
            var service = TestApp.Resolve<IMenuService>();
            var cart = TestApp.Resolve<CartBinder>();
            // With the version unchanged, the cached menu is kept: the renamed product shows it,
            // and the cart with the drink is restored.
            await service.LoadRemoteMenuAndSetCache();
            Assert.Equal("Margherita dalla cache", service.ProductByProductKey("pizza-margherita").ProductDto.Name);
            await Wait.Until(() => cart.CartItems.Count == 1);

            // A different stored version brings back the remote menu and its real name, and
            // empties both the cart binder and the saved cart.
            TestApp.Resolve<IQuickRepository>().AddOrUpdate(QuickSettingsType.MenuVersion, "versione-vecchia");
            await service.LoadRemoteMenuAndSetCache();
            Assert.Equal("Pizza Margherita", service.ProductByProductKey("pizza-margherita").ProductDto.Name);
            await Wait.Until(() => cart.CartItems.Count == 0 && !TestApp.Resolve<ICartService>().GetSavedCart().Any());
        }

        [Fact]
        public async Task ProductsAndCategories_FillWhenTheMenuLoadsAfterwards()
        {
            new TestApp();
            var products = TestApp.Resolve<ProductsBinder>();
            var categories = TestApp.Resolve<CategoriesBinder>();
            // Set up before any menu exists, the binders start empty and fill by themselves once
            // the menu loads.
            products.InitForProducts(1);
            categories.InitForCategories();
            Assert.Empty(products.Products);

            await TestApp.LoadMenuAsync();
            Assert.Equal(new[] { "pizza-margherita", "pizza-diavola", "pizza-quattro-formaggi" }, products.Products.Select(p => p.ProductDto.Key));
            Assert.Equal(new[] { "Pizze", "Panini", "Bibite" }, categories.Categories.Select(c => c.Name));

            // Category 3 lists only the drinks, in menu order.
            products.InitForProducts(3);
            Assert.Equal(new[] { "coca-cola", "acqua-naturale" }, products.Products.Select(p => p.ProductDto.Key));
        }

        [Fact]
        public async Task ProductDetail_TogglesVariationsByTheirGroupRules()
        {
            new TestApp();
            await TestApp.LoadMenuAsync();
            var detail = TestApp.Resolve<ProductDetailBinder>();
            detail.InitWithProductKey("pizza-margherita");
            var variations = detail.Product.ProductDto.VariationGroups.SelectMany(g => g.Variations).ToDictionary(v => v.Key);
            string[] Selected() => detail.Variations.Select(v => v.Key).ToArray();

            // The first group has the default Normale and holds one choice: Integrale replaces it,
            // and adding it again changes nothing. In the second group, a second add removes.
            // Prices go from 5.5 to 8.0 with Integrale, Mozzarella and Funghi, then to 7.0 without
            // Mozzarella.
            Assert.Equal(new[] { "normale" }, Selected());
            Assert.Equal(5.5, detail.ActualPrice);
            detail.AddVariation(variations["integrale"]);
            detail.AddVariation(variations["integrale"]);
            Assert.Equal(new[] { "integrale" }, Selected());
            detail.AddVariation(variations["mozzarella"]);
            detail.AddVariation(variations["funghi"]);
            Assert.Equal(new[] { "integrale", "mozzarella", "funghi" }, Selected());
            Assert.Equal(8.0, detail.ActualPrice);
            detail.AddVariation(variations["mozzarella"]);
            Assert.Equal(new[] { "integrale", "funghi" }, Selected());
            Assert.Equal(7.0, detail.ActualPrice);

            // Given variations are applied as they are. When none of them is from the first group,
            // the default Normale is appended after them.
            detail.InitWithProductKeyAndVariations("pizza-diavola", new[] { "integrale" });
            Assert.Equal(new[] { "integrale" }, Selected());
            Assert.Equal(7.5, detail.ActualPrice);
            detail.InitWithProductKeyAndVariations("pizza-margherita", new[] { "funghi", "prosciutto" });
            Assert.Equal(new[] { "funghi", "prosciutto", "normale" }, Selected());
            Assert.Equal(7.5, detail.ActualPrice);
        }

        [Fact]
        public async Task Home_RetriesEachTimeTheNetworkComesBackUntilItLoads()
        {
            // The home starts offline, since the connectivity begins with 0 reads.
            var app = new TestApp();
            var network = new FlakyConnectivity();
            MvbApp.Container.RegisterInstance<IConnectivity>(network);
            var home = TestApp.Resolve<HomeBinder>();
            await home.InitHomeNoCache();

            // One connected read lets a retry start, but the next read fails, so the offline
            // message appears a second time and the home stays empty. A huge budget then lets it
            // load.
            network.Change(1);
            Assert.Equal(2, app.Shown.Count(s => s.Item2 == "Connessione Assente!"));
            Assert.Empty(home.HomeDescriptors);
            network.Change(int.MaxValue);
            await Wait.Until(() => home.HomeDescriptors.Any());
        }

        [Fact]
        public async Task Home_GetsTheLastVisitedGroupWhenADetailIsOpened()
        {
            new TestApp();
            var home = TestApp.Resolve<HomeBinder>();
            await home.InitHomeNoCache();
            // Opening a detail adds the last-visited group as the last home descriptor, with the
            // newest product first.
            Assert.DoesNotContain(home.HomeDescriptors, d => d.IsLastVisited);
            var detail = TestApp.Resolve<ProductDetailBinder>();

            detail.InitWithProductKey("pizza-diavola");
            await Wait.Until(() => home.HomeDescriptors.Any(d => d.IsLastVisited));
            var group = home.HomeDescriptors.Single(d => d.IsLastVisited).GroupReadyProducts;
            Assert.Equal("Ultimi prodotti visitati", group.Name);
            Assert.Equal("pizza-diavola", group.ReadyProducts.Single().ProductKey);

            detail.InitWithProductKey("coca-cola");
            await Wait.Until(() => home.HomeDescriptors.Single(d => d.IsLastVisited).GroupReadyProducts.ReadyProducts.Count == 2);
            Assert.Equal(new[] { "Coca-Cola 33 cl", "Pizza Diavola" }, home.HomeDescriptors.Last().GroupReadyProducts.ReadyProducts.Select(p => p.Name));
        }
    }
}
