using Microsoft.Maui.Controls;

namespace velvivan.Resources.Styles
{
    /// <summary>
    /// Image sources of the app's bundled images, for code that sets an ImageSource directly.
    /// </summary>
    public static class ImageSourceExtension
    {
        public static ImageSource Get(string fileName)
        {
            return ImageSource.FromFile(fileName);
        }
    }
}
