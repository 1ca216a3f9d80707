/*
 * Shows one cart row that summarises a group of identical cart items as a count with a description
 * and their summed price.
 */
using System;
using System.Linq;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using DalveLix.Domain.Model;
using DalveLix.ModelBinders.BinderModels;

namespace DalveLix.Droid.Adapters
{
    public class OrderDescriptorCartItemViewHolder : RecyclerView.ViewHolder
    {
        public TextView Title { get; set; }

        public TextView Price { get; set; }

        public OrderDescriptorCartItemViewHolder(View itemView, Action<int> listener)
         : base(itemView)
        {
            Title = itemView.FindViewById<TextView>(Resource.Id.orderDescriptorCartViewTitle);
            Price = itemView.FindViewById<TextView>(Resource.Id.orderDescriptorCartViewPrice);

            itemView.Click += (sender, e) => listener(base.AdapterPosition);
        }

        public void Update(CartItemDescriptor cartItemDescriptor)
        {
            // Needs at least one grouped item because of First; three items read "3X " followed by
            // the first item's full description.
            Title.Text = string.Format("{0}X {1}", cartItemDescriptor.GroupedItems.Count(), cartItemDescriptor.GroupedItems.First().FullDescription);
			// Two items of 4.5 sum to 9, shown as "9.00€" with the current culture's decimal
			// separator.
			Price.Text = string.Format("{0:0.00}€", cartItemDescriptor.GroupedItems.Sum((cartItem) => cartItem.TotalPrice));
        }
    }
}
