using CommunityToolkit.Maui.Views;

namespace velvivan.Views.Dialogs
{
    /// <summary>
    /// Spinner shown over the page while PopupService runs a long task; the user can't dismiss it,
    /// PopupService closes it when the task ends.
    /// </summary>
    public partial class LoadingPopup : Popup
    {
        public LoadingPopup()
        {
            InitializeComponent();
        }
    }
}
