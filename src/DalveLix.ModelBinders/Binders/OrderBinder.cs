/*
 * Drives the checkout screen by building two display groups, "order details" and "cart summary",
 * and keeping the chosen delivery time, address and payment mode in step with their descriptors.
 * InitDescriptors must run before the Selected* setters, because those setters write straight into
 * descriptor fields that it creates. ValidateOrderInfo checks the choices and fills OrderRecapDto,
 * while SendOrderAsync builds an OrderDto from the descriptors and the saved cart. An address Id
 * of -1 is treated everywhere as take-away in the shop; any other Id means home delivery.
 */
using System.Linq;
using System.Threading.Tasks;
using DalveLix.Common;
using DalveLix.Common.Exceptions;
using DalveLix.Domain.Model;
using DalveLix.ModelBinders.BinderModels;
using DalveLix.Repository;
using DalveLix.Services;

namespace DalveLix.ModelBinders.Binders
{
    using Dtos;
    using DalveLix.Common.Cache;
    using System;
    using System.Collections.Generic;
    using Mvb.Core.Components;

    public class OrderBinder : ModelBinderBase
    {
        private readonly ICartService _cartService;
        private readonly IOrderService _orderService;
        private readonly IConfigurationCache _configurationCache;
        private readonly ISpecificOrderType _specificOrderType;
        private readonly IQuickRepository _quickRepository;
        /// <summary>
        /// These three descriptors stay null until InitDescriptors runs, and the Selected* setters
        /// and order building all read them.
        /// </summary>
        private DeliveryTimeDescriptor _timeDescriptor;
        private PaymentDescriptor _paymentDescriptor;
        private AddressDescriptor _addressDescriptor;
        private OrderDto _order;
        private string _note;
        private string _selectedDeliveryTime;
        private AddressDto _selectedAddress;
        private PaymentMode _selectedPaymentMode;
        /// <summary>
        /// Backing field for OrderDescriptors, which the constructor sets through the property.
        /// </summary>
        private MvbCollection<IGrouping<string, IAmOrderDescriptor>> _orderDescriptors;
        public OrderRecapDto OrderRecapDto { get; private set; }

        public OrderBinder(INotification notification, ICartService cartService
            , IQuickRepository quickRepository, IOrderService orderService, IConfigurationCache configurationCache, 
            ISpecificOrderType specificOrderType) :
            base(notification)
        { 
            _quickRepository = quickRepository;
            _orderService = orderService;
            _configurationCache = configurationCache;
            _specificOrderType = specificOrderType;
            _cartService = cartService;
            OrderDescriptors = new MvbCollection<IGrouping<string, IAmOrderDescriptor>>();
            OrderRecapDto = new OrderRecapDto();
            InitBinder();
        }

        /// <summary>
        /// Both prices are read from the configuration cache on each access, so a changed
        /// configuration shows up without rebuilding the binder.
        /// </summary>
        public double DeliveryPrice => _configurationCache.Configuration.DeliveryPrice;
        public double MinimumOrderPrice => _configurationCache.Configuration.MinOrder;

        /// <summary>
        /// Street is checked before Ring, so only the first missing field is reported in a single
        /// warning.
        /// </summary>
        public bool ValidateAddress(AddressDto addressDto)
        {
 
            if (string.IsNullOrEmpty(addressDto.Street))
            {
                Notificator.Warning("Attenzione", "Indirizzo obbligatorio");
                return false;
            }

            if (string.IsNullOrEmpty(addressDto.Ring))
            {
                Notificator.Warning("Attenzione", "Campanello obbligatorio");
                return false;
            }

            return true;
        }

        public List<string> GetAdmissibleDeliveryTime()
        {
            return _orderService.AdmissibleDeliveryTime().ToList();
        }

        public void SetOrder(OrderDto order)
        {
            _order = order;
        }

        public OrderDto GetOrder()
        {
            return _order;
        }

