using AndroidX.AppCompat.Widget;
using AndroidX.Lifecycle;
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Core;
using CountryData.Standard;
using FFImageLoading.Maui;
using MediaManager;
using MediaManager.Forms.Platforms.Android;
using Microsoft.Maui.Controls.Compatibility.Hosting;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Hosting;
using Prism.DryIoc;
using Prism.Ioc;
using UraniumUI;
using velvivan.Libraries.Session;
using velvivan.Models;
using velvivan.ViewModels;
using velvivan.ViewModels.Abstractions;
using velvivan.Views;
using static Android.Provider.Contacts;

namespace velvivan
{
    public static class MauiProgram
    {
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

        static MauiAppBuilder UseFirebaseServices(this MauiAppBuilder builder) => FirebaseServices.RegisterFirebaseServices(builder);
    }
}
