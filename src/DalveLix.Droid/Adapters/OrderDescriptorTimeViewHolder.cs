/*
 * Shows the delivery time row: the adapter attaches the tap handler to Container, and this holder
 * sets the text and border colour.
 */
using System;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using DalveLix.ModelBinders.BinderModels;

namespace DalveLix.Droid.Adapters
{
    public class OrderDescriptorTimeViewHolder : RecyclerView.ViewHolder
    {
        public RelativeLayout Container { get; set; }

        public View OrderTimeView { get; set; }

        public TextView Title { get; set; }

        public OrderDescriptorTimeViewHolder(View itemView, Action<int> listener)
         : base(itemView)
        {
            Container = itemView.FindViewById<RelativeLayout>(Resource.Id.orderDescriptorTimeContainer);
            OrderTimeView = itemView.FindViewById<View>(Resource.Id.orderDescriptorTimeView);
            Title = itemView.FindViewById<TextView>(Resource.Id.orderDescriptorTimeTextView);
        }

        public void Update(DeliveryTimeDescriptor item)
        {
            Title.Text = item.DeliveryTimeDescription;
            // The label comes from DeliveryTimeDescription but the colour from
            // SelectedDeliveryTime: green when a time is selected, red when it is null or empty,
            // whatever the label says.
            OrderTimeView.SetBackgroundResource(!string.IsNullOrEmpty(item.SelectedDeliveryTime) ? Resource.Drawable.greenBorder : Resource.Drawable.redBorder);
        }
    }
}