        /// <summary>
        /// Each tuple pairs a payment mode with the label shown in the picker, and only Cash and
        /// PayPal are offered.
        /// </summary>
        public List<Tuple<PaymentMode, string>> GetPaymentModeForPicker()
        {
            return new List<Tuple<PaymentMode, string>>()
            {
                new Tuple<PaymentMode, string>(PaymentMode.Cash, "Contanti")
                , new Tuple<PaymentMode, string>(PaymentMode.PayPal, "Paypal")
            };
        }

        public async Task InitDescriptors()
        {
            // All descriptor setup runs inside Task.Run; the Selected* assignments at the end need
            // the descriptors created above them.
            await Task.Run(async () =>
            {
                var groups = new List<IGrouping<string, IAmOrderDescriptor>>();
                var dataGroup = new Grouped<string, IAmOrderDescriptor>()
                {
                    Key = "Completa i dati dell'ordine"
                };
                _timeDescriptor = new DeliveryTimeDescriptor();
                _paymentDescriptor= new PaymentDescriptor();
                _addressDescriptor = new AddressDescriptor();

                // Address, time and payment are added in this order, which sets the order of the
                // rows in the first group.
                dataGroup.Add(_addressDescriptor);
                dataGroup.Add(_timeDescriptor);
                dataGroup.Add(_paymentDescriptor);
            
                var cartGroup = new Grouped<string, IAmOrderDescriptor>()
                {
                    Key = "Riepilogo carrello"
                };

                // Saved cart lines sharing the same Univoque value become one CartItemDescriptor,
                // so duplicate lines show as a single grouped entry.
                var cartItemDescriptors = (await _cartService.GetSavedCartAsync())
                    .GroupBy(g => g.Univoque)
                    .Select(s => new CartItemDescriptor()
                    {
                        GroupedItems = s
                    });

                cartGroup.AddRange(cartItemDescriptors);

                groups.Add(dataGroup);
                groups.Add(cartGroup);

                // Reset replaces the whole collection with the two groups at once.
                OrderDescriptors.Reset(groups);

            
                // Defaults to the first admissible time, or to null when the service returns none.
                SelectedDeliveryTime = GetAdmissibleDeliveryTime().FirstOrDefault();
                var lastPaymentMode = PaymentMode.Cash;
                // The last mode is stored as the enum's integer in text form by the
                // SelectedPaymentMode setter and parsed back here; with no stored setting, Cash is
                // used.
                var setting = await _quickRepository.GetAsync(QuickSettingsType.LastPaymentMode);
                if (setting != null)
                {
                    lastPaymentMode = (PaymentMode)int.Parse(setting.Value);
                }

                SelectedPaymentMode = lastPaymentMode;
                // The address starts as take-away, so the minimum-order check is skipped until the
                // user picks a delivery address.
                SelectedAddress = new AddressDto().AsTakeAway();

            });
        }


        public async Task<bool> ValidateOrderInfo()
        {
            try
            {
                // The minimum order applies only to home delivery; for example, with MinOrder 10
                // and a cart totalling 8.50, a warning is shown and false is returned.
                if (SelectedAddress.Id != -1)
                {
                    var totalSaved = (await _cartService.GetSavedCartAsync()).Sum(item => item.TotalPrice);
                    if (totalSaved < MinimumOrderPrice)
                    {
                        Notificator.Warning($"Ordine Minimo per consegna a domicilio: {MinimumOrderPrice:0.00}€", "Aggiungi un prodotto al carrello oppure vieni a ritirarlo in negozio");
                        return false;
                    }
                }

                // Missing selections are raised as OrdersValidationExceptions and caught below,
                // where each one becomes a single warning and false.
                if (_addressDescriptor.SelectedAddress == null)
                    throw new OrdersValidationExceptions(OrderValidationsType.NoAddressSelected);

                if (string.IsNullOrEmpty(_timeDescriptor.SelectedDeliveryTime))
                    throw new OrdersValidationExceptions(OrderValidationsType.NoTimeSelected);

                if (_paymentDescriptor.PaymentMode == PaymentMode.Na)
                    throw new OrdersValidationExceptions(OrderValidationsType.PaymentUnknown);

                // The recap is filled only after every check has passed.
                BuildOrderForRecap();

                return true;
            }
            catch (OrdersValidationExceptions e)
            {
                Notificator.Warning("Completa Dati Ordine", e.GuiMessage);
                return false;
            }
        }

