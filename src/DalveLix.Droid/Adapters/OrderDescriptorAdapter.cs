/*
 * Shows an order summary as one flat list built from grouped order descriptors: each group
 * contributes a header row holding its key, followed by one row per descriptor. A string row is a
 * header, and an IAmOrderDescriptor row is classified by its OrderDescriptorType as an address,
 * delivery time, payment or cart item row. GetItemViewType and OnBindViewHolder apply the same
 * mapping, so the holder created for a position matches the cast made when binding it. Address,
 * time and payment rows open their own edit activity when tapped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using DalveLix.Dtos;
using DalveLix.ModelBinders;
using Mvb.Core.Components;

namespace DalveLix.Droid.Adapters
{
    public class OrderDescriptorAdapter : RecyclerView.Adapter
   {
		Context _context;
		Android.App.Activity _activity;
		MvbCollection<IGrouping<string, ModelBinders.BinderModels.IAmOrderDescriptor>> _orderDescriptors;

		/// <summary>
		/// Built once in the constructor. Positions and ItemCount refer to this list, so later
		/// changes to the grouped collection do not reach it through this field.
		/// </summary>
		List<object> _flatterizedOrderDescriptors;

		public event EventHandler<int> ItemClick;

		public OrderDescriptorAdapter(Android.App.Activity activity, Context context, MvbCollection<IGrouping<string, ModelBinders.BinderModels.IAmOrderDescriptor>> orderDescriptors)
			: base()
		{
			_activity = activity;
			_context = context;
			_orderDescriptors = orderDescriptors;
			_flatterizedOrderDescriptors = GetFlatterizedList(_orderDescriptors);
		}

	   public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
	   {
			var orderItem = _flatterizedOrderDescriptors.ElementAt(position);
			ModelBinders.BinderModels.IAmOrderDescriptor item = orderItem as ModelBinders.BinderModels.IAmOrderDescriptor;

			// A row that is not an IAmOrderDescriptor is taken to be a group key string and bound
			// as a header.
			if (item == null)
			{
				var headerHolder = viewHolder as OrderDescriptorHeaderViewHolder;
				if (headerHolder == null) return;
				headerHolder.Title.Text = (string)orderItem;
				return;
			}

			// Each branch assumes the holder is the type OnCreateViewHolder creates for this
			// descriptor type, so adding a type means updating GetItemViewType, OnCreateViewHolder
			// and this switch together.
			switch (item.OrderDescriptorType)
			{
				case ModelBinders.BinderModels.OrderDescriptorType.Address:
					var addressItem = orderItem as ModelBinders.BinderModels.AddressDescriptor;
					var holder = viewHolder as OrderDescriptorAddressViewHolder;
					holder.Update(addressItem);

					//remove previous handler.
					holder.Container.Click -= AddressHolderContainer_Click;
					// Without the removal, a holder rebound n times would open n activities per
					// tap.
					holder.Container.Click += AddressHolderContainer_Click;

					break;
				case ModelBinders.BinderModels.OrderDescriptorType.DeliveryTime:
					var timeItem = orderItem as ModelBinders.BinderModels.DeliveryTimeDescriptor;
					var timeHolder = viewHolder as OrderDescriptorTimeViewHolder;
					timeHolder.Update(timeItem);

					//remove previous handler.
					timeHolder.Container.Click -= TimeHolderContainer_Click;
					timeHolder.Container.Click += TimeHolderContainer_Click;

					break;
				case ModelBinders.BinderModels.OrderDescriptorType.Payment:
					var paymentItem = orderItem as ModelBinders.BinderModels.PaymentDescriptor;
					var paymentHolder = viewHolder as OrderDescriptorPaymentViewHolder;
					paymentHolder.Update(paymentItem);

					//remove previous handler.
					paymentHolder.Container.Click -= PaymentHolderContainer_Click;
					paymentHolder.Container.Click += PaymentHolderContainer_Click;

					break;
				case ModelBinders.BinderModels.OrderDescriptorType.CartItem:
					var cartItemDescriptor = orderItem as ModelBinders.BinderModels.CartItemDescriptor;
					var cartHolder = viewHolder as OrderDescriptorCartItemViewHolder;
					// Cart rows get no container handler; taps on them reach ItemClick through the
					// holder's own item click.
					cartHolder.Update(cartItemDescriptor);
					break;
				default:
					// Any other descriptor type stops binding with an exception, and
					// GetItemViewType throws the same way.
					throw new Exception("Wrong OrderDescriptortype");
			}
	   }

		void AddressHolderContainer_Click(object sender, EventArgs e)
		{
			var intent = new Intent(_context, typeof(OrderAddressActivity));
			_context.StartActivity(intent);
			// OverridePendingTransition must follow StartActivity to replace the default
			// transition with the two slide animations, and it is called on the stored Activity
			// rather than on the context.
			_activity.OverridePendingTransition(Resource.Animation.left_to_right_1s, Resource.Animation.left_to_right_2s); ;
		}

		void PaymentHolderContainer_Click(object sender, EventArgs e)
		{
			var intent = new Intent(_context, typeof(OrderPaymentActivity));
			_context.StartActivity(intent);
			_activity.OverridePendingTransition(Resource.Animation.left_to_right_1s, Resource.Animation.left_to_right_2s); ;
		}

		void TimeHolderContainer_Click(object sender, EventArgs e)
		{
			var intent = new Intent(_context, typeof(OrderTimeActivity));
			_context.StartActivity(intent);
			_activity.OverridePendingTransition(Resource.Animation.left_to_right_1s, Resource.Animation.left_to_right_2s); ;
		}

	   
	   /// <summary>
	   /// Headers map to OrderItemType.Header, and each descriptor type maps one to one onto the
	   /// remaining row kinds.
	   /// </summary>
	   public override int GetItemViewType(int position)
		{
			var orderItem = _flatterizedOrderDescriptors[position] as ModelBinders.BinderModels.IAmOrderDescriptor;
			if (orderItem == null)
			{
				return (int)OrderItemType.Header;
			}

			switch (orderItem.OrderDescriptorType)
			{
				case ModelBinders.BinderModels.OrderDescriptorType.Address:
					return (int)OrderItemType.Address;
				case ModelBinders.BinderModels.OrderDescriptorType.DeliveryTime:
					return (int)OrderItemType.Time;
				case ModelBinders.BinderModels.OrderDescriptorType.Payment:
					return (int)OrderItemType.Payment;
				case ModelBinders.BinderModels.OrderDescriptorType.CartItem:
					return (int)OrderItemType.CartItem;
				default:
					throw new Exception("Wrong OrderDescriptortype");
			}
		}

		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
		{
			switch ((OrderItemType)viewType)
			{
				case OrderItemType.Header:
					var layoutId = Resource.Layout.order_descriptor_cell_header;
					var itemView = LayoutInflater.From(parent.Context).Inflate(layoutId, parent, false);
					return new OrderDescriptorHeaderViewHolder(itemView, OnClick);
				case OrderItemType.Address:
					var addressLayoutId = Resource.Layout.order_descriptor_cell_address;
					var addressItemView = LayoutInflater.From(parent.Context).Inflate(addressLayoutId, parent, false);
					return new OrderDescriptorAddressViewHolder(addressItemView, OnClick);
				case OrderItemType.Time:
					var timeLayoutId = Resource.Layout.order_descriptor_cell_time;
					var timeItemView = LayoutInflater.From(parent.Context).Inflate(timeLayoutId, parent, false);
					return new OrderDescriptorTimeViewHolder(timeItemView, OnClick);
				case OrderItemType.Payment:
					var paymentLayoutId = Resource.Layout.order_descriptor_cell_payment;
					var paymentItemView = LayoutInflater.From(parent.Context).Inflate(paymentLayoutId, parent, false);
					return new OrderDescriptorPaymentViewHolder(paymentItemView, OnClick);
				case OrderItemType.CartItem:
					var cartItemLayoutId = Resource.Layout.order_descriptor_cell_cartitem;
					var cartItemView = LayoutInflater.From(parent.Context).Inflate(cartItemLayoutId, parent, false);
					return new OrderDescriptorCartItemViewHolder(cartItemView, OnClick);
				default:
					return null;
			}
		}

        public override int ItemCount
        {
			get { return _flatterizedOrderDescriptors.Count; }
        }

		/// <summary>
		/// Forwards the flat-list position, so a header row and a descriptor row each report their
		/// own index.
		/// </summary>
		void OnClick(int position)
		{
			ItemClick?.Invoke(this, position);
		}

		/// <summary>
		/// Example: groups "Delivery" [address, time] and "Cart" [item] become ["Delivery",
		/// address, time, "Cart", item], five rows with headers at 0 and 3. An empty collection
		/// gives an empty list and ItemCount 0.
		/// </summary>
		List<object> GetFlatterizedList(MvbCollection<IGrouping<string, ModelBinders.BinderModels.IAmOrderDescriptor>> orderDescriptors)
		{
			List<object> newList = new List<object>();

			foreach(var ods in _orderDescriptors)
			{
				newList.Add(ods.Key);
				foreach (var od in ods) newList.Add(od);
			}

			return newList;
		}
	}
}
