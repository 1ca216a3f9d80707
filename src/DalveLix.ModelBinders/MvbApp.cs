/*
 * Sets up the application's dependency injection. The constructor creates a new DryIoc container
 * and stores it in the static Container property. It then registers settings, caches,
 * repositories, resources, services, a mapper, connectivity and the binders, mostly as singletons
 * so that all screens share state. Next it calls the platform subclass's RegisterSpecificService,
 * and finally it resolves CartBinder eagerly. Code that uses MvbApp.Container depends on a
 * subclass having been constructed first, as MainApplication does.
 */
using System.Linq;
using Cloner.SimpleMapper;
using Cloner.SimpleMapper.Abstract;
using DalveLix.Common;
using DalveLix.Common.Cache;
using DalveLix.Domain.Model;
using DalveLix.ModelBinders.Binders;
using DalveLix.Repository;
using DalveLix.Resources;
using DalveLix.Resources.Impl;
using DalveLix.Services;
using DalveLix.Services.Impl;
using DryIoc;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;

namespace DalveLix.ModelBinders
{
    public abstract class MvbApp
    {
        /// <summary>
        /// Static and assigned in the constructor, so constructing a second MvbApp replaces the
        /// container and every singleton held in it.
        /// </summary>
        public static Container Container { get; private set; }

        public static MessageHandler GlobalMessageHandler { get; } = new MessageHandler();

        protected MvbApp()
        {
            Container = new Container();
            // The binders and services are singletons, so state such as a selected address or a
            // loaded product stays shared for the container's lifetime.
            Container.Register<ICommonSettings, CommonSettings>(Reuse.Singleton);
            Container.Register<IConfigurationCache, ConfigurationCache>(Reuse.Singleton);
            Container.Register<IUserCache, UserCache>(Reuse.Singleton);
            Container.Register<IApplicationCache, ApplicationCache>(Reuse.Singleton);
            Container.Register<IQuickRepository, QuickRepository>(Reuse.Singleton);
            Container.Register<IJsonObjectRepository, JsonObjectRepository>(Reuse.Singleton);
            Container.Register<IConfigurationResource, ConfigurationResource>(Reuse.Singleton);
            Container.Register<IHomeResource, HomeResources>(Reuse.Singleton);
            Container.Register<IMenuResource, MenuResources>(Reuse.Singleton);
            Container.Register<IMenuVersionResource, MenuVersionResources>(Reuse.Singleton);
            Container.Register<IOrderResource, OrderResource>(Reuse.Singleton);
            Container.Register<IUserResource, UserResource>(Reuse.Singleton);
            Container.Register<IHomeService, HomeService>(Reuse.Singleton);
            Container.Register<IMenuService, MenuService>(Reuse.Singleton);
            Container.Register<ICartService, CartService>(Reuse.Singleton);
            Container.Register<IUserService, UserService>(Reuse.Singleton);
            Container.Register<IEncryptionService, EncryptionService>(Reuse.Singleton);
            Container.Register<IOrderService, OrderService>(Reuse.Singleton);

            var mapper = new PclMapper();
            // When one CartItem is mapped to another, the copy gets a new SelectedVariations list.
            // Changing the copy's selections leaves the source list alone, while Product stays the
            // same shared reference.
            mapper.AddMap<CartItem, CartItem>((source, dest) => new CartItem
            {
                Product = source.Product,
                SelectedVariations = source.SelectedVariations.ToList()
            });
            Container.RegisterInstance<IMapper>(mapper);
            // The connectivity plugin's current instance is registered as is rather than built by
            // the container.
            Container.RegisterInstance<IConnectivity>(CrossConnectivity.Current);

            Container.Register<HomeBinder>(Reuse.Singleton);
            Container.Register<CategoriesBinder>(Reuse.Singleton);
            Container.Register<ProductsBinder>(Reuse.Singleton);
            Container.Register<ProductDetailBinder>(Reuse.Singleton);
            Container.Register<CartBinder>(Reuse.Singleton);
            Container.Register<UserBinder>(Reuse.Singleton);
            Container.Register<OrderBinder>(Reuse.Singleton);

            // This abstract call runs inside the base constructor, so the override executes before
            // the subclass's constructor body and must not depend on state set there.
            RegisterSpecificService(Container);

            // the cart listens to its messages from the start
            Container.Resolve<CartBinder>();
        }

        protected abstract void RegisterSpecificService(Container container);

        /// <summary>
        /// Message-name constants that publishers and subscribers must both use verbatim.
        /// </summary>
        public class MessageHandler
        {
            public const string ProductVisited = "ProductVisited";
            public const string AddItemToCart = "AddItemToCart";
        }
    }
}
