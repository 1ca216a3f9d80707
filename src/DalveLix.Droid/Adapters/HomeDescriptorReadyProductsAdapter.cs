/*
 * Shows one group's ready products as cells with a title and a thumbnail, fed from an IList of
 * ReadyProductDto held by reference. HomeDescriptorAdapter builds one per group cell and listens
 * to ItemClick, then indexes ReadyProducts with the reported position to find the tapped product.
 */
using System;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using DalveLix.Dtos;
using DryIoc;
using DalveLix.ModelBinders.Binders;
using DalveLix.ModelBinders;
using FFImageLoading;

namespace DalveLix.Droid.Adapters
{
    public class HomeDescriptorReadyProductsAdapter : Android.Support.V7.Widget.RecyclerView.Adapter
    {
        HomeBinder _homeBinder;

        public event EventHandler<int> ItemClick;

        /// <summary>
        /// Public so click handlers can map a reported position back to its product; the position
        /// is only valid against this same list.
        /// </summary>
        public IList<ReadyProductDto> ReadyProducts { get; set; }

        public HomeDescriptorReadyProductsAdapter(IList<ReadyProductDto> readyProducts)
          : base()
        {
            ReadyProducts = readyProducts;
            _homeBinder = MvbApp.Container.Resolve<HomeBinder>();
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var item = ReadyProducts[position];

            var holder = viewHolder as HomeDescriptorReadyProductsAdapterViewHolder;
            if (holder == null) return;

            holder.ReadyProductTitle.Text = item.Name;
            // FFImageLoading fetches the thumbnail asynchronously and places it into the recycled
            // image view.
            ImageService.Instance.LoadUrl(item.ThumbnailUrl).Into(holder.ReadyProductImage);
        }

        public override Android.Support.V7.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var layoutId = Resource.Layout.home_descriptor_cell_readyproduct;
            var itemView = LayoutInflater.From(parent.Context).Inflate(layoutId, parent, false);
            return new HomeDescriptorReadyProductsAdapterViewHolder(itemView, OnClick);
        }

        public override int ItemCount
        {
            get { return ReadyProducts.Count; }
        }

        void OnClick(int position)
        {
            ItemClick?.Invoke(this, position);
        }
    }
}
