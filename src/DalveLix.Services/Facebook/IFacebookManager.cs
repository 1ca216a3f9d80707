/*
 * Facebook sign-in contract whose login reports a user and result through a callback.
 */
using System;
using DalveLix.Services.Facebook.Model;


namespace DalveLix.Services.Facebook
{
    public interface IFacebookManager
    {
        void Login(Action<FacebookUser, FacebookResult> onLoginComplete);

        void Logout();
    }
}
