/*
 * Declares a service that shows and dismisses a progress dialog within a given Android Context.
 */
namespace DalveLix.Droid.Services
{
    using System.Collections.Generic;

    using Android.Content;

    public interface IProgressDialog
    {
        void ShowProgressDialog(Context context, string message, bool isCancelable = false);

        void DismissProgressDialog();

        /// <summary>
        /// Looks up dialog text by LoadingMessages key.
        /// </summary>
        Dictionary<LoadingMessages, string> LoadingMessageList { get; }
    }
}
