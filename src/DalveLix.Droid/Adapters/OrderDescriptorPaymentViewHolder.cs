/*
 * Shows the payment row with its description, with a green border once a payment mode is chosen
 * and a red one while it is PaymentMode.Na. The adapter wires taps through Container.
 */
using System;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using DalveLix.Dtos;
using DalveLix.ModelBinders.BinderModels;

namespace DalveLix.Droid.Adapters
{
    public class OrderDescriptorPaymentViewHolder : RecyclerView.ViewHolder
    {
        public RelativeLayout Container { get; set; }

        public View OrderPaymentView { get; set; }

        public TextView Title { get; set; }

        public OrderDescriptorPaymentViewHolder(View itemView, Action<int> listener)
         : base(itemView)
        {
            Container = itemView.FindViewById<RelativeLayout>(Resource.Id.orderDescriptorPaymentContainer);
            OrderPaymentView = itemView.FindViewById<View>(Resource.Id.orderDescriptorPaymentView);
            Title = itemView.FindViewById<TextView>(Resource.Id.orderDescriptorPaymentTextView);
        }

        public void Update(PaymentDescriptor item)
        {
            Title.Text = item.Description;
            // Only the mode decides the colour; a description paired with PaymentMode.Na still
            // gets the red border.
            OrderPaymentView.SetBackgroundResource(item.PaymentMode != PaymentMode.Na ? Resource.Drawable.greenBorder : Resource.Drawable.redBorder);
        }
    }
}
