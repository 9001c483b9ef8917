/*
 * Builds the app's card list from three REST endpoints on the shared API host. FetchData loads the
 * main cards endpoint for the CacheItemController base. GetCards reads that list through GetData,
 * then appends the dating and dynamic card endpoints, which are fetched on every call. Each fetch
 * catches and logs its own failures and returns an empty collection, so one failing endpoint only
 * removes its own cards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using velvivan.Constants;
using velvivan.Libraries.Cache;
using velvivan.Libraries.Network;
using velvivan.Libraries.Session;

namespace velvivan.Models.Cards
{
    public class CardCacheController : CacheItemController<IEnumerable<CardModel>>, ICardSources
    {
        public CardCacheController() : base(900)
        {
        }

        protected override string Key => "CardModel";

        /// <summary>
        /// Returns the parsed main card list. A BadRequestException is only logged, while any other
        /// exception is also sent to App Center Crashes; in both cases an empty list is returned
        /// instead of throwing.
        /// </summary>
        protected override IEnumerable<CardModel> FetchData()
        {
            try
            {
                return RestUtils.GetItems<CardModel>(RestApi.CreateClient(UrlConstants.API_URL),
                    UrlConstants.CARDS);
            }
            catch (RestUtils.BadRequestException e)
            {
                LocalEnv.Instance.Log.Error("Exception in CardsCacheController.FetchData: " + e.Message);
                return new LinkedList<CardModel>();
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                LocalEnv.Instance.Log.Error("Exception in CardsCacheController.FetchData: " + e.Message);
                return new LinkedList<CardModel>();
            }
        }

        protected override void UpdateData(Dictionary<string, object> model)
        {
        }

        public async Task<IEnumerable<CardModel>> GetCards()
        {
            try
            {
                // Task.Run moves the synchronous GetData call onto the thread pool.
                var cards = await Task.Run(GetData);

                // The two extra endpoints are awaited one after the other, not in parallel, and
                // each already turns its own failures into an empty list.
                var datingCards = await GetDatingCards();
                var dynamicsCards = await GetDynamicCards();

                // Results come in this order: main cards, then dating cards, then dynamic cards.
                return cards.Concat(datingCards).Concat(dynamicsCards);
            }
            catch (RestUtils.BadRequestException e)
            {
                LocalEnv.Instance.Log.Error("Exception in CardsCacheController.Get: " + e.Message);
                // Returns null rather than an empty sequence when the main list throws, so callers
                // must check for null.
                return null;
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                LocalEnv.Instance.Log.Error("Exception in CardsCacheController.Get: " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Uses the same pattern as GetDatingCards, but against the dynamic cards endpoint.
        /// </summary>
        private async static Task<IEnumerable<CardModel>> GetDynamicCards()
        {
            try
            {
                return await RestUtils.GetItemsAsync<CardModel>(RestApi.CreateClient(UrlConstants.API_URL),
                        UrlConstants.DYNAMICS_CARDS);
            }
            catch (RestUtils.BadRequestException e)
            {
                LocalEnv.Instance.Log.Error("Exception in CardsCacheController.DynamicCards: " + e.Message);
                return new List<CardModel>();
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                LocalEnv.Instance.Log.Error("Exception in CardsCacheController.DynamicCards: " + e.Message);
                return new List<CardModel>();
            }
        }

        private async static Task<IEnumerable<CardModel>> GetDatingCards()
        {
            try
            {
                return await RestUtils.GetItemsAsync<CardModel>(RestApi.CreateClient(UrlConstants.API_URL),
                        UrlConstants.DATING_CARDS);
            }
            catch (RestUtils.BadRequestException e)
            {
                LocalEnv.Instance.Log.Error("Exception in CardsCacheController.GetDatingCards: " + e.Message);
                return new List<CardModel>();
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                LocalEnv.Instance.Log.Error("Exception in CardsCacheController.GetDatingCards: " + e.Message);
                return new List<CardModel>();
            }
        }

        public void InvalidateCache()
        {
            Invalidate();
        }

    }
}
