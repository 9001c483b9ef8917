// Stand-in for the Android build's generated resource-id class: the ids the app's portable files name.
// The app ships each resource as an embedded resource named "<type>/<name>.<ext>" (here "xml/remote_config_defaults.xml").
namespace _Microsoft.Android.Resource.Designer;

public class ResourceConstant
{
    public class Xml
    {
        public const int remote_config_defaults = 0x7F150000;
    }
}
