/*
 * Holds the group name label and nested variations list of a variation group cell, and passes taps
 * on the cell to the listener with the cell's position at tap time.
 */
using System;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace DalveLix.Droid.Adapters
{
    public class VariationGroupsAdapterViewHolder : RecyclerView.ViewHolder
    {
        public TextView VariationGroupName { get; set; }

        public RecyclerView Variations { get; set; }

        public VariationGroupsAdapterViewHolder(View itemView, Action<int> listener)
         : base(itemView)
        {
            VariationGroupName = itemView.FindViewById<TextView>(Resource.Id.variationGroupName);
            Variations = itemView.FindViewById<RecyclerView>(Resource.Id.variationRecyclerView);

            itemView.Click += (sender, e) => listener(base.AdapterPosition);
        }
    }
}
