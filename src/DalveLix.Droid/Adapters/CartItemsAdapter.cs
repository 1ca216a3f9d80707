/*
 * Shows the cart as one RecyclerView row per group of cart items, and lets a swipe remove a whole
 * group. The grouped sequence is indexed by row position when binding, counting and dismissing
 * rows. Its enumeration order therefore defines the positions that row clicks report through
 * ItemClick. Swipe removal goes through a cart binder resolved from the container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using DryIoc;
using FFImageLoading;
using FFImageLoading.Views;
using DalveLix.Domain.Model;
using DalveLix.ModelBinders;
using DalveLix.ModelBinders.Binders;
using XamarinItemTouchHelper;

namespace DalveLix.Droid.Adapters
{
    public class CartItemsAdapter : RecyclerView.Adapter, IItemTouchHelperAdapter
    {
        public event EventHandler<int> ItemClick;

        private readonly IEnumerable<IGrouping<string, CartItem>> _groupedCartItems;
        private readonly CartBinder _cartBinder;

        public CartItemsAdapter(IEnumerable<IGrouping<string, CartItem>> cartItems)
        {
            _groupedCartItems = cartItems;
            _cartBinder = MvbApp.Container.Resolve<CartBinder>();
        }
                
        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            // The first item of the group supplies the name, description and image shown for the
            // whole row.
            CartItem cartItem = _groupedCartItems.ElementAt(position).First();
            
            var holder = viewHolder as CartItemsAdapterViewHolder;
            if (holder == null) return;

            // Count and price summarise the whole group: three items with TotalPrice 2.5 each show
            // "3" and "7.50€", with the decimal separator taken from the current culture.
            holder.CartItemCount.Text = _groupedCartItems.ElementAt(position).Count().ToString();
            holder.CartItemName.Text = cartItem.Product.ProductDto.Name;
            holder.CartItemPrice.Text = $"{_groupedCartItems.ElementAt(position).Sum(group => group.TotalPrice):0.00}€";
            holder.CartItemDescription.Text = cartItem.FullDescription;
            FFImageLoading.ImageService.Instance.LoadUrl(cartItem.Product.ProductDto.ImageUrl).Into(holder.CartItemImage);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemRowLayoutId = Resource.Layout.row_cart;
            View itemView = LayoutInflater.From(parent.Context).Inflate(itemRowLayoutId, parent, false);
            return new CartItemsAdapterViewHolder(itemView, OnClick);
        }

        public override int ItemCount => _groupedCartItems.Count();

        void OnClick(int position)
        {
            ItemClick?.Invoke(this, position);
        }

        public bool OnItemMove(int fromPosition, int toPosition)
        {
            // Returning false reports that no move took place, so drag reordering never changes
            // the groups.
            return false;
        }

        public void OnItemDismiss(int position)
        {
            // Removes every product that shares this group's key; the adapter makes no notify call
            // of its own here.
            var group = _groupedCartItems.ElementAt(position);
            _cartBinder.RemoveProductsByUnivoque(group.Key);
        }
    }

    public class CartItemsAdapterViewHolder : RecyclerView.ViewHolder, IItemTouchHelperViewHolder
    {
        public TextView CartItemName { get; private set; }
        public TextView CartItemPrice { get; private set; }
        public TextView CartItemCount { get; private set; }
        public TextView CartItemDescription { get; private set; }
        public ImageViewAsync CartItemImage { get; set; }

        public CartItemsAdapterViewHolder(View itemView, Action<int> listener) : base(itemView)
        {
            CartItemName = itemView.FindViewById<TextView>(Resource.Id.cartItemName);
            CartItemPrice = itemView.FindViewById<TextView>(Resource.Id.cartItemPrice);
            CartItemCount = itemView.FindViewById<TextView>(Resource.Id.cartItemCount);
            CartItemDescription = itemView.FindViewById<TextView>(Resource.Id.cartItemDescription);
            CartItemImage = itemView.FindViewById<ImageViewAsync>(Resource.Id.cartItemImage);

            // AdapterPosition is read at click time, so the reported index follows the row's
            // current position rather than the one it was bound at.
            itemView.Click += (sender, e) => listener(AdapterPosition);
        }

        /// <summary>
        /// Left empty, so no visual change is made when the touch helper picks up or releases a
        /// row.
        /// </summary>
        public void OnItemSelected()
        {
        }
        public void OnItemClear()
        {
        }
    }
}
