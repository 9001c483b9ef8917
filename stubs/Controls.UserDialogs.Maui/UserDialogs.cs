// Stand-in for Controls.UserDialogs.Maui.UserDialogs: the loading indicator and alerts; what is shown is kept here for the host to display and dismiss.
namespace Controls.UserDialogs.Maui;

public class UserDialogs
{
    readonly List<Alert> alerts = new();

    public static UserDialogs Instance { get; } = new();

    /// <summary>Raised whenever the loading indicator or the alerts shown change.</summary>
    public event EventHandler Changed;

    public bool IsLoading { get; private set; }

    public string LoadingTitle { get; private set; }

    /// <summary>The topmost alert shown, or null; the host dismisses it with <see cref="Alert.Dismiss"/>.</summary>
    public Alert CurrentAlert => alerts.LastOrDefault();

    public void ShowLoading(string title = null)
    {
        IsLoading = true;
        LoadingTitle = title;
        Changed?.Invoke(this, EventArgs.Empty);
    }

    public void HideHud()
    {
        IsLoading = false;
        LoadingTitle = null;
        Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Shows an alert; the task completes when it is dismissed.</summary>
    public Task AlertAsync(string message, string title = null, string okText = null)
    {
        var alert = new Alert(this, message, title, okText);
        alerts.Add(alert);
        Changed?.Invoke(this, EventArgs.Empty);
        return alert.Dismissed;
    }

    internal void Remove(Alert alert)
    {
        alerts.Remove(alert);
        Changed?.Invoke(this, EventArgs.Empty);
    }
}
