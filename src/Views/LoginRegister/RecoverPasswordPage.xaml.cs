/*
 * Page code-behind whose constructor only loads the layout declared in its XAML.
 */
using UraniumUI.Material.Controls;
using velvivan.ViewModels.LoginRegister;

namespace velvivan.Views.LoginRegister;

public partial class RecoverPasswordPage : ContentPage
{
  public RecoverPasswordPage()
  {
    InitializeComponent();
  }
}
