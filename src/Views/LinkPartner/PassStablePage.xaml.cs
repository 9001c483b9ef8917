/*
 * MAUI page code-behind whose constructor builds the page from its XAML markup.
 */
using Microsoft.Maui.Controls;

namespace velvivan.Views.LinkPartner
{
  public partial class PassStablePage : ContentPage
  {
    public PassStablePage()
    {
      InitializeComponent();
    }
  }
}
