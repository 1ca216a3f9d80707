/*
 * Feeds the home screen list from an MvbCollection of HomeDescriptor items, each shown either as a
 * header cell (image and optional title) or as a named group of ready products in a nested
 * horizontal list. GetItemViewType picks the cell kind, OnCreateViewHolder inflates the matching
 * layout and OnBindViewHolder fills it. Tapping a ready product opens ProductDetailActivity, and
 * tapping a header image switches the main pager.
 */
using System;
using System.Linq;
using Android.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using DalveLix.Droid.Services;
using DryIoc;
using Mvb.Core.Components;
using DalveLix.ModelBinders.Binders;
using DalveLix.ModelBinders;
using DalveLix.ModelBinders.BinderModels;
using FFImageLoading;
using Android.Content;
using FFImageLoading.Views;

namespace DalveLix.Droid.Adapters
{
    public class HomeDescriptorAdapter : Android.Support.V7.Widget.RecyclerView.Adapter
    {
        /// <summary>
        /// Held by reference, not copied, so ItemCount and every position index read the live
        /// collection.
        /// </summary>
        MvbCollection<HomeDescriptor> _homeDescriptors;
        Context _context;
        ProductDetailBinder _productDetailBinder;

        /// <summary>
        /// Raised with the adapter position of a tapped cell; each view holder calls OnClick, which
        /// forwards here.
        /// </summary>
        public event EventHandler<int> ItemClick;

        public HomeDescriptorAdapter(Android.Content.Context context, MvbCollection<HomeDescriptor> homeDescriptors)
          : base()
        {
            _context = context;
            _homeDescriptors = homeDescriptors;
            _productDetailBinder = MvbApp.Container.Resolve<ProductDetailBinder>();
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var item = _homeDescriptors[position];

            // The header flag must agree with GetItemViewType, which maps headers to 0, so the
            // holder cast below matches the layout created for this position; on a mismatch the
            // method returns without binding.
            if (item.IsHeaderDescriptor)
            {
                var holder = viewHolder as HomeDescriptorHeaderAdapterViewHolder;
                if (holder == null) return;

                ImageService.Instance.LoadUrl(item.HeaderUrl)
                        .IntoAsync(holder.Image);

                holder.Title.Text = item.Text;
                holder.Title.Visibility = string.IsNullOrEmpty(item.Text) ? ViewStates.Gone : ViewStates.Visible;

                // Holders are recycled across positions, so the handler is removed before being
                // added; otherwise each rebind would add another subscription and one tap would
                // run it several times.
                holder.Image.Click -= OnHeaderImageClick;
                holder.Image.Click += OnHeaderImageClick;
            }
            else
            {
                var holder = viewHolder as HomeDescriptorGroupReadyProductsAdapterViewHolder;
                if (holder == null) return;

                holder.ReadyProductGroupName.Text = item.GroupReadyProducts.Name;

                // A fresh adapter and layout manager are built on every bind, so a recycled holder
                // never shows the previous group's products.
                HomeDescriptorReadyProductsAdapter homeDescriptorReadyProductAdapter = new HomeDescriptorReadyProductsAdapter(item.GroupReadyProducts.ReadyProducts.ToList());
                LinearLayoutManager homeDescriptorRecyclerViewLayoutManager = new LinearLayoutManager(_context, LinearLayoutManager.Horizontal, false);
                holder.ReadyProducts.SetLayoutManager(homeDescriptorRecyclerViewLayoutManager);
                holder.ReadyProducts.HasFixedSize = true;
                holder.ReadyProducts.SetAdapter(homeDescriptorReadyProductAdapter);

                // The lambda captures this group's adapter, so position indexes that group's
                // ReadyProducts list, not the outer descriptors; variations is null when the
                // product has no VariationKeys.
                homeDescriptorReadyProductAdapter.ItemClick += (sender, position) =>
                {
                    var readyProduct = homeDescriptorReadyProductAdapter.ReadyProducts[position];

                    var variations = readyProduct.VariationKeys == null ? null : readyProduct.VariationKeys.ToList();

                    var intent = new Intent(_context, typeof(ProductDetailActivity));
                    intent.PutExtra("productKey", readyProduct.ProductKey);
                    intent.PutStringArrayListExtra("variations", variations);
                    _context.StartActivity(intent);
                };
            }
        }

        public override int GetItemViewType(int position)
        {
            return !_homeDescriptors[position].IsHeaderDescriptor ? 1 : 0;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == 0)
            {
                var layoutId = Resource.Layout.homedescriptor_cell_header;
                var itemView = LayoutInflater.From(parent.Context).Inflate(layoutId, parent, false);
                return new HomeDescriptorHeaderAdapterViewHolder(itemView, OnClick);
            }
            else
            {
                var layoutId = Resource.Layout.homedescriptor_cell_readyproducts;
                var itemView = LayoutInflater.From(parent.Context).Inflate(layoutId, parent, false);
                return new HomeDescriptorGroupReadyProductsAdapterViewHolder(itemView, OnClick);
            }
        }

        public override int ItemCount
        {
            get { return _homeDescriptors.Count; }
        }

        /// <summary>
        /// Expects the adapter's context to be the MainActivity and moves its ViewPager to page
        /// index 1 with smooth scrolling.
        /// </summary>
        void OnHeaderImageClick(object sender, EventArgs e)
        {
            var activity = _context as MainActivity;
            activity.ViewPager.SetCurrentItem(1, true);
        }

        void OnClick(int position)
        {
            ItemClick?.Invoke(this, position);
        }
    }
}
