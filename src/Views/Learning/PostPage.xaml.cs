/*
 * Code-behind for a post page that pins scrolling to the top for some users and disposes its audio
 * view when the page is disposed.
 */
using CommunityToolkit.Maui.Views;
using velvivan.ViewModels.Learning;

namespace velvivan.Views.Learning;

public partial class PostPage : ContentPage, IDisposable
{
    public PostPage() => InitializeComponent();
    
    private async void OnScrolled(object sender, ScrolledEventArgs e)
    {
        // Only when the user is neither premium nor couple dating and CardInstanceGuid is null
        // does each scroll jump back to the top, without animation.
        if (BindingContext is PostPageViewModel { User.IsPremium: false, User.IsCoupleDating: false, CardInstanceGuid: null })
            await ScrollView.ScrollToAsync(0, 0, false);
    }
    
    public void Dispose()
    {
        // The null-conditional skips disposal when AudioTemplateView is null.
        AudioTemplateView?.Dispose();
    }
}
