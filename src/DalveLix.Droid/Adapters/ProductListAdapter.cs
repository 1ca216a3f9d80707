/*
 * Lists products as cells with a name and an image, reading the MvbCollection of Product by
 * reference so counts and positions follow it. A tap on any cell raises ItemClick with that cell's
 * current adapter position, which indexes the same collection.
 */
using System;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using DalveLix.Domain.Model;
using Mvb.Core.Components;
using FFImageLoading;

namespace DalveLix.Droid.Adapters
{
    public class ProductListAdapter : Android.Support.V7.Widget.RecyclerView.Adapter
   {
		private readonly MvbCollection<Product> _products;
		public event EventHandler<int> ItemClick;

		public ProductListAdapter(MvbCollection<Product> products)
			: base()
		{
			_products = products;
        }

	   public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
	   {
			var item = _products[position];

			var holder = viewHolder as ProductListAdapterViewHolder;
			if (holder == null) return;

			holder.ProductName.Text = item.ProductDto.Name;
			// Both text and image come from the product's ProductDto; the image loads
			// asynchronously into the recycled view.
			ImageService.Instance.LoadUrl(item.ProductDto.ImageUrl).Into(holder.ProductImage);
	   }

	   public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
	   {
			var layoutId = Resource.Layout.product_list_cell;
			var itemView = LayoutInflater.From(parent.Context).Inflate(layoutId, parent, false);
			return new ProductListAdapterViewHolder(itemView, OnClick);
	   }

       void OnClick(int position)
	   {
			ItemClick?.Invoke(this, position);
	   }

	  
		public override int ItemCount
        {
			get { return _products.Count; }
        }
    }

   /// <summary>
   /// Caches the name and image views of a product cell; only those two are looked up from the
   /// layout.
   /// </summary>
   public class ProductListAdapterViewHolder : RecyclerView.ViewHolder
   {
      public TextView ProductName { get; private set; }

      public TextView ProductDescription { get; private set; }

      public TextView ProductHowManyOfMe { get; private set; }

	  public Android.Widget.FrameLayout ContainerProductHowManyOfMe { get; set; }

      public FFImageLoading.Views.ImageViewAsync ProductImage { get; private set; }
     

      public ProductListAdapterViewHolder(View itemView, Action<int> listener)
         : base(itemView)
      {
         ProductName = itemView.FindViewById<TextView>(Resource.Id.productCategory_name);
         ProductImage = itemView.FindViewById<FFImageLoading.Views.ImageViewAsync>(Resource.Id.productCategory_image);
         
         // AdapterPosition is read at tap time and can be -1 when the cell has no current
         // position, such as during a pending layout.
         itemView.Click += (sender, e) => listener(base.AdapterPosition);
      }
   }
}
