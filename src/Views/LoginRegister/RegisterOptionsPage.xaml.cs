/*
 * Code-behind whose constructor only builds the UI declared in the paired XAML markup.
 */
namespace velvivan.Views.LoginRegister;

public partial class RegisterOptionsPage
{
    public RegisterOptionsPage()
    {
        InitializeComponent();
    }
}
