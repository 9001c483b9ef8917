using velvivan.Views.Base;

namespace velvivan.Views.LinkPartner;

public partial class LinkPartnerPage : PageBase
{
    public LinkPartnerPage()
    {
        // Builds the XAML; the couple-state items reach their command through the LinkPartner name.
        InitializeComponent();
    }
}
