/*
 * Fetches and creates per-identity chat AI records through the REST API. Detail reads through the
 * cache base class, while Create and GetIdentity call the API directly and do not cache. Detail
 * stores the requested identity in the shared Identity field under _detailLock and then calls the
 * base GetData, which relies on Key and FetchData. All three public methods turn failures into
 * null instead of throwing, logging errors and reporting unexpected exceptions to App Center
 * Crashes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using velvivan.Libraries.Cache;
using velvivan.Constants;
using velvivan.Libraries.Network;
using velvivan.Libraries.Session;

namespace velvivan.Models.User
{
  public class UsersChatAiController : CacheItemController<UserChatAiModel>, IUsersChatAi
  {
    private string Identity { get; set; }

    private readonly SemaphoreSlim _detailLock = new SemaphoreSlim(1, 1);

    public UsersChatAiController() : base(60 * 15)
    {
    }

    /// <summary>
    /// Appending Identity gives each identity its own key; for example, identity "abc" yields
    /// "UsersChatAiControllerabc".
    /// </summary>
    protected override string Key
    {
      get
      {
        return "UsersChatAiController" + Identity;
      }
    }

    protected override UserChatAiModel FetchData()
    {
      var client = RestApi.CreateClient(UrlConstants.API_URL);
      // The request path is USERS_CHAT_AI followed by the identity and a trailing slash, using
      // whatever Identity Detail last set.
      return RestUtils.GetItem<UserChatAiModel>(client, UrlConstants.USERS_CHAT_AI + Identity + "/");
    }


    protected override void UpdateData(Dictionary<string, dynamic> model)
    {
    }

    public async Task<UserChatAiModel?> Detail(string identity)
    {
      try
      {
        // Identity must be set before GetData runs, because both Key and FetchData read it;
        // the lock keeps concurrent calls with different identities from overlapping on this field.
        await _detailLock.WaitAsync();
        try
        {
          Identity = identity;
          // The await stays inside the locked block, so Identity cannot be replaced by another
          // caller until this GetData run finishes.
          return await Task.Run(GetData);
        }
        finally
        {
          _detailLock.Release();
        }
      }
      catch (RestUtils.NotFoundException)
      {
        return null;
      }
      catch (RestUtils.BadRequestException e)
      {
        LocalEnv.Instance.Log.Error("BadRequestException in UsersChatAiController Detail: " + e.Message);
        return null;
      }
      catch (Exception e)
      {
        Crashes.TrackError(e);
        LocalEnv.Instance.Log.Error("Exception in UsersChatAiController Detail: " + e.Message);
        return null;
      }
    }

    /// <summary>
    /// Posts a dictionary with "identity" and "chat_thread_id" keys. This method has no
    /// NotFoundException handler, so a not-found error falls to the general catch and is reported
    /// to Crashes.
    /// </summary>
    public async Task<UserChatAiModel?> Create(string identity, string chatThreadId)
    {
      try
      {
        var client = RestApi.CreateClient(UrlConstants.API_URL);
        return await RestUtils.Post<UserChatAiModel>(client, UrlConstants.USERS_CHAT_AI,
          new Dictionary<string, dynamic>()
          {
            { "identity", identity },
            { "chat_thread_id", chatThreadId },
          });
      }
      catch (RestUtils.BadRequestException e)
      {
        LocalEnv.Instance.Log.Error("BadRequestException in UsersChatAiController Create: " + e.Message);
        return null;
      }
      catch (Exception e)
      {
        Crashes.TrackError(e);
        LocalEnv.Instance.Log.Error("Exception in UsersChatAiController Create: " + e.Message);
        return null;
      }
    }

    public async Task<UserChatAiModel?> GetIdentity()
    {
      try
      {
        var client = RestApi.CreateClient(UrlConstants.API_URL);
        // Sends a GET request with no parameters to the identity endpoint, and its errors are
        // handled the same way as in Create.
        return await RestUtils.Get<UserChatAiModel>(client, UrlConstants.USERS_CHAT_AI_IDENTITY);
      }
      catch (RestUtils.BadRequestException e)
      {
        LocalEnv.Instance.Log.Error("BadRequestException in GetIdentity Create: " + e.Message);
        return null;
      }
      catch (Exception e)
      {
        Crashes.TrackError(e);
        LocalEnv.Instance.Log.Error("Exception in GetIdentity Create: " + e.Message);
        return null;
      }
    }
  }
}
