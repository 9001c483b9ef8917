using FFImageLoading.Transformations;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Platform;
using Plugin.InAppBilling;
using System.Collections.Immutable;
using System.Timers;
using Timer = System.Timers.Timer;

namespace velvivan.Views.Purchases;

public partial class SubscriptionPackPage
{
    public SubscriptionPackPage()
    {
        // The product cards are added by GenerateLayout once the view model has its list.
        InitializeComponent();
    }

    /// <summary>
    /// Has no fields or members, and being private, only SubscriptionPackPage can create it.
    /// </summary>
    private sealed class dc
    {
        /// <summary>
        /// Does nothing; the implicit parameterless constructor would behave the same.
        /// </summary>
        public dc()
        {
        }
    }
}
