namespace velvivan.Views.Learning;

public partial class SavedPostsPage : ContentPage
{
    public SavedPostsPage()
    {
        // Builds the XAML; the posts reach their commands through the SavedPosts name.
        InitializeComponent();
    }
}