        public async Task SendOrderAsync()
        {
            var orderToSend = await BuildOrderAsync();
            await _orderService.SendOrder(orderToSend);
           // ClearCart is broadcast only after SendOrder completes; if sending throws, the cart is
           // left untouched.
           Send<MvbApp.MessageHandler>(MvbApp.GlobalMessageHandler, CommonMessage.ClearCart);
        }

        /// <summary>
        /// Expects the descriptors to hold an address, because SelectedAddress is dereferenced
        /// without a null check.
        /// </summary>
        public async Task<OrderDto> BuildOrderAsync()
        {
            var res = new OrderDto();

            res.IsHomeDelivery = !_addressDescriptor.SelectedAddress.Id.Equals(-1);
            res.AddressId = _addressDescriptor.SelectedAddress.Id;
            res.Address = _addressDescriptor.SelectedAddress;
            // The delivery date is always today, and only the time slot varies.
            res.DeliveryDate = DateTime.Today;
            res.DeliveryTime = _timeDescriptor.SelectedDeliveryTime;
            res.PaymentMode = _paymentDescriptor.PaymentMode;
            var cartItems = await _cartService.GetSavedCartAsync();
            // Each cart line is reduced to its product key plus the keys of its selected
            // variations.
            res.CartItems = cartItems.Select(s => new CartItemDto()
            {
               ProductKey = s.Product.ProductDto.Key,
               VariationsKey = s.SelectedVariations.Select(ss => ss.Key).ToList()
            }).ToList();
            res.OrderNote = _note;
            res.OrderType = _specificOrderType.OrderType;
            return res;
        }

      

        private void BuildOrderForRecap()
        {
            OrderRecapDto.Address = _addressDescriptor.SelectedAddress.Id == -1
                ? "Verrai a ritirare il tuo ordine in negozio."
                : _addressDescriptor.SelectedAddress.Street;
            OrderRecapDto.Payment = _paymentDescriptor.PaymentMode.ToString();
            OrderRecapDto.Time = _timeDescriptor.SelectedDeliveryTime;
        }

        /// <summary>
        /// The descriptor is updated before SetProperty, so it gets the value even when the
        /// property does not change.
        /// </summary>
        public string SelectedDeliveryTime
        {
            get { return _selectedDeliveryTime; }
            set
            {
                 _timeDescriptor.UpdateTime(value);
                 SetProperty(ref _selectedDeliveryTime, value);
            }
        }


        public AddressDto SelectedAddress
        {
            get { return _selectedAddress; }
            set
            {
                _addressDescriptor.UpdateAddress(value);
                SetProperty(ref _selectedAddress, value);
            }
        }

        public PaymentMode SelectedPaymentMode
        {
            get { return _selectedPaymentMode; }
            set
            {
                // The descriptor is always set, but the choice is persisted only when it differs
                // from the current value. The save is started without awaiting it.
                _paymentDescriptor.PaymentMode = value;
                if (_selectedPaymentMode == value)
                    return;
                SetProperty(ref _selectedPaymentMode, value);
                _ = _quickRepository.AddOrUpdateAsync(QuickSettingsType.LastPaymentMode, ((int)value).ToString()).ConfigureAwait(false);
     
            }
        }

        public bool CanSendOrder
        {
            get
            {
                // Before InitDescriptors the time descriptor is null, so the first condition alone
                // makes this false.
                return _timeDescriptor?.SelectedDeliveryTime != null
                       && _addressDescriptor?.SelectedAddress != null
                       && _paymentDescriptor?.PaymentMode != PaymentMode.Na;
            } 
        }

        public void SetOrderNote(string note)
        {
            _note = note;
        }

        public MvbCollection<IGrouping<string, IAmOrderDescriptor>> OrderDescriptors
        {
            get { return _orderDescriptors; }
            set { SetProperty(ref _orderDescriptors, value); }
        }
    }
}
