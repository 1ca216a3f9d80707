// Stand-in for Xamarin.Facebook's sign-in: logs in the Facebook account kept in facebook-account.json and answers the Graph "me" request from it, with an error while the device's network is off.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Org.Json;
using Plugin.Connectivity;
using Xamarin.Facebook.Login;

namespace Xamarin.Facebook
{
    /// <summary>
    /// LogInWithReadPermissions starts FacebookActivity under the login request code. That activity
    /// loads the account file into CurrentAccessToken and returns Ok. The callback that
    /// RegisterCallback stored under that code then turns the result code into OnSuccess, OnCancel
    /// or OnError.
    /// </summary>
    public static class FacebookSdk
    {
        internal const int LoginRequestCode = 64206;

        /// <summary>
        /// Does nothing here, while the Facebook SDK's SdkInitialize sets the SDK up for the
        /// application.
        /// </summary>
        public static void SdkInitialize(Context applicationContext)
        {
        }

        public static bool IsFacebookRequestCode(int requestCode) => requestCode >= LoginRequestCode && requestCode < LoginRequestCode + 100;
    }

    public interface ICallbackManager
    {
        bool OnActivityResult(int requestCode, int resultCode, Intent data);
    }

    public static class CallbackManagerFactory
    {
        public static ICallbackManager Create() => new CallbackManager();
    }

    internal class CallbackManager : Java.Lang.Object, ICallbackManager
    {
        internal readonly Dictionary<int, Action<int>> Callbacks = new Dictionary<int, Action<int>>();

        public bool OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            if (!Callbacks.TryGetValue(requestCode, out var callback))
                return false;
            callback(resultCode);
            return true;
        }
    }

    public interface IFacebookCallback
    {
        void OnSuccess(Java.Lang.Object result);

        void OnCancel();

        void OnError(FacebookException error);
    }

    public class FacebookException : Exception
    {
        public FacebookException(string message)
            : base(message)
        {
        }
    }

    public class AccessToken : Java.Lang.Object
    {
        internal readonly JsonObject Account;

        internal AccessToken(JsonObject account)
        {
            Account = account;
        }

        public static AccessToken CurrentAccessToken { get; set; }

        public string Token => (string)Account["token"];
    }

    public class GraphResponse : Java.Lang.Object
    {
        public FacebookRequestError Error { get; internal set; }
    }

    public class FacebookRequestError : Java.Lang.Object
    {
    }

    public class GraphRequest : Java.Lang.Object
    {
        private readonly AccessToken _accessToken;
        private readonly IGraphJSONObjectCallback _callback;

        private GraphRequest(AccessToken accessToken, IGraphJSONObjectCallback callback)
        {
            _accessToken = accessToken;
            _callback = callback;
        }

        public interface IGraphJSONObjectCallback
        {
            void OnCompleted(JSONObject @object, GraphResponse response);
        }

        public Bundle Parameters { get; set; } = new Bundle();

        public static GraphRequest NewMeRequest(AccessToken accessToken, IGraphJSONObjectCallback callback) => new GraphRequest(accessToken, callback);

        public void ExecuteAsync()
        {
            var ui = SynchronizationContext.Current;
            var fields = (Parameters.GetString("fields") ?? "id,name").Split(',').Select(field => field.Trim().Split('.', '{')[0]);
            Task.Run(() =>
            {
                var me = new JsonObject();
                foreach (var field in fields.Where(_accessToken.Account.ContainsKey))
                    me[field] = _accessToken.Account[field].DeepClone();
                var online = CrossConnectivity.Current.IsConnected;
                var json = online ? new JSONObject(me.ToJsonString()) : null;
                var response = new GraphResponse { Error = online ? null : new FacebookRequestError() };
                if (ui == null)
                    _callback.OnCompleted(json, response);
                else
                    ui.Post(_ => _callback.OnCompleted(json, response), null);
            });
        }
    }

    [Activity]
    public class FacebookActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var account = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "facebook-account.json"))).AsObject();
            AccessToken.CurrentAccessToken = new AccessToken(account);
            SetResult(Result.Ok);
            Finish();
        }
    }
}

namespace Xamarin.Facebook.Login
{
    public enum LoginBehavior
    {
        NativeWithFallback
    }

    public class LoginResult : Java.Lang.Object
    {
        internal LoginResult(AccessToken accessToken)
        {
            AccessToken = accessToken;
        }

        public AccessToken AccessToken { get; }
    }

    public class LoginManager : Java.Lang.Object
    {
        public static LoginManager Instance { get; } = new LoginManager();

        public void RegisterCallback(ICallbackManager callbackManager, IFacebookCallback callback)
        {
            ((CallbackManager)callbackManager).Callbacks[FacebookSdk.LoginRequestCode] = resultCode =>
            {
                if (resultCode == (int)Result.Ok && AccessToken.CurrentAccessToken != null)
                    callback.OnSuccess(new LoginResult(AccessToken.CurrentAccessToken));
                else if (resultCode == (int)Result.Canceled)
                    callback.OnCancel();
                else
                    callback.OnError(new FacebookException("Accesso con Facebook non riuscito"));
            };
        }

        /// <summary>
        /// Ignores the behavior, which the Facebook SDK's LoginManager uses to choose how the login
        /// is shown.
        /// </summary>
        public void SetLoginBehavior(LoginBehavior loginBehavior)
        {
        }

        /// <summary>
        /// The permissions are ignored here, while the Facebook SDK asks the user to grant them.
        /// </summary>
        public void LogInWithReadPermissions(Activity activity, IList<string> permissions) =>
            activity.StartActivityForResult(new Intent(activity, typeof(FacebookActivity)), FacebookSdk.LoginRequestCode);

        public void LogOut() => AccessToken.CurrentAccessToken = null;
    }
}
