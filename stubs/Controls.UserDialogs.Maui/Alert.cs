// Stand-in for Controls.UserDialogs.Maui: an alert shown by UserDialogs.AlertAsync, open until dismissed.
namespace Controls.UserDialogs.Maui;

public class Alert
{
    readonly UserDialogs owner;
    readonly TaskCompletionSource dismissed = new();

    internal Alert(UserDialogs owner, string message, string title, string okText)
    {
        this.owner = owner;
        Message = message;
        Title = title;
        OkText = okText;
    }

    public string Message { get; }

    public string Title { get; }

    public string OkText { get; }

    internal Task Dismissed => dismissed.Task;

    /// <summary>Closes the alert, as tapping its button does, and completes its AlertAsync.</summary>
    public void Dismiss()
    {
        if (dismissed.Task.IsCompleted)
            return;
        owner.Remove(this);
        dismissed.SetResult();
    }
}
