/*
 * Edits how many copies of one cart entry are in the cart. The intent extra groupedCartItemKey
 * selects a group in CartBinder.GroupedByUnivoque, and the group's first item stands for the whole
 * group. Minus removes by that item's Univoque, and plus duplicates the item. Neither button
 * updates the counter itself: the collection callback on CartItems recounts after each change.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Widget;
using DryIoc;
using FFImageLoading.Views;
using DalveLix.Domain.Model;
using DalveLix.ModelBinders;
using DalveLix.ModelBinders.Binders;
using System.Linq;

namespace DalveLix.Droid
{
    [Activity(Theme = "@style/Theme.AppCompat.Translucent")]
    public class CartEditActivity : AppCompatActivity
    {
        private CartBinder _cartBinder;
        private ImageViewAsync _minusButton;
        private ImageViewAsync _plus;
        private Button _close;
        private TextView _count;
        private TextView _description;
        private string _key;
        private CartItem _cartItem;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.cart_edit);
            this._cartBinder = MvbApp.Container.Resolve<CartBinder>();
            _minusButton = FindViewById<ImageViewAsync>(Resource.Id.minus_button);
            _plus = FindViewById<ImageViewAsync>(Resource.Id.plus);
            _close = FindViewById<Button>(Resource.Id.cart_close);
            _count = FindViewById<TextView>(Resource.Id.counter);
            _description = FindViewById<TextView>(Resource.Id.main_description);
            _key = this.Intent.GetStringExtra("groupedCartItemKey");
            // Single throws if no group or more than one group has the key, and First throws if
            // the matched group is empty.
            _cartItem = _cartBinder.GroupedByUnivoque.Single(grouped => grouped.Key == _key).First();
            _description.Text = _cartItem.FullDescription;
            _count.Text = _cartBinder.HowManyInCartByUnivoque(_cartItem.Univoque).ToString();

            _minusButton.Click += (sender, e) =>
            {
                this._cartBinder.RemoveItemInListByKey(_cartItem.Univoque);
            };

            _plus.Click += (sender, e) =>
            {
                this._cartBinder.DuplicateItemInList(_cartItem);
            };

            _close.Click += (sender, e) =>
            {
                Finish();
                OverridePendingTransition(Resource.Animation.stay, Resource.Animation.slide_down_2);
            };

            InitActions();
        }

        private void InitActions()
        {
            // Fires on any change to CartItems, including changes made elsewhere, and recounts by
            // Univoque, so the shown number follows whatever the binder now holds.
            this._cartBinder.Binder.AddActionForCollection<CartBinder>(this, binder => binder.CartItems, args =>
            {
                _count.Text = _cartBinder.HowManyInCartByUnivoque(_cartItem.Univoque).ToString();
            });
        }

        /// <summary>
        /// Later plus, minus and counter updates use the item set here, but the description text is
        /// not refreshed.
        /// </summary>
        public void SetVariationInfo(CartItem cartItem)
        {
            _cartItem = cartItem;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        protected override void OnRestart()
        {
            base.OnRestart();
        }
    }
}
