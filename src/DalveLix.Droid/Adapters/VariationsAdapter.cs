/*
 * Shows product variations in a RecyclerView, each row with a name, a price, an image and a
 * selection marker. Which rows look selected depends entirely on the Variations list of a shared
 * ProductDetailBinder taken from the app container. Tapping a row adds that variation to the
 * binder and then redraws every row, so the marker follows the binder's state.
 */
using Android.Support.V7.Widget;
using Android.Views;
using DalveLix.Dtos;
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using FFImageLoading;
using FFImageLoading.Transformations;
using FFImageLoading.Views;
using Android.Widget;
using DryIoc;
using DalveLix.ModelBinders;
using DalveLix.ModelBinders.Binders;
using Plugin.CurrentActivity;

namespace DalveLix.Droid.Adapters
{
    public class VariationsAdapter : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;

        private readonly ICollection<VariationDto> _variations;
        private bool _multiselection;

        private ProductDetailBinder _productDetailBinder;

        public VariationsAdapter(ICollection<VariationDto> variations)
        {
            _variations = variations;
            _productDetailBinder = MvbApp.Container.Resolve<ProductDetailBinder>();

            // Index e is the row's adapter position. The full redraw lets ManageSelection re-read
            // the binder for every visible row, not just the tapped one.
            ItemClick += (sender, e) =>
            {
                var item = _variations.ElementAt(e);
                _productDetailBinder.AddVariation(item);

                CrossCurrentActivity.Current.Activity.RunOnUiThread(() => NotifyDataSetChanged());
            };
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var item = _variations.ElementAt(position);
            if (!(viewHolder is VariationsAdapterViewHolder holder)) return;

            ManageSelection(item, holder);

            // The custom format keeps two decimals and appends the euro sign, e.g. 3.5 becomes
            // "3.50€", using the current culture's decimal separator.
            holder.VariationPrice.Text = $"{item.Price:0.00€}";
            holder.VariationName.Text = item.Name;
            ImageService.Instance
                .LoadUrl(item.ImageUrl)
                .Into(holder.VariationImage);
        }

        private void ManageSelection(VariationDto item, VariationsAdapterViewHolder holder)
        {
            // Holders are recycled, so the unselected look is applied first. Otherwise a row
            // reused from a selected variation would keep its check mark.
            holder.ItemView.SetBackgroundResource(Resource.Drawable.box_multiple_unselected);
            holder.VariationSelected.Visibility = ViewStates.Gone;

            // A match is by Id, so any binder entry with the same Id marks this row, even when it
            // is a different object.
            if (_productDetailBinder.Variations.Any(variation => variation.Id == item.Id))
            {
                holder.ItemView.SetBackgroundResource(Resource.Drawable.box_multiple_selected);
                holder.VariationSelected.Visibility = ViewStates.Visible;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = LayoutInflater.From(parent.Context)
                .Inflate(Resource.Layout.variation_item, parent, false);
            return new VariationsAdapterViewHolder(itemView, OnClick);
        }

        public override int ItemCount => _variations.Count;

        void OnClick(int position) => ItemClick?.Invoke(this, position);

        public void SetMultiselection(bool multiselection)
        {
            _multiselection = multiselection;
        }
    }

    public class VariationsAdapterViewHolder : RecyclerView.ViewHolder
    {

        public TextView VariationName { get; set; }
        public TextView VariationPrice { get; set; }
        public ImageViewAsync VariationImage { get; set; }
        public ImageViewAsync VariationSelected { get; set; }

        public VariationsAdapterViewHolder(View itemView, Action<int> listener) : base(itemView)
        {
            VariationName = itemView.FindViewById<TextView>(Resource.Id.VariationName);
            VariationPrice = itemView.FindViewById<TextView>(Resource.Id.VariationPrice);
            VariationImage = itemView.FindViewById<ImageViewAsync>(Resource.Id.ProductVariationImage);
            VariationSelected = itemView.FindViewById<ImageViewAsync>(Resource.Id.ShowCheck);

            // AdapterPosition is read at click time rather than captured at creation, so a
            // recycled holder reports the row it currently shows.
            itemView.Click += (sender, e) => listener(AdapterPosition);
        }
    }
}
