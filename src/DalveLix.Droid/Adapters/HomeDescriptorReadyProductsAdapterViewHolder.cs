/*
 * Keeps the title and thumbnail views of one ready-product cell so binding need not search the
 * layout again, and turns a tap on the cell into a listener call with the cell's current adapter
 * position.
 */
using System;

using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using FFImageLoading.Views;

namespace DalveLix.Droid.Adapters
{
    public class HomeDescriptorReadyProductsAdapterViewHolder : RecyclerView.ViewHolder
    {
        public TextView ReadyProductTitle { get; set; }

        public ImageViewAsync ReadyProductImage { get; set; }

        public HomeDescriptorReadyProductsAdapterViewHolder(View itemView, Action<int> listener)
         : base(itemView)
        {
            ReadyProductTitle = itemView.FindViewById<TextView>(Resource.Id.readyProductTitle);
            ReadyProductImage = itemView.FindViewById<ImageViewAsync>(Resource.Id.readyProductImage);

            itemView.Click += (sender, e) => listener(base.AdapterPosition);
        }
    }
}
