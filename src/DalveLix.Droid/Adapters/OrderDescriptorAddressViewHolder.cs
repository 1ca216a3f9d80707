/*
 * Shows a delivery address row with a green border when an address description is present and a
 * red one when it is null or empty. The adapter handles taps through Container, so this holder
 * registers no click handler of its own.
 */
using System;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using DalveLix.ModelBinders.BinderModels;

namespace DalveLix.Droid.Adapters
{
    public class OrderDescriptorAddressViewHolder : RecyclerView.ViewHolder
    {
        public RelativeLayout Container { get; set; }

        public View OrderAddressView { get; set; }

        public TextView Title { get; set; }

        public OrderDescriptorAddressViewHolder(View itemView, Action<int> listener)
            : base(itemView)
        {
            Container = itemView.FindViewById<RelativeLayout>(Resource.Id.orderDescriptorAddressContainer);
            OrderAddressView = itemView.FindViewById<View>(Resource.Id.orderDescriptorAddressView);
            Title = itemView.FindViewById<TextView>(Resource.Id.orderDescriptorTextView);
        }

        public void Update(AddressDescriptor item)
        {
            Title.Text = item.DeliveryAddressDescription;
            // Example: an empty description leaves the title blank and paints the red border.
            OrderAddressView.SetBackgroundResource(!string.IsNullOrEmpty(item.DeliveryAddressDescription) ? Resource.Drawable.greenBorder : Resource.Drawable.redBorder);
        }
    }
}
