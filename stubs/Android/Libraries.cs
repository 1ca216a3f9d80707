// Stand-in for FFImageLoading, Calligraphy and Plugin.CurrentActivity.
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.StandIn;
using FFImageLoading.Views;
using FFImageLoading.Work;

namespace FFImageLoading
{
    public class ImageService
    {
        public static ImageService Instance { get; } = new ImageService();

        public TaskParameter LoadUrl(string url, TimeSpan? cacheDuration = null) => new TaskParameter(url);

        public TaskParameter LoadCompiledResource(string resourceName) => new TaskParameter(resourceName);
    }

    public static class TaskParameterPlatformExtensions
    {
        /// <summary>
        /// Only the url or resource name is stored in Source; nothing is downloaded or decoded,
        /// unlike FFImageLoading.
        /// </summary>
        public static void Into(this TaskParameter parameters, ImageViewAsync imageView) => imageView.Source = parameters.Source;

        public static Task IntoAsync(this TaskParameter parameters, ImageViewAsync imageView)
        {
            parameters.Into(imageView);
            return Task.CompletedTask;
        }
    }
}

namespace FFImageLoading.Work
{
    public interface ITransformation
    {
    }

    public class TaskParameter
    {
        internal readonly string Source;

        internal TaskParameter(string source)
        {
            Source = source;
        }

        /// <summary>
        /// The transformation is ignored here, so no circle crop is ever applied.
        /// </summary>
        public TaskParameter Transform(ITransformation transformation) => this;
    }
}

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : ITransformation
    {
    }
}

namespace FFImageLoading.Views
{
    public class ImageViewAsync : Android.Widget.ImageView
    {
        public ImageViewAsync(Context context)
            : base(context)
        {
        }
    }
}

namespace Calligraphy
{
    public static class CalligraphyContextWrapper
    {
        public static Context Wrap(Context @base) => @base;
    }
}

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; }

        void Init(Application application);
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();

        private class CurrentActivityImplementation : ICurrentActivity
        {
            public Activity Activity => Device.Activity;

            public void Init(Application application)
            {
            }
        }
    }
}
