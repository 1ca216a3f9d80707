/*
 * Exposes the products of one category for binding. If the menu service has no products yet, it
 * subscribes to MenuLoaded. It then reloads the remembered category when that event fires.
 */
using System;
using System.Linq;
using DalveLix.Domain.Model;
using DalveLix.Services;
using Mvb.Core.Components;

namespace DalveLix.ModelBinders.Binders
{
    public class ProductsBinder : ModelBinderBase
    {
        private readonly IMenuService _menuService;
        private MvbCollection<Product> _products;
        private int _categoryId;

        public ProductsBinder(IMenuService menuService, INotification notification) : base(notification)
        {
            _menuService = menuService;
            Products = new MvbCollection<Product>();
            InitBinder();
        }

        public void InitForProducts(int categoryId)
        {
            // Unhooked before anything else so a retry triggered by the event cannot attach the
            // handler a second time.
            _menuService.MenuLoaded -= OnMenuLoaded;
            // Stored before the check so a deferred reload uses it; a later call with another id
            // overwrites it, so only the latest request is served.
            _categoryId = categoryId;

            if (_menuService.Products == null || !_menuService.Products.Any())
            {
                _menuService.MenuLoaded += OnMenuLoaded;
                return;
            }

            // Runs only when the service holds at least one product; an empty result for this
            // category still resets the collection.
            var products = _menuService.ProductsForCategory(categoryId);
            Products.Reset(products);
        }

        private void OnMenuLoaded(object sender, EventArgs e)
        {
            InitForProducts(_categoryId);
        }

        public MvbCollection<Product> Products
        {
            get { return _products; }
            set { SetProperty(ref _products, value); }
        }
    }
}
