/*
 * Shows one product and lets the user add it to the cart. The product key, and optionally a list
 * of variations, arrive as intent extras. The singleton ProductDetailBinder is initialized with
 * them, and the binder's change actions, registered first, redraw the name, image, price and
 * variation groups on the UI thread. Add-to-cart passes the stored key to the binder, shows a
 * notification and closes the screen.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Widget;
using DryIoc;
using FFImageLoading;
using FFImageLoading.Views;
using DalveLix.Droid.Adapters;
using DalveLix.ModelBinders;
using DalveLix.ModelBinders.Binders;
using DalveLix.Services;

namespace DalveLix.Droid
{
    [Activity(Theme = "@style/Theme.AppCompat.Translucent")]
    public class ProductDetailActivity : AppCompatActivity
    {
        private ProductDetailBinder _productDetailBinder;
        private VariationGroupsAdapter _variationGroupsAdapter;
        private TextView _productName;
        private TextView _productPrice;
        private ImageViewAsync _productImage;
        private RecyclerView _variationGroupsRecyclerView;
        private Button _addToCartButton;
        private ImageViewAsync _close;
        /// <summary>
        /// Set from the intent during OnCreate, then used both for add-to-cart and for filtering
        /// out a product that does not belong to this screen.
        /// </summary>
        private string _productKey;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_product_detail);

            _productDetailBinder = MvbApp.Container.Resolve<ProductDetailBinder>();
            _productName = FindViewById<TextView>(Resource.Id.productDetailName);
            _productPrice = FindViewById<TextView>(Resource.Id.productDetailPrice);
            _productImage = FindViewById<ImageViewAsync>(Resource.Id.productDetailImage);
            _variationGroupsRecyclerView = FindViewById<RecyclerView>(Resource.Id.variationGroupsRecyclerView);
            _addToCartButton = FindViewById<Button>(Resource.Id.addToCartButton);
            _close = FindViewById<ImageViewAsync>(Resource.Id.productDetailClose);
            _variationGroupsRecyclerView.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));

            _addToCartButton.Click += (sender, e) =>
            {
                // The key read from the intent is passed rather than the binder's current product,
                // so the call depends only on what this screen was opened with.
                _productDetailBinder.AddToCart(_productKey);
                MvbApp.Container.Resolve<INotification>().Success("Carrello", "Aggiunto al carrello");
                Finish();
                OverridePendingTransition(Resource.Animation.stay, Resource.Animation.slide_down_2);
            };

            _close.Click += (sender, e) =>
            {
                Finish();
                OverridePendingTransition(Resource.Animation.stay, Resource.Animation.slide_down_2);
            };

            // Actions are registered before the binder is initialized, so changes raised during
            // initialization can reach this activity.
            InitActions();

            _productKey = Intent.GetStringExtra("productKey");
            var variations = Intent.GetStringArrayListExtra("variations");
            // If no variations extra was supplied, the product is initialized from its key alone;
            // otherwise the given variations are applied as well.
            if (variations == null)
                _productDetailBinder.InitWithProductKey(_productKey);
            else
                _productDetailBinder.InitWithProductKeyAndVariations(_productKey, variations);

            // Run is invoked for Product and ActualPrice, the two properties whose actions draw
            // the product and the price.
            _productDetailBinder.Binder.Run<ProductDetailBinder>(b => b.Product);
            _productDetailBinder.Binder.Run<ProductDetailBinder>(b => b.ActualPrice);
        }

        private void InitActions()
        {
            // Binder callbacks may arrive off the UI thread, so each one is marshalled with
            // RunOnUiThread before it touches views.
            _productDetailBinder.Binder.AddAction<ProductDetailBinder>(this, b => b.Product, () => RunOnUiThread(ShowProduct));

            _productDetailBinder.Binder.AddAction<ProductDetailBinder>(this, b => b.ActualPrice, () =>
            {
                // The price is formatted with two decimals and a euro sign: 4.5 becomes 4.50€,
                // with the decimal separator taken from the current culture.
                RunOnUiThread(() => _productPrice.Text = string.Format("{0:0.00}€", _productDetailBinder.ActualPrice));
            });

            _productDetailBinder.Binder.AddActionForCollection<ProductDetailBinder>(this, b => b.Variations, args =>
            {
                // The adapter is null until ShowProduct has run, so a variation change that
                // arrives earlier is skipped instead of throwing.
                RunOnUiThread(() => _variationGroupsAdapter?.NotifyDataSetChanged());
            });
        }

        private void ShowProduct()
        {
            var product = _productDetailBinder.Product;
            // The binder is a singleton, so it can still hold a product opened by an earlier
            // screen. A null product, or one whose key differs from this screen's key, is ignored.
            if (product == null || product.ProductDto.Key != _productKey) return;

            _productName.Text = product.ProductDto.Name;
            ImageService.Instance.LoadUrl(product.ProductDto.ImageUrl).Into(_productImage);
            // A new adapter is built from the product's variation groups each time a matching
            // product is shown.
            _variationGroupsAdapter = new VariationGroupsAdapter(this, product.ProductDto.VariationGroups);
            _variationGroupsRecyclerView.SetAdapter(_variationGroupsAdapter);
        }
    }
}
