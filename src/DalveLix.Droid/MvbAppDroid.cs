/*
 * Supplies the Android implementations for the shared container through the
 * RegisterSpecificService hook of MvbApp.
 */
using DryIoc;
using DalveLix.Droid.Services;
using DalveLix.ModelBinders;
using DalveLix.Repository;
using DalveLix.Services;
using DalveLix.Services.Facebook;

namespace DalveLix.Droid
{
    public class MvbAppDroid : MvbApp
    {
        protected override void RegisterSpecificService(Container container)
        {
            container.Register<ISqlite, DroidSqlite>();
            container.Register<INotification, SnackBarNotificator>();
            // Singleton registrations return one instance on every Resolve, so every activity that
            // resolves these services works with the same object; the two registrations above use
            // DryIoc's default transient reuse and give a new instance each time.
            container.Register<IFacebookManager, FacebookManagerDroid>(Reuse.Singleton);
            container.Register<IProgressDialog, ProgressDialogManager>(Reuse.Singleton);
            container.Register<ISpecificOrderType, DroidOrdertype>(Reuse.Singleton);
        }
    }
}
