// Stand-in for FFImageLoading's ITransformation and the two transformations the app applies (circle crop, grayscale).
namespace FFImageLoading.Work
{
    public interface ITransformation
    {
        string Key { get; }
    }
}

namespace FFImageLoading.Transformations
{
    using FFImageLoading.Work;

    public class CircleTransformation : ITransformation
    {
        public string Key => "CircleTransformation";
    }

    public class GrayscaleTransformation : ITransformation
    {
        public string Key => "GrayscaleTransformation";
    }
}
