/*
 * The Android application class. On startup it constructs MvbAppDroid, keeping no reference to the
 * instance, and then initializes the current-activity plugin. The IntPtr constructor is the one
 * the Xamarin.Android runtime uses to create the object.
 */
using System;
using Android.App;
using Android.Runtime;
using Plugin.CurrentActivity;

namespace DalveLix.Droid
{
    [Application]
    public class MainApplication : Application
    {
        public MainApplication(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public MainActivity MainActivity { get; set; }

        public override void OnCreate()
        {
            base.OnCreate();
            new MvbAppDroid();
            CrossCurrentActivity.Current.Init(this);
        }
    }
}
