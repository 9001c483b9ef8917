// Stand-in for UraniumUI.Material's StyleResource: the dictionary holding the library's base styles, with the app's dictionaries it is based on and overridden by.
using UraniumUI.Material.Controls;

namespace UraniumUI.Material.Resources;

public class StyleResource : ResourceDictionary
{
    public StyleResource()
    {
        Add("UraniumUI.Material.Controls.ButtonView.Base", new Style(typeof(ButtonView)) { ApplyToDerivedTypes = true });
    }

    public ResourceDictionary BasedOn { get; set; }

    public ResourceDictionary ColorsOverride { get; set; }

    public ResourceDictionary Overrides { get; set; }
}
