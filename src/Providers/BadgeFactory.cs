namespace velvivan.Providers;

/// <summary>
/// The badge providers by launcher package, registered by MainApplication (Android-only).
/// </summary>
public static class BadgeFactory
{
    private static readonly Dictionary<string, IBadgeProvider> Providers = new();

    public static void SetBadgeProvider(string launcherPackage, IBadgeProvider provider) => Providers[launcherPackage] = provider;

    /// <summary>
    /// The provider for the device's launcher package, or null when it needs none.
    /// </summary>
    public static IBadgeProvider GetBadgeProvider(string launcherPackage) => Providers.GetValueOrDefault(launcherPackage);
}
