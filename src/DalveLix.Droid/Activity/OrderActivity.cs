/*
 * Shows the order screen and sends the order. It resolves the singleton OrderBinder and loads its
 * descriptors asynchronously into a recycler list. The send button copies the note into the
 * binder, runs the binder's validation, and shows a recap dialog. Only the dialog's confirm button
 * calls SendOrderAsync, which shows a progress dialog, awaits the binder's send and then closes
 * the screen or reports the error. Because the binder is shared, choices made in the other order
 * activities appear here once the list is redrawn on resume.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Widget;
using DryIoc;
using FFImageLoading.Views;
using DalveLix.Droid.Adapters;
using DalveLix.Droid.Services;
using DalveLix.ModelBinders;
using DalveLix.ModelBinders.Binders;
using DalveLix.Services;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace DalveLix.Droid
{
    [Activity(Theme = "@style/Theme.AppCompat.Translucent")]
    public class OrderActivity : AppCompatActivity
    {
        private OrderBinder _orderBinder;
        private IProgressDialog _progressDialogManager;
        private OrderDescriptorAdapter _orderDescriptorAdapter;
        private RecyclerView _recyclerView;
        private EditText _orderNote;
        private Button _sendOrderButton;
        private ImageViewAsync _close;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_order);

            _orderBinder = MvbApp.Container.Resolve<OrderBinder>();
            _progressDialogManager = MvbApp.Container.Resolve<IProgressDialog>();
            _recyclerView = FindViewById<RecyclerView>(Resource.Id.orderRecyclerView);
            _orderNote = FindViewById<EditText>(Resource.Id.orderNote);
            _sendOrderButton = FindViewById<Button>(Resource.Id.sendOrderButton);
            _close = FindViewById<ImageViewAsync>(Resource.Id.orderClose);
            _recyclerView.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));

            _sendOrderButton.Click += async (sender, e) =>
            {
                // The adapter is assigned only after InitDescriptorsAsync finishes, so taps that
                // arrive before the descriptors have loaded are ignored.
                if (_orderDescriptorAdapter == null) return;
                // The note is set before validation, so the binder's state includes the latest
                // text both when it is validated and when it is sent.
                _orderBinder.SetOrderNote(_orderNote.Text);
                // A false result stops here without showing the recap dialog.
                if (!await _orderBinder.ValidateOrderInfo()) return;

                // The recap is read after validation succeeds, so the dialog reflects the state
                // that was just checked.
                var recap = _orderBinder.OrderRecapDto;
                new AlertDialog.Builder(this)
                    .SetTitle("Riepilogo ordine")
                    .SetMessage($"Indirizzo: {recap.Address}\nOrario: {recap.Time}\nPagamento: {recap.Payment}")
                    .SetPositiveButton("Conferma", async (s, a) => await SendOrderAsync())
                    .SetNegativeButton("Annulla", (s, a) => { })
                    .Show();
            };

            _close.Click += (sender, e) =>
            {
                Finish();
                OverridePendingTransition(Resource.Animation.stay, Resource.Animation.slide_down_2);
            };

            // Declared async void, so OnCreate returns at once while the descriptors load in the
            // background.
            InitDescriptorsAsync();
        }

        private async void InitDescriptorsAsync()
        {
            await _orderBinder.InitDescriptors();
            _orderDescriptorAdapter = new OrderDescriptorAdapter(this, this, _orderBinder.OrderDescriptors);
            _recyclerView.SetAdapter(_orderDescriptorAdapter);
        }

        private async Task SendOrderAsync()
        {
            // GetValueOrDefault returns null when no message is registered under the Order key,
            // and that null is passed on to the dialog.
            var loadingMessage = _progressDialogManager.LoadingMessageList.GetValueOrDefault(LoadingMessages.Order);
            _progressDialogManager.ShowProgressDialog(this, loadingMessage, false);
            try
            {
                await _orderBinder.SendOrderAsync();
                // The dialog is dismissed on both the success path and the failure path, so it is
                // never left open after the send completes.
                _progressDialogManager.DismissProgressDialog();
                MvbApp.Container.Resolve<INotification>().Success("Ordine inviato", "Grazie per il tuo ordine!");
                Finish();
                OverridePendingTransition(Resource.Animation.stay, Resource.Animation.slide_down_2);
            }
            catch (Exception ex)
            {
                _progressDialogManager.DismissProgressDialog();
                // The raw exception message is shown; GuiMessage is not used here.
                MvbApp.Container.Resolve<INotification>().Error("Errore", ex.Message);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The null check covers a resume that happens before the descriptors have loaded.
            // Otherwise the list is redrawn so that selections stored on the shared binder while
            // this screen was paused become visible.
            _orderDescriptorAdapter?.NotifyDataSetChanged();
        }
    }
}
