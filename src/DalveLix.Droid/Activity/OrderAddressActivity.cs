/*
 * Lets the user choose between take-away and delivery for the order. Either button writes
 * SelectedAddress on the singleton OrderBinder and closes the activity, so the order screen picks
 * up the choice from the shared binder.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Widget;
using DryIoc;
using DalveLix.Dtos;
using DalveLix.ModelBinders;
using DalveLix.ModelBinders.Binders;

namespace DalveLix.Droid
{
    [Activity(Theme = "@style/Theme.AppCompat.Translucent")]
    public class OrderAddressActivity : AppCompatActivity
    {
        private OrderBinder _orderBinder;
        private Button _takeAwayButton;
        private Button _deliveryButton;
        private EditText _street;
        private EditText _ring;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_order_address);

            _orderBinder = MvbApp.Container.Resolve<OrderBinder>();
            _takeAwayButton = FindViewById<Button>(Resource.Id.takeAwayButton);
            _deliveryButton = FindViewById<Button>(Resource.Id.deliveryButton);
            _street = FindViewById<EditText>(Resource.Id.addressStreet);
            _ring = FindViewById<EditText>(Resource.Id.addressRing);

            _takeAwayButton.Click += (sender, e) =>
            {
                // The take-away marker is an address whose Id is -1. It carries no street or ring
                // values.
                _orderBinder.SelectedAddress = new AddressDto().AsTakeAway();
                Finish();
            };

            _deliveryButton.Click += (sender, e) =>
            {
                var address = new AddressDto { Street = _street.Text, Ring = _ring.Text };
                // When the binder rejects the entered street and ring, the method returns early,
                // so nothing is stored and the screen stays open for correction.
                if (!_orderBinder.ValidateAddress(address)) return;
                _orderBinder.SelectedAddress = address;
                Finish();
            };
        }
    }
}
