/*
 * Runs a Facebook login on Android and turns the result into a FacebookUser for the shared code.
 * Login stores the caller's callback and starts the SDK login. The SDK answers through OnSuccess,
 * OnCancel or OnError, because the constructor registers this object with LoginManager. On success
 * a Graph "me" request is sent with this object as its callback, and OnCompleted parses the
 * returned JSON and invokes the stored callback.
 */
using Android.OS;
using DalveLix.Services.Facebook;
using DalveLix.Services.Facebook.Model;
using Org.Json;
using System;
using System.Collections.Generic;
using Xamarin.Facebook;
using Xamarin.Facebook.Login;
using static Plugin.CurrentActivity.CrossCurrentActivity;

namespace DalveLix.Droid.Services
{
    public class FacebookManagerDroid: Java.Lang.Object, IFacebookManager, IFacebookCallback, GraphRequest.IGraphJSONObjectCallback
    {
        /// <summary>
        /// Set by Login. Cancel, error and server-error paths invoke it with a null user; only
        /// OnCompleted's success path passes a user.
        /// </summary>
        public Action<FacebookUser, FacebookResult> OnLoginComplete;

        public ICallbackManager CallbackManager;

        public FacebookManagerDroid()
        {
            CallbackManager = CallbackManagerFactory.Create();
            // Registering this instance is what routes login outcomes to OnSuccess, OnCancel and
            // OnError.
            Xamarin.Facebook.Login.LoginManager.Instance.RegisterCallback(CallbackManager, this);
        }

        public void Login(Action<FacebookUser, FacebookResult> onLoginComplete)
        {
            OnLoginComplete = onLoginComplete;
            // NativeWithFallback tries the native Facebook app first and falls back to a web
            // dialog.
            LoginManager.Instance.SetLoginBehavior(LoginBehavior.NativeWithFallback);
            // Current.Activity must be a live activity when Login is called.
            LoginManager.Instance.LogInWithReadPermissions(Current.Activity, new List<string> { "public_profile", "email" });
        }

        public void Logout()
        {
            LoginManager.Instance.LogOut();
        }

        // FB return callbacks

        public void OnSuccess(Java.Lang.Object result)
        {
            // result is the result of login action
            if (result is LoginResult loginResult)
            {
                // Results that are not a LoginResult invoke no callback. Passing this as the
                // callback routes the response to OnCompleted.
                GraphRequest request = GraphRequest.NewMeRequest(loginResult.AccessToken, this);
                Bundle parameter = new Bundle();
                // The picture URL comes back nested under picture.data.url, which OnCompleted
                // unwraps.
                parameter.PutString("fields", "id, first_name, email, last_name, picture.width(500).height(500)");
                request.Parameters = parameter;
                // Returns at once; OnCompleted runs when the response arrives.
                request.ExecuteAsync();
            }
        }

        public void OnCancel()
        {
            OnLoginComplete?.Invoke(null, FacebookResult.Canceled);
            
        }

        public void OnError(FacebookException error)
        {
            OnLoginComplete?.Invoke(null, FacebookResult.Error);
        }

        public void OnCompleted(JSONObject jsonObject, GraphResponse response)
        {
            // A failed request or an empty body is reported as ServerError with no user.
            if (response.Error != null || jsonObject == null)
            {
                OnLoginComplete?.Invoke(null, FacebookResult.ServerError);
                return;
            }

            // Fields start empty, so a key missing from the response yields "" rather than null.
            string id = string.Empty;
            string firstName = string.Empty;
            string email = string.Empty;
            string lastName = string.Empty;
            string pictureUri = string.Empty;

            if (jsonObject.Has("id"))
            {
                id = jsonObject.GetString("id");
            }

            if (jsonObject.Has("first_name"))
            {
                firstName = jsonObject.GetString("first_name");
            }

            if (jsonObject.Has("email"))
            {
                email = jsonObject.GetString("email");
            }

            if (jsonObject.Has("last_name"))
            {
                lastName = jsonObject.GetString("last_name");
            }

            if (jsonObject.Has("picture"))
            {
                var pictureData = jsonObject.GetJSONObject("picture");

                if (pictureData.Has("data"))
                {
                    var data = pictureData.GetJSONObject("data");

                    if (data.Has("url"))
                    {
                        pictureUri = data.GetString("url");
                    }
                }

            }

            // The token is read from AccessToken.CurrentAccessToken rather than from the
            // LoginResult.
            OnLoginComplete?.Invoke(new FacebookUser (id, AccessToken.CurrentAccessToken.Token, firstName, lastName, email, pictureUri), FacebookResult.Done);
        }
    }
}
