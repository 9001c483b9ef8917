namespace velvivan.Providers;

/// <summary>
/// Sets the number on the app icon for one family of Android launchers (Android-only).
/// </summary>
public interface IBadgeProvider
{
    void SetCount(int count);
}
