/*
 * Loads main dialogs page by page through the cache base class, keying each page separately.
 * Filter switches Page and loads, Gets loads whichever page was last set, and every fetch hands
 * its page to MainDialogUtil. InvalidateCache walks MainDialogUtil.MainPage, pointing Page at each
 * entry so that Invalidate targets that page's key, then clears that list through MainDialogUtil.
 * Load failures are logged and give an empty list.
 */
using Microsoft.AppCenter.Crashes;
using velvivan.Constants;
using velvivan.Libraries.Cache;
using velvivan.Libraries.Network;
using velvivan.Libraries.Session;


namespace velvivan.Models.Dialogs;

public class MainDialogCacheController : CacheItemController<IEnumerable<MainDialogModel>>, IMainDialogSource
{
    /// <summary>
    /// Shared by Gets, Filter, Key and FetchData, and it keeps its last value between calls,
    /// including the last page visited by InvalidateCache.
    /// </summary>
    private string Page { get; set; } = string.Empty;

    protected override string Key => "MainDialogsModel" + Page;

    public MainDialogCacheController() : base(900)
    {
    }

    protected override IEnumerable<MainDialogModel> FetchData()
    {
        // An empty Page uses MAIN_DIALOGS unchanged with key "MainDialogsModel". Page "home"
        // appends "?page=home" and keys "MainDialogsModelhome".
        var apiUrl = string.IsNullOrEmpty(Page)
            ? UrlConstants.MAIN_DIALOGS
            : UrlConstants.MAIN_DIALOGS + "?page=" + Page;
        
        MainDialogUtil.SetMainDialogPage(Page);
        
        return RestUtils.GetItems<MainDialogModel>(RestApi.CreateClient(UrlConstants.API_URL), apiUrl);
    }

    protected override void UpdateData(Dictionary<string, object> model)
    {
    }

    public async Task<IEnumerable<MainDialogModel>> Gets()
    {
        try
        {
            return await Task.Run(GetData);
        }
        catch (RestUtils.BadRequestException e)
        {
            LocalEnv.Instance.Log.Error($"BadRequestException in MainDialogCacheController.Gets: {e.Message}");
            return [];
        }
        catch (Exception e)
        {
            Crashes.TrackError(e);
            LocalEnv.Instance.Log.Error($"Exception in MainDialogCacheController.Gets: {e.Message}");
            return [];
        }
    }
    
    public async Task<IEnumerable<MainDialogModel>> Filter(string page)
    {
        try
        {
            Page = page;
            return await Task.Run(GetData);
        }
        catch (RestUtils.BadRequestException e)
        {
            LocalEnv.Instance.Log.Error($"BadRequestException in MainDialogCacheController.Filter: {e.Message}");
            return [];
        }
        catch (Exception e)
        {
            Crashes.TrackError(e);
            LocalEnv.Instance.Log.Error($"Exception in MainDialogCacheController.Filter: {e.Message}");
            return [];
        }
    }
    
    public void InvalidateCache()
    {
        foreach (var mainPage in MainDialogUtil.MainPage)
        {
            Page = mainPage;
            Invalidate();
        }
        MainDialogUtil.ClearMainDialogPage();
    }
}
