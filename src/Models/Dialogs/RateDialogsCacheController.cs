/*
 * Loads rating dialogs through a base cache and sends partial updates for one dialog. Update
 * stores the target dialog id, then runs the base update-and-invalidate step on a worker thread,
 * and that id feeds both the patch URL and the cache key. Get and Update log failures and report
 * non-request errors to App Center Crashes, returning null or false instead of throwing.
 */
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using velvivan.Constants;
using velvivan.Libraries.Cache;
using velvivan.Libraries.Network;
using velvivan.Libraries.Session;

namespace velvivan.Models.Dialogs
{
    public class RateDialogsCacheController : CacheItemController<IEnumerable<DialogModel>>, IRateDialogsSource
    {
        /// <summary>
        /// Only Update sets this, and it stays null until then.
        /// </summary>
        private int? DialogId { get; set; }

        protected override string Key
        {
            // A null id adds nothing, which gives the bare prefix. After Update(7, ...) the key
            // becomes RateDialogsCacheController7, so later reads use that key.
            get { return "RateDialogsCacheController" + DialogId; }
        }

        public RateDialogsCacheController() : base(900) { }

        protected override IEnumerable<DialogModel> FetchData()
        {
            // The fetch ignores DialogId and always requests the full list.
            return RestUtils.GetItems<DialogModel>(RestApi.CreateClient(UrlConstants.API_URL), UrlConstants.RATE_DIALOGS);
        }

        protected override void UpdateData(Dictionary<string, object> model)
        {
            // Patches the dialog whose id Update stored, using a client created without the base
            // URL that FetchData passes.
            RestUtils.Patch<DialogModel>(RestApi.CreateClient(), string.Format(UrlConstants.RATE_DIALOGS_DATIL, DialogId), model);
        }

        public async Task<IEnumerable<DialogModel>> Get(bool reload = false)
        {
            try
            {
                if (reload)
                {
                    Invalidate();
                }

                return await Task.Run(GetData);
            }
            catch (RestUtils.BadRequestException e)
            {
                LocalEnv.Instance.Log.Error("BadRequestException in RateDialogsCacheController.Get: " + e.Message);
                return null;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                LocalEnv.Instance.Log.Error("Exception in RateDialogsCacheController.Get: " + e.Message);
                return null;
            }
        }

        public async Task<bool> Update(int dialogId, Dictionary<string, object> model)
        {
            try
            {
                // This must be assigned before the update runs, because UpdateData and Key both
                // read it.
                DialogId = dialogId;

                await Task.Run(() =>
                {
                    UpdateDataAndInvalidateCache(model, true);
                });

                return true;
            }
            catch (RestUtils.BadRequestException e)
            {
                LocalEnv.Instance.Log.Error("BadRequestException in RateDialogsCacheController.Update: " + e.Message);
                return false;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                LocalEnv.Instance.Log.Error("Exception in RateDialogsCacheController.Get: " + e.Message);
                return false;
            }
        }

        public void InvalidateCache()
        {
            Invalidate();
        }
    }
}
