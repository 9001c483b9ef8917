/*
 * Loads the full dialog list from the dialogs endpoint through the cache base class, and marks a
 * single dialog read for a user by patching that dialog. Both public methods run the blocking base
 * calls on a worker thread and turn every failure into a log entry. Gets then returns an empty
 * list, and only unexpected exceptions are also reported to App Center Crashes.
 */
using Microsoft.AppCenter.Crashes;
using velvivan.Constants;
using velvivan.Libraries.Cache;
using velvivan.Libraries.Network;
using velvivan.Libraries.Session;

namespace velvivan.Models.Dialogs;

public class DialogCacheController : CacheItemController<IEnumerable<DialogModel>>, IDialogSource
{
    /// <summary>
    /// Set by MarkAsRead before its update, because Key and UpdateData read it during that call.
    /// </summary>
    private int? DialogId { get; set; }

    /// <summary>
    /// A null DialogId, as for Gets before any MarkAsRead, gives "DialogsModel"; id 7 gives
    /// "DialogsModel7".
    /// </summary>
    protected override string Key => "DialogsModel" + DialogId;

    public DialogCacheController() : base(900)
    {
    }

    protected override IEnumerable<DialogModel> FetchData()
    {
        return RestUtils.GetItems<DialogModel>(RestApi.CreateClient(UrlConstants.API_URL), UrlConstants.DIALOGS);
    }

    protected override void UpdateData(Dictionary<string, object> model)
    {
        RestUtils.Patch<DialogModel>(RestApi.CreateClient(), string.Format(UrlConstants.DIALOG_DETAIL, DialogId),
            model);
    }

    public async Task<IEnumerable<DialogModel>> Gets()
    {
        try
        {
            return await Task.Run(GetData);
        }
        catch (RestUtils.BadRequestException e)
        {
            LocalEnv.Instance.Log.Error($"BadRequestException in DialogsCacheController.Gets: {e.Message}");
            return [];
        }
        catch (Exception e)
        {
            Crashes.TrackError(e);
            LocalEnv.Instance.Log.Error($"Exception in DialogsCacheController.Gets: {e.Message}");
            return [];
        }
    }

    public async Task MarkAsRead(int dialogId, int userId)
    {
        try
        {
            DialogId = dialogId;

            // The patch body is {"users": [userId]}, sent to the detail URL built from DialogId.
            var data = new Dictionary<string, object>{{ "users", new List<int?>{userId} }};

            await Task.Run(() => UpdateDataAndInvalidateCache(data, true));
        }
        catch (RestUtils.BadRequestException e)
        {
            LocalEnv.Instance.Log.Error($"BadRequestException in DialogsCacheController.MarkAsRead: {e.Message}");
        }
        catch (Exception e)
        {
            Crashes.TrackError(e);
            LocalEnv.Instance.Log.Error($"Exception in DialogsCacheController.MarkAsRead: {e.Message}");
        }
    }
}
