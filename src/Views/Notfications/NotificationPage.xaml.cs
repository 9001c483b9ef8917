/*
 * Code-behind for a MAUI page whose constructor only builds its XAML-declared layout.
 */
using velvivan.Models.Notification;
using velvivan.ViewModels.Notifications;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using Prism.Navigation;

namespace velvivan.Views.Notfications;

public partial class NotificationPage : ContentPage
{
    public NotificationPage()
    {
        // Named controls from the markup stay null until this runs.
        InitializeComponent();
    }
}
