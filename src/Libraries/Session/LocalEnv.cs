using velvivan.Libraries.Cache;
using velvivan.Libraries.Environment;
using velvivan.Libraries.Session.SessionModels;
using velvivan.Models.Product;
using DynamicLinkParameters = velvivan.Libraries.Services.DynamicLink.DynamicLinkParameters;

namespace velvivan.Libraries.Session;

/// <summary>
/// The app's process-wide state: the logger (from Env), the session, the shared cache and what a
/// deep link or the paywall left behind.
/// </summary>
public class LocalEnv : Env
{
    public static new LocalEnv Instance { get; } = new LocalEnv();

    private UserSession currentSession;

    /// <summary>
    /// Created on first use, because it reads the stored session from the Preferences, which the
    /// platform installs at start-up.
    /// </summary>
    public UserSession CurrentSession => currentSession ??= new UserSession();

    public CacheManager CacheManager { get; } = new CacheManager();

    public DynamicLinkParameters DynamicLinkParameters { get; set; }

    public string InvitationCode { get; set; }

    public bool IsFreeTrial { get; set; }

    public List<ProductModel> PackSubscriptions { get; set; }
}
