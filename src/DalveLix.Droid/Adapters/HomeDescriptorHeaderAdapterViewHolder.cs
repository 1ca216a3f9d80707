/*
 * Holds the image and title views of a home header cell and reports taps on the whole cell through
 * the listener with the cell's position.
 */
using System;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using FFImageLoading.Views;

namespace DalveLix.Droid.Adapters
{
    public class HomeDescriptorHeaderAdapterViewHolder : RecyclerView.ViewHolder
    {
        public ImageViewAsync Image { get; set; }

        public TextView Title { get; set; }

        public HomeDescriptorHeaderAdapterViewHolder(View itemView, Action<int> listener)
         : base(itemView)
        {
            Image = itemView.FindViewById<ImageViewAsync>(Resource.Id.homeDescriptorHeaderImageView);
            Title = itemView.FindViewById<TextView>(Resource.Id.homeDescriptorHeaderTitle);

            // The position is read when the tap happens, not when the holder is built.
            itemView.Click += (sender, e) => listener(base.AdapterPosition);
        }
    }
}
