/*
 * Shows the delivery times admitted by the singleton OrderBinder as a tappable list. The chosen
 * string is stored on the binder and the screen closes.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Widget;
using DryIoc;
using DalveLix.Droid.Adapters;
using DalveLix.ModelBinders;
using DalveLix.ModelBinders.Binders;

namespace DalveLix.Droid
{
    [Activity(Theme = "@style/Theme.AppCompat.Translucent")]
    public class OrderTimeActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_order_choice);

            var orderBinder = MvbApp.Container.Resolve<OrderBinder>();
            var times = orderBinder.GetAdmissibleDeliveryTime();
            // The adapter shares the same times list, so the clicked position e maps directly to
            // times[e].
            var adapter = new StringListAdapter(times);
            adapter.ItemClick += (sender, e) =>
            {
                orderBinder.SelectedDeliveryTime = times[e];
                Finish();
            };

            FindViewById<TextView>(Resource.Id.choiceTitle).Text = "Scegli l'orario";
            var recyclerView = FindViewById<RecyclerView>(Resource.Id.choiceRecyclerView);
            recyclerView.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));
            recyclerView.SetAdapter(adapter);
        }
    }
}
