/*
 * Holds the product shown in the detail view, its selected variations and the resulting price.
 * Either init method waits for the menu when it has no products yet: it subscribes to MenuLoaded
 * and re-enters itself once the menu is loaded. Selections go through AddVariation, which keeps
 * mandatory groups from being emptied and single-choice groups to one pick, and each change
 * recomputes ActualPrice. AddToCart sends a cart item holding a list copy of the current selection
 * as a global message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalveLix.Common.Exceptions;
using DalveLix.Dtos;
using DalveLix.Domain.Model;
using DalveLix.Services;
using Mvb.Core.Components;

namespace DalveLix.ModelBinders.Binders
{
	/// <summary>
	/// product detail binder
	/// </summary>
	public class ProductDetailBinder : ModelBinderBase
	{
		private readonly IMenuService _menuService;
		private readonly ICartService _cartService;
		public MvbCollection<VariationDto> Variations;

		private IEnumerable<string> _variationsKey;
		private string _productKey;
		private Product _product;
		private double _actualPrice;

		public ProductDetailBinder(IMenuService menuService, ICartService cartService, INotification notification) : base(notification)
		{
			Variations = new MvbCollection<VariationDto>();
			_cartService = cartService;
			_menuService = menuService;
			InitBinder();
		}

		public void InitWithProductKeyAndVariations(string productKey, IEnumerable<string> variations)
		{
			// Unsubscribing first prevents duplicate MenuLoaded handlers when init is called again
			// before the menu arrives.
			_menuService.MenuLoaded -= OnMenuLoadedForKeyAndVariations;
			_productKey = productKey;
			_variationsKey = variations;
			if (_menuService.Products == null || !_menuService.Products.Any())
			{
				_menuService.MenuLoaded += OnMenuLoadedForKeyAndVariations;
				return;
			}
			var product = _menuService.ProductByProductKey(productKey);
			if (product == null) return;
			Variations.Clear();
			if (variations != null)
				Variations.AddRange(product.ProductDto.VariationGroups.SelectMany(sm => sm.Variations).Where(w => variations.Contains(w.Key)));

			// Runs after the requested keys are added, so mandatory groups already covered by them
			// keep that choice.
			ManageMandatoryVariations(product);
			Binder.SetMvbBindableInstance<ProductDetailBinder>(binder => binder.Product, () => product);
			UpdateActualPrice();
		}

		/// <summary>
		/// add mandatory variation in case the user selected none
		/// </summary>
		private void ManageMandatoryVariations(Product product)
		{
			// Each mandatory group with none of its keys selected gets its first variation added.
			// For example, a mandatory group with A and B and nothing selected gets A. Such a
			// group needs at least one variation.
			foreach (var item in product.ProductDto.VariationGroups.Where(w => w.IsMandatory).ToList())
			{
				if (item.Variations.Select(s => s.Key).Intersect(Variations.Select(ss => ss.Key)).Any()) continue;
				Variations.Add(item.Variations.First());
			}
		}

		public void InitWithProductKey(string key)
		{
			_menuService.MenuLoaded -= OnMenuLoadedForKeyAndVariations;
			_productKey = key;
			_variationsKey = null;
			if (_menuService.Products == null || !_menuService.Products.Any())
			{
				_menuService.MenuLoaded += OnMenuLoadedForKeyAndVariations;
				return;
			}
			var prod = _menuService.ProductByProductKey(key);
			// InitWithProduct clears Variations, so the mandatory defaults have to be added after
			// it.
			InitWithProduct(prod);
			if (prod != null)
				ManageMandatoryVariations(prod);
		}

		private void InitWithProduct(Product product)
		{
			if (product == null) return;
			Binder.SetMvbBindableInstance<ProductDetailBinder>(binder => binder.Product, () => product);
			Variations.Clear();
			UpdateActualPrice();

			// When recording the visit finishes, the ProductVisited message lets HomeBinder
			// refresh its last-visited entry.
			_menuService.AddVisitedProduct(Product).ContinueWith(c =>
			{
				Send(this, MvbApp.MessageHandler.ProductVisited);
			}).ConfigureAwait(false);
		}

		private void OnMenuLoaded(object sender, EventArgs e)
		{
			InitWithProductKey(_productKey);
		}

		private void OnMenuLoadedForKeyAndVariations(object sender, EventArgs e)
		{
			// A saved variation list means the pending init came from
			// InitWithProductKeyAndVariations. InitWithProductKey sets it to null so the two cases
			// can be told apart.
			if (_variationsKey != null)
				InitWithProductKeyAndVariations(_productKey, _variationsKey);
			else
				InitWithProductKey(_productKey);
		}

		public void AddToCart(string productKey)
		{
			var item = new CartItem { Product = _menuService.ProductByProductKey(productKey), SelectedVariations = Variations.ToList() };
			Send(MvbApp.GlobalMessageHandler, MvbApp.MessageHandler.AddItemToCart, item);
		}

		public void AddVariation(VariationDto variation)
		{
			// Single requires the variation's Id to appear in exactly one group of the current
			// product.
			var varGroup = Product.ProductDto.VariationGroups.Single(s => s.Variations.Select(ss => ss.Id).Contains(variation.Id));
			// Picking an already selected variation deselects it, unless its group is mandatory.
			if (Variations.Contains(variation))
			{
				if (varGroup.IsMandatory) return;
				Variations.Remove(variation);
				UpdateActualPrice();
				return;
			}
			// In a single-choice group the previous pick is replaced. For example, choosing B
			// after A in the same group leaves only B.
			if (!varGroup.AllowMultipleSelection)
			{
				var toRemove = Variations.Where(w => varGroup.Variations.Select(s => s.Id).Contains(w.Id));
				Variations.RemoveRange(toRemove);
			}
			Variations.Add(variation);
			UpdateActualPrice();
		}

		private void UpdateActualPrice()
		{
			// Example: a product priced 5.0 with selected variations at 1.0 and 0.5 gives 6.5.
			ActualPrice = Product.ProductDto.Price + Variations.Sum(s => s.Price);
		}

		/// <summary>
		/// Current product
		/// </summary>
		public Product Product
		{
			get { return _product; }
			set { SetProperty(ref _product, value); }
		}

		/// <summary>
		/// Actual price => product price + selected variations
		/// </summary>
		public double ActualPrice
		{
			get { return _actualPrice; }
			set { SetProperty(ref _actualPrice, value); }
		}
	}
}
