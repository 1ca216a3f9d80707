/*
 * Shows the home page descriptors from the singleton HomeBinder. Loading starts in OnCreate
 * without being awaited. The list is refreshed through actions for collection changes and for
 * LastVisitedUpdated, which OnCreateView registers after attaching the adapter.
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
    public class HomeFragment : Fragment
    {
        private HomeBinder _homeBinder;
        private HomeDescriptorAdapter _homeDescriptorAdapter;
        private RecyclerView _recyclerView;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _homeBinder = MvbApp.Container.Resolve<HomeBinder>();
            _homeDescriptorAdapter = new HomeDescriptorAdapter(Activity, _homeBinder.HomeDescriptors);
            // The task returned by InitHomeNoCache is not awaited, so OnCreate continues at once.
            // Its results reach the list only through the collection action.
            _homeBinder.InitHomeNoCache().ConfigureAwait(false);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_home, container, false);

            _recyclerView = view.FindViewById<RecyclerView>(Resource.Id.homeRecyclerView);
            _recyclerView.SetLayoutManager(new LinearLayoutManager(Context, LinearLayoutManager.Vertical, false));
            _recyclerView.SetAdapter(_homeDescriptorAdapter);

            // These actions are registered on every OnCreateView, after the adapter is attached,
            // so a refresh always has an adapter to act on.
            InitActions();
            return view;
        }

        private void InitActions()
        {
            _homeBinder.Binder.AddActionForCollection<HomeBinder>(this, b => b.HomeDescriptors, args =>
            {
                Activity?.RunOnUiThread(() => _homeDescriptorAdapter.NotifyDataSetChanged());
            });

            _homeBinder.LastVisitedUpdated.AddAction(this, added =>
            {
                // Activity is null while the fragment is detached, and the refresh is then
                // skipped.
                Activity?.RunOnUiThread(() => _homeDescriptorAdapter.NotifyDataSetChanged());
            });
        }
    }
}
