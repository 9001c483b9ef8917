#if ANDROID
using AndroidX.AppCompat.Widget;
using AndroidX.Lifecycle;
using MediaManager.Forms.Platforms.Android;
using static Android.Provider.Contacts;
#endif
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Core;
using Controls.UserDialogs.Maui;
using CountryData.Standard;
using FFImageLoading.Maui;
using MediaManager;
using Microsoft.Maui.Controls.Compatibility.Hosting;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Hosting;
using Prism.DryIoc;
using Prism.Ioc;
using UraniumUI;
using velvivan.Libraries.Session;
using velvivan.Models;
using velvivan.ViewModels;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using SkiaSharp.Views.Maui.Controls.Hosting;
using velvivan.Constants;
using velvivan.Views;

namespace velvivan
{
    public static class MauiProgram
    {
        /// <summary>
        /// Builds the app: Prism opens the window at the start page, the plug-ins register their
        /// controls and services, and AppCenter starts before anything can report to it.
        /// </summary>
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder
                .UseMauiApp<App>()
                .UsePrism(PrismStartup.Configure)
                .UseMauiCommunityToolkit()
                .UseMauiCommunityToolkitMediaElement()
                .UseMauiCompatibility()
                .UseUraniumUI()
                .UseUraniumUIMaterial()
                .UseFFImageLoading()
                .UseSkiaSharp()
                .UseUserDialogs()
                .UseCustomShapes()
                .UseFirebaseServices();
#if ANDROID
            AllowMultiLineTruncation();
#endif
            AppCenter.Start("android=" + AppConstants.AndroidAppCenter, typeof(Analytics), typeof(Crashes));

            return builder.Build();
        }

#if ANDROID
        static void AllowMultiLineTruncation()
        {
            // Runs after the default label mapping, so the max line count set here is not
            // overwritten by it.
            void UpdateMaxLines(ILabelHandler handler, ILabel label)
            {
                var platformTextView = handler.PlatformView;
                // Only labels truncated at the end get MaxLines applied; other line break modes
                // keep their existing line limit.
                if (label is Label mauiLabel && platformTextView.Ellipsize == Android.Text.TextUtils.TruncateAt.End)
                {
                    platformTextView.SetMaxLines(mauiLabel.MaxLines);
                }
            }

            // Both properties are mapped because changing either one can switch whether multi-line
            // truncation applies.
            LabelHandler.Mapper.AppendToMapping("LineBreakMode", UpdateMaxLines);
            LabelHandler.Mapper.AppendToMapping("MaxLines", UpdateMaxLines);
        }
#endif

        static MauiAppBuilder UseFirebaseServices(this MauiAppBuilder builder) => FirebaseServices.RegisterFirebaseServices(builder);
    }
}
