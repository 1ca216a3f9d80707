/*
 * Holds the title label of an order section header and reports taps on it with the row's current
 * adapter position.
 */
using System;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace DalveLix.Droid.Adapters
{
    public class OrderDescriptorHeaderViewHolder : RecyclerView.ViewHolder
    {
        public TextView Title { get; set; }

        public OrderDescriptorHeaderViewHolder(View itemView, Action<int> listener)
         : base(itemView)
        {
            Title = itemView.FindViewById<TextView>(Resource.Id.orderDescriptorHeaderTextView);

            itemView.Click += (sender, e) => listener(base.AdapterPosition);
        }
    }
}
