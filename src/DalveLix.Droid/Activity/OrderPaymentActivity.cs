/*
 * Shows the payment modes offered by the singleton OrderBinder as a tappable list. A tap stores
 * the matching mode on the binder and closes the screen.
 */
using System.Linq;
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
    public class OrderPaymentActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_order_choice);

            var orderBinder = MvbApp.Container.Resolve<OrderBinder>();
            var modes = orderBinder.GetPaymentModeForPicker();
            // Only each tuple's second item is displayed. The list keeps the order of modes, so a
            // row index also indexes modes.
            var adapter = new StringListAdapter(modes.Select(mode => mode.Item2).ToList());
            adapter.ItemClick += (sender, e) =>
            {
                // The position e indexes back into modes, and the first tuple item is stored.
                // Tapping row 1 stores modes[1].Item1.
                orderBinder.SelectedPaymentMode = modes[e].Item1;
                Finish();
            };

            FindViewById<TextView>(Resource.Id.choiceTitle).Text = "Scegli il pagamento";
            var recyclerView = FindViewById<RecyclerView>(Resource.Id.choiceRecyclerView);
            recyclerView.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));
            recyclerView.SetAdapter(adapter);
        }
    }
}
