/*
 * Manages the signed-in user as a cached item keyed by session id, and wraps the account REST
 * calls around it: login, logout, registration, profile and avatar updates, partner linking,
 * password recovery, account deletion and push-device registration. Reads go through the base
 * class's GetData, with FetchData loading the user from the auth-user endpoint and copying it onto
 * the current session. Updates go through UpdateDataAndInvalidateCache, which ends in the
 * UpdateData override here. Login clears the cached user, stores the new token and user id on the
 * session through Authenticate, and then reads the user. Many public methods log failures and
 * return null, false or an empty string instead of throwing, while RegisterUser, GetForLogin and
 * Login with rethrow let errors reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using velvivan.Constants;
using velvivan.Constants.Enums;
using velvivan.Libraries.Cache;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Log;
using velvivan.Libraries.Network;
using velvivan.Libraries.Session;
using static velvivan.Libraries.Network.RestUtils;

namespace velvivan.Models.User;

public class UserCacheController : CacheItemController<UserModel>, IUserSource
{
    public UserCacheController() : base(900)
    {
    }

    /// <summary>
    /// The key includes the session id, so each session reads and writes its own entry; for
    /// example, session id 42 gives "CachedUser42".
    /// </summary>
    protected override string Key => "CachedUser" + LocalEnv.Instance.CurrentSession.Id;
    /// <summary>
    /// Loads the current user from the auth-user endpoint and also stores it on
    /// CurrentSession.User, where UpdateData reads the id it patches. Every failure path returns
    /// null rather than throwing: a missing token, a BadRequestException, a
    /// CacheEntryNotCasteableException or any other exception, and only the last is reported to
    /// Crashes.
    /// </summary>
    protected override UserModel FetchData()
    {
        try
        {
            // A null or empty token skips the request, and the BadRequestException thrown here is
            // caught below, so the method returns null.
            if (string.IsNullOrEmpty(LocalEnv.Instance.CurrentSession.Token))
            {
                LocalEnv.Instance.Log.Info("You are trying to get the user with id -1.");
                throw new BadRequestException("");
            }

            var user = RestUtils.GetItem<UserModel>(RestApi.CreateClient(), UrlConstants.AUTH_USER_URL);
            // Keeps the session's user in step with the fetched value, because UpdateData builds
            // its URL from CurrentSession.User.Id.
            LocalEnv.Instance.CurrentSession.User = user;

            return user;
        }
        catch (BadRequestException ex)
        {
            LocalEnv.Instance.Log.Error("Exception in UserCacheController.FetchData: " + ex.Message);
            return null;
        }
        catch (CacheEntryNotCasteableException ex)
        {
            // This case is logged at Info level and is not sent to Crashes.
            LocalEnv.Instance.Log.Info("Exception in UserCacheController.FetchData: " + ex.Message);
            return null;
        }
        catch (Exception exception)
        {
            Crashes.TrackError(exception);
            LocalEnv.Instance.Log.Error("Exception in UserCacheController.FetchData: " + exception.Message);
            return null;
        }
    }

    /// <summary>
    /// Sends a partial update for the current user. Does nothing when no user is loaded on the
    /// session, and rethrows failures after logging.
    /// </summary>
    protected override void UpdateData(Dictionary<string, object> model)
    {
        try
        {
            if (LocalEnv.Instance.CurrentSession.User == null)
            {
                return;
            }

            // The session user's Id is formatted into AUTH_USER_URL, and the dictionary becomes
            // the PATCH body.
            RestUtils.Patch<UserModel>(RestApi.CreateClient(), string.Format(UrlConstants.AUTH_USER_URL,
                LocalEnv.Instance.CurrentSession.User!.Id), model);
        }
        catch (BadRequestException ex)
        {
            LocalEnv.Instance.Log.Error("Exception in UserCacheController.UpdateData: " + ex.Message);
            // The error is rethrown after logging, so a failed update is never reported as
            // success; Updated and ChangeLanguage catch whatever reaches them.
            throw;
        }
        catch (Exception exception)
        {
            Crashes.TrackError(exception);
            LocalEnv.Instance.Log.Error("Exception in UserCacheController.UpdateData: " + exception.Message);
            throw;
        }
    }

    /// <summary>
    /// Reduces the culture name to its two-letter ISO code, so "es-ES" becomes "es", patches the
    /// user, and then reads the user again through GetData. An unknown or null culture name makes
    /// the CultureInfo constructor throw, which the general catch turns into null.
    /// </summary>
    public async Task<UserModel> ChangeLanguage(string language)
    {
        try
        {
            var info = new CultureInfo(language);
            var languages = new Dictionary<string, object>
            {
                { "language", info.TwoLetterISOLanguageName }
            };
            // Awaiting the update before the read keeps the order, so the second read starts only
            // after the patch call has returned.
            await Task.Run(() => { UpdateDataAndInvalidateCache(languages); });
            return await Task.Run(GetData);
        }
        catch (BadRequestException ex)
        {
            LocalEnv.Instance.Log.Error("Exception in UserCacheController.ChangeLanguage: " + ex.Message);
            return null;
        }
        catch (Exception exception)
        {
            Crashes.TrackError(exception);
            LocalEnv.Instance.Log.Error("Exception in UserCacheController.ChangeLanguage: " + exception.Message);
            return null;
        }
    }

    /// <summary>
    /// Registers this device's push token. When the user has no RegistrationId a new device record
    /// is posted; otherwise the record addressed by the old RegistrationId is patched with the new
    /// token. A null or empty token returns early after a warning, and exceptions inside the try
    /// are caught and logged, not rethrown.
    /// </summary>
    public async Task CreateOrUpdateNotification(string token, string deviceUniqueId, UserModel? user)
    {
        if (string.IsNullOrEmpty(token))
        {
            LocalEnv.Instance.Log.Warn(
                $"The user: {user} or the token: {token} is null.");
            return;
        }

        try
        {
            // Assumes user is non-null once a token exists; a null user throws here and is logged
            // by the catch below.
            var existingToken = user!.RegistrationId;
            if (existingToken == null)
            {
                await PostDevices(token, deviceUniqueId, user);
                return;
            }

            await PatchDevices(existingToken, token, deviceUniqueId, user);
        }
        catch (Exception exception)
        {
            Crashes.TrackError(exception);

            LocalEnv.Instance.Log.Error(
                $"Error with of the user {user?.Id} in CreateOrUpdateNotification: {exception}");
        }
    }

    /// <summary>
    /// Reads through the cache on a thread-pool thread and turns any exception into null, the same
    /// value FetchData returns when it fails.
    /// </summary>
    public async Task<UserModel> Get()
    {
        try
        {
            return await Task.Run(GetData);
        }
        catch (BadRequestException ex)
        {
            LocalEnv.Instance.Log.Error("Exception in UserCacheController.Get: " + ex.Message);
            return null;
        }
        catch (Exception exception)
        {
            Crashes.TrackError(exception);
            LocalEnv.Instance.Log.Error("Exception in UserCacheController.Get: " + exception.Message);
            return null;
        }
    }

    /// <summary>
    /// Performs the same read as Get but has no catch, so exceptions from GetData reach the caller.
    /// </summary>
    public async Task<UserModel> GetForLogin()
    {
        return await Task.Run(GetData);
    }
    /// <summary>
    /// The list is built anew on each call, so the labels are translated into the language current
    /// at that moment; ids run from 0 to 5 in display order.
    /// </summary>
    public IEnumerable<GenericModel> GetDiscoverVelvivan()
    {
        return new List<GenericModel>
        {
            new GenericModel { Id = 0, Value = Translate.Text("DiscoveryCouple") },
            new GenericModel { Id = 1, Value = Translate.Text("DiscoveryFamilyFriends") },
            new GenericModel { Id = 2, Value = Translate.Text("DiscoveryAdvertisement") },
            new GenericModel { Id = 3, Value = Translate.Text("DiscoveryWeb") },
            new GenericModel { Id = 4, Value = Translate.Text("DiscoveryVelvivanWebpage") },
            new GenericModel { Id = 5, Value = Translate.Text("DiscoveryOthers")  },
        };
    }
    /// <summary>
    /// Double quotes are trimmed from both ends of the response, so a body of "abc" with its quotes
    /// becomes abc. Any failure, including a null response that makes Trim throw, returns an empty
    /// string rather than null.
    /// </summary>
    public async Task<string?> GetDynamicLink()
    {
        try
        {
            var link = await RestUtils.GetString(RestApi.CreateClient(), UrlConstants.DYNAMIC_LINK);
            return link.Trim('"');
        }
        catch (BadRequestException ex)
        {
            LocalEnv.Instance.Log.Error("Exception in UserCacheController.GetDynamicLink: " + ex.Message);
            return string.Empty;
        }
        catch (Exception exception)
        {
            Crashes.TrackError(exception);
            LocalEnv.Instance.Log.Error("Exception in UserCacheController.GetDynamicLink: " + exception.Message);
            return string.Empty;
        }
    }

    /// <summary>
    /// Uses the same quote trimming and empty-string fallback as GetDynamicLink, against the
    /// invitation-code endpoint.
    /// </summary>
    public async Task<string?> GetInvitationCodeLink()
    {
        try
        {
            var link = await RestUtils.GetString(RestApi.CreateClient(), UrlConstants.INVITATION_CODE_LINK);
            return link.Trim('"');
        }
        catch (BadRequestException ex)
        {
            LocalEnv.Instance.Log.Error("Exception in UserCacheController.GetInvitationCodeLink: " + ex.Message);
            return string.Empty;
        }
        catch (Exception exception)
        {
            Crashes.TrackError(exception);
            LocalEnv.Instance.Log.Error("Exception in UserCacheController.GetInvitationCodeLink: " + exception.Message);
            return string.Empty;
        }
    }

    /// <summary>
    /// Uses the email as username, email and first name, and sends the password twice as password1
    /// and password2. The TokenResponse is discarded, so this call does not sign the user in.
    /// </summary>
    public async Task RegisterUser(string email, string password)
    {
        var user = new Dictionary<string, object>
        {
            { "username", email },
            { "email", email },
            { "password1", password },
            { "password2", password },
            { "first_name", email }
        };

        try
        {
            await RestUtils.Post<TokenResponse>(RestApi.CreateClient(), UrlConstants.AUTH_API_URL + "registration/", user);
        }
        catch (BadRequestException apiException)
        {
            // The server's error body is rethrown as indented JSON text so callers can show it; a
            // body that is not a JSON object makes JObject.Parse throw its own exception instead.
            throw new BadRequestException(JObject.Parse(apiException.ResponseBody).ToString());
        }
        catch (Exception exception)
        {
            var message = "Cannot register user: " + exception.StackTrace;
            LocalEnv.Instance.Log.Error(message);
            // The new exception's message carries the stack trace of the original failure, not its
            // message.
            throw new Exception(message);
        }
    }

    /// <summary>
    /// Returns true only when the post completes; any exception is logged and gives false.
    /// </summary>
    public async Task<bool> LinkPartner(string invitationCode, int coupleState)
    {
        try
        {
            var data = new Dictionary<string, object>
            {
                { "invitation_code", invitationCode},
                { "couple_state", coupleState},
            };
            
            await RestUtils.SimplePost(RestApi.CreateClient(), UrlConstants.LINK_COUPLE,
                data);

            return true;
        }
        catch (BadRequestException ex)
        {
            LocalEnv.Instance.Log.Error("Exception in UserCacheController.LinkPartner: " + ex.Message);
            return false;
        }
        catch (Exception exception)
        {
            Crashes.TrackError(exception);
            LocalEnv.Instance.Log.Error("Exception in UserCacheController.LinkPartner: " + exception.Message);
            return false;
        }
    }

    /// <summary>
    /// Invalidates the cached user before authenticating, so data from the previous account is not
    /// served after the credentials change. Authentication errors return false, or propagate when
    /// rethrow is true. On success GetData runs synchronously on the caller's thread and its result
    /// is not checked, so true is returned even if that read yields null.
    /// </summary>
    public async Task<bool> Login(string username, string password, bool rethrow = false)
    {
        Invalidate();
        try
        {
            await Authenticate(username, password);
        }
        catch
        {
            // A bare throw keeps the original exception and its stack trace.
            if (rethrow) throw;
            return false;
        }

        GetData();
        return true;
    }

    /// <summary>
    /// The session and all caches are cleared only after the server logout succeeds; if the request
    /// fails, local state stays signed in and the method returns false.
    /// </summary>
    public async Task<bool> Logout()
    {
        try
        {
            await RestUtils.SimplePost(RestApi.CreateClient(), UrlConstants.AUTH_API_URL + "logout/", null);
            LocalEnv.Instance.CurrentSession.Clear();
            LocalEnv.Instance.CacheManager.InvalidateAll();
            return true;
        }
        catch (BadRequestException ex)
        {
            LocalEnv.Instance.Log.Error("Exception in UserCacheController.LogoutUser: " + ex.Message);
            return false;
        }
        catch (Exception exception)
        {
            Crashes.TrackError(exception);
            LocalEnv.Instance.Log.Error("Exception in UserCacheController.LogoutUser: " + exception.Message);
            return false;
        }
    }
    
    /// <summary>
    /// Returns null on success and a translated message on failure: "InvalidEmail" for a
    /// BadRequestException and "ErrorInRequest" for any other error.
    /// </summary>
    public async Task<string> RecoverPasswordByEmail(string email)
    {
        var user = new Dictionary<string, object>
        {
            { "email", email }
        };
        
        try
        {
            await RestUtils.SimplePost(RestApi.CreateClient(), UrlConstants.RECOVER_PASSWORD_URL,
                user);
            return null;
        }
        catch (BadRequestException)
        {
            return Translate.Text("InvalidEmail");
        }
        catch (Exception ex)
        {
            LocalEnv.Instance.Log.Error("Error in RecoverPasswordByEmail: " + ex);
            return Translate.Text("ErrorInRequest");
        }
    }
    
    /// <summary>
    /// After the post succeeds, clears what Logout clears and also the stored invitation code. On
    /// any failure local state is left unchanged and false is returned; these errors are logged but
    /// not sent to Crashes.
    /// </summary>
    public async Task<bool> UnsubscribeFormAndDeleteAccount(Dictionary<string, object> data)
    {
        try
        {
            await RestUtils.SimplePost(RestApi.CreateClient(), UrlConstants.UNSUBSCRIBE_FORM,
                data);
            
            LocalEnv.Instance.CurrentSession.Clear();
            LocalEnv.Instance.CacheManager.InvalidateAll();
            LocalEnv.Instance.InvitationCode = null;

            return true;
        }
        catch (Exception e)
        {
            LocalEnv.Instance.Log.Error("There was an error in delete account, error: " + e.Message);
            return false;
        }
    }

    public async Task<bool> Updated(Dictionary<string, object> model)
    {
        try
        {
            // The patch and cache invalidation run on the thread pool, and true means they
            // finished without an exception.
            await Task.Run(() => { UpdateDataAndInvalidateCache(model); });
            return true;
        }
        catch (BadRequestException apiException)
        {
            LocalEnv.Instance.Log.Error("BadRequestException in UserCacheController Updated: " + apiException.Message);
            return false;
        }
        catch (Exception exception)
        {
            Crashes.TrackError(exception);
            LocalEnv.Instance.Log.Error("Exception in UserCacheController Updated: " + exception.Message);
            return false;
        }
    }

    public async Task<bool> UpdateUserAvatar(string photo, UserModel user)
    {
        try
        {
            var data = new Dictionary<string, string>
            {
                { "image", photo }
            };
            // A Custom avatar is patched at AVATARS_UPDATE formatted with its id. Any other avatar
            // type, or a null Avatar, posts a new avatar to AVATARS. In both cases the photo goes
            // in the second dictionary under "image".
            if (user.Avatar?.AvatarType == AvatarTypeEnum.Custom)
            {
                await RestUtils.Patch(RestApi.CreateClient(), string.Format(UrlConstants.AVATARS_UPDATE, user.Avatar.Id), new Dictionary<string, object>(), data);
            }
            else
            {
                await RestUtils.SimplePost(RestApi.CreateClient(), UrlConstants.AVATARS, null, data);
            }

            return true;
        }
        catch (BadRequestException apiException)
        {
            LocalEnv.Instance.Log.Error("Exception in UserCacheController.UpdateUserAvatar: " + apiException.Message);
            return false;
        }
        catch (Exception exception)
        {
            Crashes.TrackError(exception);
            LocalEnv.Instance.Log.Error("Exception in UserCacheController.UpdateUserAvatar: " + exception.Message);
            return false;
        }
    }


    /// <summary>
    /// Exposes the base class's protected Invalidate to callers outside the class hierarchy.
    /// </summary>
    public void InvalidateUser()
    {
        Invalidate();
    }
    /// <summary>
    /// Sends the credentials with the same value as both email and username. On success the session
    /// receives the key, or an empty string when the key is null, together with the user id. Server
    /// rejections are rethrown with the response body as indented JSON.
    /// </summary>
    private async Task Authenticate(string username, string password)
    {
        var data = new Dictionary<string, object>
        {
            ["email"] = username,
            ["username"] = username,
            ["password"] = password
        };
        // Clearing the token before the request means a failed login leaves the session with no
        // token, so FetchData returns null instead of loading the previous account.
        LocalEnv.Instance.CurrentSession.Token = null;
        try
        {
            TokenResponse response =
                await RestUtils.Post<TokenResponse>(RestApi.CreateClient(), UrlConstants.AUTH_API_URL + "login/", data);

            LocalEnv.Instance.Log.Info("Login con id: " + response.Id);
            // An empty key here counts as no token in FetchData's IsNullOrEmpty check.
            LocalEnv.Instance.CurrentSession.UpdateUserCredentials(response.Key ?? string.Empty, response.Id);
        }
        catch (BadRequestException apiException)
        {
            throw new BadRequestException(JObject.Parse(apiException.ResponseBody).ToString());
        }
        catch (Exception ex)
        {
            LocalEnv.Instance.Log.Error("Cannot register user: " + ex.StackTrace);
            throw ex;
        }
    }
    /// <summary>
    /// Creates an active device record for the user; the type is "android" on Android and "ios" on
    /// every other platform. Errors are logged and reported here and not rethrown, so PatchDevices
    /// can fall back to this method without its own handling.
    /// </summary>
    private static async Task PostDevices(string token, string deviceUniqueId, UserModel? user)
    {
        try
        {
            var response = new Dictionary<string, object>
            {
                { "user", user.Id },
                { "registration_id", token },
                { "active", true },
                { "type", DeviceInfo.Platform == DevicePlatform.Android ? "android" : "ios" }
            };

            // The device id is added only on physical hardware, so emulators and simulators
            // register without one.
            if (DeviceInfo.DeviceType == Microsoft.Maui.Devices.DeviceType.Physical)
            {
                response.Add("device_id", deviceUniqueId);
            }
            await RestUtils.SimplePost(RestApi.CreateClient(), UrlConstants.DEVICES, response);
        }
        catch (Exception exception)
        {
            Crashes.TrackError(exception);

            LocalEnv.Instance.Log.Error(
                $"Error with of the user {user.Id} in CreateOrUpdateNotification: {exception}");
        }
    }
    /// <summary>
    /// Updates the record addressed by the old token so that it carries the new token, and unlike
    /// PostDevices leaves the user field out of the body. If the patch throws, a new record is
    /// posted through PostDevices, and the patch error is logged only after that.
    /// </summary>
    private static async Task PatchDevices(string oldToken, string token, string deviceUniqueId, UserModel? user)
    {
        var response = new Dictionary<string, object>
        {
            { "registration_id", token },
            { "active", true },
            { "type", DeviceInfo.Platform == DevicePlatform.Android ? "android" : "ios" }
        };
        if (DeviceInfo.DeviceType == Microsoft.Maui.Devices.DeviceType.Physical)
        {
            response.Add("device_id", deviceUniqueId);
        }
        try
        {
            await RestUtils.Patch(RestApi.CreateClient(), string.Format(UrlConstants.DEVICES_UPDATE, oldToken),
                response);
        }
        catch (Exception ex)
        {
            await PostDevices(token, deviceUniqueId, user);
            
            LocalEnv.Instance.Log.Error(
                $"Error with of the user {oldToken} in CreateOrUpdateNotification: {ex}");
        }
    }
}
