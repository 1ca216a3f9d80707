/*
 * Shows the category list from the singleton CategoriesBinder. The adapter is created once in
 * OnCreate over the binder's Categories collection. OnCreateView attaches it, registers a
 * collection action that refreshes it, and only then asks the binder to load. Tapping a category
 * hides the list and replaces the container's content with a ProductListFragment for that
 * category's Id.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using DryIoc;
using DalveLix.Droid.Adapters;
using DalveLix.ModelBinders;
using DalveLix.ModelBinders.Binders;

namespace DalveLix.Droid.Fragments
{
    public class CategoriesFragment : Fragment
    {
        private CategoriesBinder _categoriesBinder;
        private CategoriesAdapter _categoriesAdapter;
        private RecyclerView _recyclerView;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _categoriesBinder = MvbApp.Container.Resolve<CategoriesBinder>();
            _categoriesAdapter = new CategoriesAdapter(_categoriesBinder.Categories);
            _categoriesAdapter.ItemClick += (sender, e) =>
            {
                var productListFragment = new ProductListFragment();
                // The position e indexes the same Categories collection the adapter displays, so
                // row e maps to Categories[e].Id.
                productListFragment.SetCategoryId(_categoriesBinder.Categories[e].Id);
                // The recycler is hidden before the transaction replaces the container content.
                _recyclerView.Visibility = ViewStates.Gone;

                var ft = Activity.SupportFragmentManager.BeginTransaction();
                ft.Replace(Resource.Id.fragmentContainer, productListFragment);
                ft.Commit();
            };
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_categories, container, false);

            _recyclerView = view.FindViewById<RecyclerView>(Resource.Id.categoriesRecyclerView);
            _recyclerView.SetLayoutManager(new LinearLayoutManager(Context, LinearLayoutManager.Vertical, false));
            _recyclerView.SetAdapter(_categoriesAdapter);

            // The action is registered before InitForCategories, so a collection change raised
            // during loading refreshes the adapter. Both calls repeat every time the view is
            // recreated.
            InitActions();
            _categoriesBinder.InitForCategories();
            return view;
        }

        private void InitActions()
        {
            _categoriesBinder.Binder.AddActionForCollection<CategoriesBinder>(this, b => b.Categories, args =>
            {
                // Activity can be null when the fragment is detached, and in that case the refresh
                // is skipped.
                Activity?.RunOnUiThread(() => _categoriesAdapter.NotifyDataSetChanged());
            });
        }
    }
}
