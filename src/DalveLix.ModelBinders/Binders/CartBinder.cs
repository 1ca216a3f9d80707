/*
 * Holds the shopping cart as an observable collection of CartItem, keeps a bindable TotalPrice and
 * persists the list through ICartService after every change. Items come in from the AddItemToCart
 * message or from DuplicateItemInList. The cart is emptied on ClearCart messages from MenuService
 * or from the global handler. Every method that changes CartItems then saves the list and
 * recomputes TotalPrice, though the order of those two steps differs between methods. The saved
 * cart is restored in the background as soon as the binder is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cloner.SimpleMapper.Abstract;
using DalveLix.Common;
using DalveLix.Common.Cache;
using DalveLix.Domain.Model;
using DalveLix.Services;
using DalveLix.Services.Impl;
using Mvb.Core.Components;
using Plugin.Connectivity.Abstractions;

namespace DalveLix.ModelBinders.Binders
{
    public class CartBinder : ModelBinderBase
    {
        private readonly ICartService _cartService;
        private readonly IMapper _mapper;
        private readonly IConnectivity _connectivity;
        private readonly IConfigurationCache _configurationCache;
        /// <summary>
        /// Backing field for TotalPrice, written only through UpdateTotalPrice and the property
        /// setter.
        /// </summary>
        private double _totalPrice;

        public CartBinder(ICartService cartService, IMapper mapper, IConnectivity connectivity,
            INotification notification, IConfigurationCache configurationCache)
            : base(notification)
        {
            _connectivity = connectivity;
            _configurationCache = configurationCache;
            _mapper = mapper;
            _cartService = cartService;
            CartItems = new MvbCollection<CartItem>();
           
            // Each AddItemToCart message carries a CartItem, which is appended and saved as if the
            // user had added it directly.
            Subscribe<MvbApp.MessageHandler, CartItem>(this, MvbApp.MessageHandler.AddItemToCart, (sender, cartItem) =>
            {
                OnCartItemReceived(cartItem);
            });

            // ClearCart is subscribed from two senders, MenuService and the global handler, and
            // both run the clear on a thread-pool task rather than on the sender's thread.
            Subscribe<MenuService>(this, CommonMessage.ClearCart, (sender) =>
            {
                Task.Run(() => ClearCart());
            });

            Subscribe<MvbApp.MessageHandler>(MvbApp.GlobalMessageHandler, CommonMessage.ClearCart, (sender) =>
            {
                Task.Run(() => ClearCart());
            });

            // Not awaited, so the constructor returns before saved items are loaded and CartItems
            // may be empty until the restore completes.
            RecoverCartAsync().ConfigureAwait(false);
            InitBinder();
        }

        /// <summary>
        /// Read live from the connectivity plugin on every access, with no cached value.
        /// </summary>
        public bool IsConnected { get { return _connectivity.IsConnected; } }

        /// <summary>
        /// Removes every item with a matching Univoque: a cart holding A, A and B, cleared for "A",
        /// keeps only B. The save is started but not awaited.
        /// </summary>
        public void RemoveProductsByUnivoque(string univoque)
        {
            var itemsToRemove = CartItems.Where(w => w.Univoque.Equals(univoque)).ToList();
            CartItems.RemoveRange(itemsToRemove);
            UpdateTotalPrice();
            _cartService.SaveCartItemsAsync(CartItems).ConfigureAwait(false);
        }

        /// <summary>
        /// The mapper's result is added through the same path as a received message, so it is saved
        /// and the total is recomputed.
        /// </summary>
        public void DuplicateItemInList(CartItem cartItem)
        {
            var itemToSave = _mapper.Map<CartItem>(cartItem);
            OnCartItemReceived(itemToSave);
        }

        /// <summary>
        /// Removes only the last matching item, one unit at a time, and does nothing when no item
        /// matches.
        /// </summary>
        public void RemoveItemInListByKey(string univoque)
        {
            var cartItemToRemove = CartItems.LastOrDefault(ld => ld.Univoque == univoque);
            if (cartItemToRemove == null) return;
            CartItems.Remove(cartItemToRemove);
            _cartService.SaveCartItems(CartItems);
            UpdateTotalPrice();
        }

        private void ClearCart()
        {
            CartItems.Clear();
            _cartService.SaveCartItems(CartItems);
            UpdateTotalPrice();
        }

        private void OnCartItemReceived(CartItem cartItem)
        {
            CartItems.Add(cartItem);
            _cartService.SaveCartItems(CartItems);
            UpdateTotalPrice();
        }

        /// <summary>
        /// A null result from the service leaves the current cart untouched.
        /// </summary>
        public async Task RecoverCartAsync()
        {
            List<CartItem> savedCartItems = await _cartService.GetSavedCartAsync();
            if (savedCartItems == null) return;
            CartItems.Reset(savedCartItems);
            UpdateTotalPrice();
        }

        /// <summary>
        /// Matches on the key of the item's nested product DTO, so items with different Univoque
        /// values but the same product are counted together.
        /// </summary>
        public int HowManyInCartOf(string productKey)
        {
            return CartItems.Count(c => c.Product.ProductDto.Key == productKey);
        }

        public int HowManyInCartByUnivoque(string cartItemUnivoque)
        {
            return CartItems.Count(c => c.Univoque == cartItemUnivoque);
        }

        /// <summary>
        /// Sums each item's own TotalPrice; an empty cart gives 0.
        /// </summary>
        private void UpdateTotalPrice()
        {
            TotalPrice = CartItems.Sum(s => s.TotalPrice);
        }

        public MvbCollection<CartItem> CartItems
        {
            get;
            set;
        }

        /// <summary>
        /// Deferred LINQ, so every read regroups the current contents.
        /// </summary>
        public IEnumerable<IGrouping<string, CartItem>> GroupedByUnivoque
        {
            get { return CartItems.GroupBy(g => g.Univoque); }
        }

        /// <summary>
        /// True only once the configuration cache reports it has loaded.
        /// </summary>
        public bool CanContinue()
        {
            return _configurationCache.Loaded;
        }

        public double TotalPrice
        {
            get { return _totalPrice; }
            set
            {
                SetProperty(ref _totalPrice, value);
            }
        }

        /// <summary>
        /// Shows a fixed warning through the inherited notification service.
        /// </summary>
        public void ShowTestWarning()
        {
            Notificator.Warning("Titolo di prova", "Sottotitolo di prova");
        }
    }
}
