/*
 * Names five pages with string constants whose values repeat their own field names, so each equals
 * nameof of its field.
 */
namespace velvivan.Constants
{
    public class PageTypeConst
    {
        public const string HomeCardPage = "HomeCardPage";

        public const string JourneyPage = "JourneyPage";
        
        public const string DiscoveryPage = "DiscoveryPage";
        
        public const string MePage = "MePage";
        
        public const string UsPage = "UsPage";

    }
}
