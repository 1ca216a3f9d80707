/*
 * Shows and dismisses one spinner dialog and provides the Italian texts for each loading message.
 * The last shown dialog is kept in a field so DismissProgressDialog can close it.
 */
using Android.App;
using Android.Content;
using System.Collections.Generic;

namespace DalveLix.Droid.Services
{
    public class ProgressDialogManager : IProgressDialog
    {
        /// <summary>
        /// Only the most recently shown dialog is held, so a second Show replaces the reference to
        /// the first.
        /// </summary>
        ProgressDialog _progress;

        public void ShowProgressDialog(Context context, string message, bool isCancelable = false)
        {
        
            // The context must be an Activity, or the cast throws InvalidCastException.
            var activity = (Activity)context;

            // Showing on a finishing activity is skipped, and _progress keeps its previous value.
            if (activity.IsFinishing)
            {
                return;
            }


            // The true argument makes the dialog indeterminate.
            _progress = ProgressDialog.Show(context, "", message, true, isCancelable);
            _progress.SetProgressStyle(ProgressDialogStyle.Spinner);
        }

        public void DismissProgressDialog()
        {
            if (_progress != null && _progress.IsShowing)
            {
                _progress.Dismiss();
            } 
        }

        public Dictionary<LoadingMessages, string> LoadingMessageList
        {
            get
            {
                // A new dictionary is built on every get.
                Dictionary<LoadingMessages, string> messages = new Dictionary<LoadingMessages, string>();

                messages.Add(LoadingMessages.Menu, "Caricamento del menu...");
                messages.Add(LoadingMessages.Order, "Invio dell'ordine...");
                messages.Add(LoadingMessages.Registration, "Invio richiesta di registrazione...");
                messages.Add(LoadingMessages.Login, "Invio richiesta di Login...");
                messages.Add(LoadingMessages.AccountInfo, "Invio richiesta di aggiornamento...");

                return messages;
            }
        }
    }
}
