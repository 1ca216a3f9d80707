/*
 * Feeds a collection of categories into a RecyclerView, one row per category showing its name and
 * an image loaded from a URL. Rows are inflated in OnCreateViewHolder with the adapter's OnClick
 * as their listener, and each holder reports clicked positions back through ItemClick.
 */
using System;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using FFImageLoading;
using FFImageLoading.Views;
using DalveLix.Domain.Model;
using Mvb.Core.Components;

namespace DalveLix.Droid.Adapters
{
    public class CategoriesAdapter : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;

        private readonly MvbCollection<Category> _categories;

        public CategoriesAdapter(MvbCollection<Category> categories)
        {
            _categories = categories;
        }
                
        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            // Position indexes the collection directly, so it stays in step with ItemCount, which
            // reads the collection's current Count.
            Category category = _categories[position];

            var holder = viewHolder as CategoriesAdapterViewHolder;
            if (holder == null) return;

            holder.CategoryName.Text = category.Name;
            // The image service fetches the picture asynchronously, while the name text is set at
            // once.
            ImageService.Instance.LoadUrl(category.ImageUrl).Into(holder.CategoryImage);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemRowLayoutId = Resource.Layout.row_category;
            View itemView = LayoutInflater.From(parent.Context).Inflate(itemRowLayoutId, parent, false);
            // Each holder gets OnClick, so a click on any row surfaces as this adapter's ItemClick
            // with that row's position.
            return new CategoriesAdapterViewHolder(itemView, OnClick);
        }

        public override int ItemCount => _categories.Count;

        void OnClick(int position)
        {
            ItemClick?.Invoke(this, position);
        }
    }

    public class CategoriesAdapterViewHolder : RecyclerView.ViewHolder
    {
        public TextView CategoryName { get; private set; }
        public TextView CategoryDescription { get; set; }
        public ImageViewAsync CategoryImage { get; private set; }

        public CategoriesAdapterViewHolder(View itemView, Action<int> listener) : base(itemView)
        {
            CategoryName = itemView.FindViewById<TextView>(Resource.Id.categoryName);
            CategoryImage = itemView.FindViewById<ImageViewAsync>(Resource.Id.categoryImage);

            // Detect user clicks on the item view and report which item
            // was clicked (by position) to the listener
            itemView.Click += (sender, e) => listener(AdapterPosition);
        }
    }
}
