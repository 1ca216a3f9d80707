/*
 * Shows the products of one category in a vertical list under a toolbar with an up button. The
 * category id must be set through SetCategoryId before OnCreate runs, because OnCreate hands it to
 * the products binder's InitForProducts. After recreation the id is restored from the saved state
 * instead. OnCreateView attaches the adapter over the binder's products, InitActions keeps the
 * list refreshed on collection changes, and a row click opens that product's detail screen.
 */
using System;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using DryIoc;
using DalveLix.Droid.Adapters;
using DalveLix.ModelBinders;
using DalveLix.ModelBinders.Binders;
using Mvb.Core.Args;

namespace DalveLix.Droid.Fragments
{
    public class ProductListFragment : Fragment
    {
        private ProductListAdapter _productListAdapter;
        private RecyclerView _recyclerView;
        private ProductsBinder _productsBinder;
        private int _selectedCategoryId;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // On recreation the saved id replaces whatever SetCategoryId set; if neither supplies
            // one, the id stays 0.
            if (savedInstanceState != null)
                _selectedCategoryId = savedInstanceState.GetInt("selectedCategoryId");

            _productsBinder = MvbApp.Container.Resolve<ProductsBinder>();
            _productListAdapter = new ProductListAdapter(_productsBinder.Products);
            _productListAdapter.ItemClick += (sender, position) => {
                // Position indexes the binder's Products directly, the same collection the adapter
                // was built on.
                var productKey = _productsBinder.Products[position].ProductDto.Key;
                var intent = new Android.Content.Intent(Activity, typeof(ProductDetailActivity));
                intent.PutExtra("productKey", productKey);
                StartActivity(intent);
            };

            _productsBinder.InitForProducts(_selectedCategoryId);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_product_list, container, false);
            SetToolbar(view);

            var layoutManager = new LinearLayoutManager(Context, LinearLayoutManager.Vertical, false);
            _recyclerView = view.FindViewById<RecyclerView>(Resource.Id.productListRecyclerView);
            _recyclerView.SetLayoutManager(layoutManager);
            _recyclerView.SetAdapter(_productListAdapter);

            InitActions();
            return view;
        }       

        private void SetToolbar(View view)
        {
            var toolbar = view.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            // The host must be an AppCompatActivity, or this cast throws InvalidCastException.
            var activity = (AppCompatActivity)Activity;
            activity.SetSupportActionBar(toolbar);
            activity.SupportActionBar.SetHomeButtonEnabled(true);
            activity.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            // The toolbar shows the up arrow but no title.
            activity.SupportActionBar.SetDisplayShowTitleEnabled(false);
        }

        private void InitActions()
        {
            _productsBinder.Binder.AddActionForCollection<ProductsBinder>(this, collection => collection.Products, args =>
            {
                // An Add refreshes the whole list; any other update refreshes only the row at the
                // changed index.
                if(args.MvbUpdateAction == MvbUpdateAction.Add)
                {
                    _productListAdapter.NotifyDataSetChanged();
                }
                else
                { 
                    _productListAdapter.NotifyItemChanged(args.MvbCollectionItemChanged.Index);
                }
            });
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Saved so the category survives recreation; OnCreate reads it back.
            outState.PutInt("selectedCategoryId", _selectedCategoryId);
        }

        internal void SetCategoryId(int selectedCategoryId)
        {
            _selectedCategoryId = selectedCategoryId;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
