/*
 * Base class for the binders: it keeps the notification service for subclasses and exposes a
 * bindable IsBusy flag that subclasses raise around long operations.
 */
using DalveLix.Services;
using DalveLix.Common.Cache;
using Mvb.Core.Base;

namespace DalveLix.ModelBinders.Binders
{
    public class ModelBinderBase : MvbBase
    {
        private bool _isBusy;

        public ModelBinderBase(INotification notification)
        {
            Notificator = notification;
          }

        protected INotification Notificator { get; private set; }

        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value); }
        }
    }
}
