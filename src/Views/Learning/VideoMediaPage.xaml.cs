/*
 * Code-behind that relays media player events to matching commands on the page's view model, so
 * the handling of playback events lives in the view model rather than here.
 */
using velvivan.ViewModels.Learning;

namespace velvivan.Views.Learning;

public partial class VideoMediaPage : ContentPage
{
    public VideoMediaPage()
    {
        InitializeComponent();
    }

    private void OnMediaOpened(object sender, EventArgs e)
    {
        // The binding context is checked on every event, so if it is null or another type, the
        // event is silently dropped.
        if (BindingContext is VideoMediaPageViewModel viewModel)
        {
            viewModel.MediaOpenedCommand.Execute();
        }
    }

    private void OnMediaFailed(object sender, EventArgs e)
    {
        if (BindingContext is VideoMediaPageViewModel viewModel)
        {
            viewModel.MediaFailedCommand.Execute();
        }
    }

    private void OnMediaEnded(object sender, EventArgs e)
    {
        if (BindingContext is VideoMediaPageViewModel viewModel)
        {
            viewModel.MediaEndedCommand.Execute();
        }
    }

    private void OnSeekCompleted(object sender, EventArgs e)
    {
        if (BindingContext is VideoMediaPageViewModel viewModel)
        {
            viewModel.SeekCompletedCommand.Execute();
        }
    }
}
