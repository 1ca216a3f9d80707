/*
 * Hosts the cart screen: a swipeable list of grouped cart items, the running total, an empty-cart
 * placeholder and an order button. OnCreate resolves the cart and user binders and builds the
 * adapter over the binder's grouped items. OnCreateView wires the RecyclerView, the swipe helper
 * and the order button, then InitActions subscribes to binder changes so the total text and the
 * list follow the cart. The order button routes to login, account details or the order screen,
 * depending on the logged-in user.
 */
using System;
using System.Linq;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Views;
using Android.Widget;
using DryIoc;
using DalveLix.Droid.Adapters;
using DalveLix.ModelBinders;
using DalveLix.ModelBinders.Binders;
using DalveLix.Services;
using Mvb.Core.Args;
using XamarinItemTouchHelper;

namespace DalveLix.Droid.Fragments
{
    public class CartFragment : Fragment
    {
        private CartItemsAdapter _cartItemsAdapter;
        private RecyclerView _recyclerView;
        private CartBinder _cartBinder;
        private UserBinder _userBinder;

        private TextView _cartTotalPrice;
        private TextView _orderButton;
        private LinearLayout _noItemsView;

        private ItemTouchHelper _itemTouchHelper;

        public override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            _cartBinder = MvbApp.Container.Resolve<CartBinder>();
            _userBinder = MvbApp.Container.Resolve<UserBinder>();
            _cartItemsAdapter = new CartItemsAdapter(_cartBinder.GroupedByUnivoque);
            _cartItemsAdapter.ItemClick += (sender, position) =>
            {
                // The group is looked up again by position in the same grouped sequence the
                // adapter shows, and only its key is passed to the edit screen.
                var groupedCartItemKey = _cartBinder.GroupedByUnivoque.ElementAt(position).Key;
                var intent = new Android.Content.Intent(Activity, typeof(CartEditActivity));
                intent.PutExtra("groupedCartItemKey", groupedCartItemKey);
                StartActivity(intent);
                Activity.OverridePendingTransition(Resource.Animation.xamarin_slide_from_right, Resource.Animation.xamarin_slide_to_left);
            };
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_cart, container, false);

            _cartTotalPrice = view.FindViewById<TextView>(Resource.Id.cartTotalPrice);
            _orderButton = view.FindViewById<TextView>(Resource.Id.orderButton);
            _noItemsView = view.FindViewById<LinearLayout>(Resource.Id.noItemsView);
            // The placeholder starts hidden and is shown below only when the cart has no items.
            _noItemsView.Visibility = ViewStates.Gone;

            var mLayoutManager = new LinearLayoutManager(Context, LinearLayoutManager.Vertical, false);
            _recyclerView = view.FindViewById<RecyclerView>(Resource.Id.cartRecyclerView);
            _recyclerView.SetLayoutManager(mLayoutManager);
            _recyclerView.SetAdapter(_cartItemsAdapter);

            // The touch-helper callback forwards swipes to the adapter's IItemTouchHelperAdapter
            // methods, so a swipe ends in OnItemDismiss removing that group.
            ItemTouchHelper.Callback callback = new SimpleItemTouchHelperCallback(_cartItemsAdapter);
            _itemTouchHelper = new ItemTouchHelper(callback);
            _itemTouchHelper.AttachToRecyclerView(_recyclerView);

            if (!_cartBinder.CartItems.Any())
            {
                _noItemsView.Visibility = ViewStates.Visible;
            }

            _orderButton.Click += (sender, e) =>
            {
                if (!_cartBinder.CartItems.Any())
                {
                    MvbApp.Container.Resolve<INotification>().Warning("Attenzione", "Il tuo carrello è vuoto");
                    return;
                }

                // Checks run in order: an empty cart shows a warning and stops, a missing user
                // leads to login, and a user without a phone number leads to the account screen.
                // Only a user with a phone number reaches the order screen.
                if (_userBinder.LoggedUser == null)
                {
                    var intent = new Android.Content.Intent(Context, typeof(LoginActivity));
                    // Started through the host activity, so the result with request code 4 arrives
                    // in the activity's OnActivityResult, not in this fragment.
                    Activity.StartActivityForResult(intent, 4);
                    Activity.OverridePendingTransition(Resource.Animation.xamarin_slide_from_right, Resource.Animation.xamarin_slide_to_left);
                }
                else if (String.IsNullOrEmpty(_userBinder.LoggedUser.Phone))
                {
                    var intent = new Android.Content.Intent(Context, typeof(AccountInfoActivity));
                    Activity.StartActivityForResult(intent, 4);
                    Activity.OverridePendingTransition(Resource.Animation.xamarin_slide_from_right, Resource.Animation.xamarin_slide_to_left);
                }
                else
                {
                    var intent = new Android.Content.Intent(Activity, typeof(OrderActivity));
                    StartActivity(intent);
                    Activity.OverridePendingTransition(Resource.Animation.xamarin_slide_from_right, Resource.Animation.xamarin_slide_to_left);
                }
            };

            InitActions();
            return view;
        }

        private void InitActions()
        {
            _cartBinder.Binder.AddAction<CartBinder>(this, b => b.TotalPrice, () =>
            {
                _cartTotalPrice.Text = String.Format("{0:0.00}€", _cartBinder.TotalPrice);
            });
            // Run fires the TotalPrice action once right away, so the label shows the current
            // total without waiting for a change.
            _cartBinder.Binder.Run<CartBinder>(b => b.TotalPrice);

            _cartBinder.Binder.AddActionForCollection<CartBinder>(this, collection => collection.CartItems, args =>
            {
                if (args.MvbUpdateAction == MvbUpdateAction.Add)
                {
                    // An Add refreshes the whole list, since an added item can change an existing
                    // group's count and price instead of adding a row; it also rechecks the
                    // placeholder.
                    _cartItemsAdapter.NotifyDataSetChanged();

                    if (_cartBinder.CartItems.Any())
                    {
                        _noItemsView.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        _noItemsView.Visibility = ViewStates.Visible;
                    }
                }
                else
                {
                    // Any other update refreshes only the row at the reported collection index.
                    _cartItemsAdapter.NotifyItemChanged(args.MvbCollectionItemChanged.Index);
                }
            });
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
