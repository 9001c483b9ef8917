// Stand-in for UraniumUI.Material's TextFieldPasswordShowHideAttachment: a button in a TextField that shows or hides the password.
namespace UraniumUI.Material.Controls;

public class TextFieldPasswordShowHideAttachment : Button
{
    public TextFieldPasswordShowHideAttachment()
    {
        Text = "Show";
        Command = new Command(() =>
        {
            var field = Parent;
            while (field is not TextField)
                field = field.Parent;
            var textField = (TextField)field;
            textField.IsPassword = !textField.IsPassword;
            Text = textField.IsPassword ? "Show" : "Hide";
        });
    }
}
