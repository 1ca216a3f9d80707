/*
 * Holds the group-name label and the nested product list of a ready-products home cell, and
 * forwards taps on the whole cell to the adapter's listener.
 */
using System;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using FFImageLoading.Views;


namespace DalveLix.Droid.Adapters
{
    public class HomeDescriptorGroupReadyProductsAdapterViewHolder : RecyclerView.ViewHolder
    {
        public TextView ReadyProductGroupName { get; set; }

        public RecyclerView ReadyProducts { get; set; }

        public HomeDescriptorGroupReadyProductsAdapterViewHolder(View itemView, Action<int> listener)
         : base(itemView)
        {
            ReadyProductGroupName = itemView.FindViewById<TextView>(Resource.Id.readyProductGroupName);
            ReadyProducts = itemView.FindViewById<RecyclerView>(Resource.Id.readyProductsRecyclerView);

            // AdapterPosition is read at tap time, so the listener gets the cell's current
            // position even after recycling.
            itemView.Click += (sender, e) => listener(base.AdapterPosition);
        }
    }
}
