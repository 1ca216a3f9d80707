/*
 * Keys naming which loading message a progress dialog should show.
 */
namespace DalveLix.Droid.Services
{
    public enum LoadingMessages
    {
        Menu,
        Order,
        Registration,
        Login,
        AccountInfo
    }
}
