/*
 * Caches one couple record, read by id from the couples endpoint, through the base cache
 * controller, which receives 900 from the constructor. Id is the shared state: it names both the
 * cache key and the fetch URL, and UpdatePartnerAvatar is the only shown code that sets it, so
 * until then it is 0. The class also builds translated option lists for coexistence, number of
 * children and couple state. It sends unlink and avatar requests, and their failures are logged
 * and turned into a fallback return value.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using velvivan.Constants.Enums;
using velvivan.Libraries.Cache;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Network;
using velvivan.Libraries.Session;

namespace velvivan.Models.User;

using static RestUtils;
using static LocalEnv;

public class CoupleCacheController(): CacheItemController<CoupleModel>(900), ICoupleSource
{
    /// <summary>
    /// Form field name under which UpdatePartnerAvatar sends the photo.
    /// </summary>
    private const string CoupleAvatar = "couple_avatar";
    private int Id { get; set; }
    /// <summary>
    /// Appends Id, so couple 7 caches under "CoupleCacheController7" and different couples do not
    /// share an entry.
    /// </summary>
    protected override string Key => "CoupleCacheController" + Id;

    protected override CoupleModel FetchData()
    {
        // Reads the couple at the COUPLES URL followed by Id and a trailing slash.
        return GetItem<CoupleModel>(RestApi.CreateClient(Constants.UrlConstants.API_URL),
            $"{Constants.UrlConstants.COUPLES}{Id}/");
    }

    protected override void UpdateData(Dictionary<string, object> model)
    {
    }
    
    /// <summary>
    /// Builds a new list on each call, so the texts follow the current translation; each Id is the
    /// enum's integer value.
    /// </summary>
    public IEnumerable<GenericModel> GetCoexistence()
    {
        var coexistences = new List<GenericModel>
        {
            new()
            {
                Id = (int)CoupleCoexistenceEnum.Distance,
                Value = Translate.Text("Distance")
            },
            new()
            {
                Id = (int)CoupleCoexistenceEnum.SameCity,
                Value = Translate.Text("SameCity")
            },
            new()
            {
                Id = (int)CoupleCoexistenceEnum.Coexistence,
                Value = Translate.Text("Coexistence")
            }
        };
        return coexistences;
    }

    public IEnumerable<GenericModel> GetCoupleNumberOfChildren()
    {
        var numberOfChildren = new List<GenericModel>
        {
            new()
            {
                Id = (int)NumberOfChildrenEnum.None, Value = Translate.Text("None")
            },
            new()
            {
                Id = (int)NumberOfChildrenEnum.OneOrTwo, Value = Translate.Text("OneOrTwo")
            },
            new()
            {
                Id = (int)NumberOfChildrenEnum.ThreeOrMore, Value = Translate.Text("ThreeOrMore")
            },
        };
        return numberOfChildren;
    }

    public IEnumerable<GenericModel> GetCouplesStates()
    {
        // Takes every CoupleStateEnum value and sorts by its integer, so the order follows the
        // numbers rather than the switch below.
        var genericCoupleState = ((CoupleStateEnum[])CoupleStateEnum.GetValues(typeof(CoupleStateEnum)))
            .Select(coupleState => new GenericModel
            {
                Id = (int)coupleState, Value = GetOptionTextByCoupleState(coupleState)
            })
            .OrderBy(x => x.Id)
            .ToList();
        
        return genericCoupleState;
    }
    
    public async Task<UserModel> UnlinkCouple(UserModel user)
    {
        // Posts the unlink request first, and only after it succeeds are the local invitation code
        // and the user's couple fields cleared. Any exception is logged and the user comes back
        // unchanged.
        try
        {
            await SimplePost(RestApi.CreateClient(), Constants.UrlConstants.UNLINK_COUPLE);
            // A null user still gets the server call, but nothing local is cleared, including the
            // invitation code.
            if (user == null)
            {
                return user;
            }
            Instance.InvitationCode = null;
            user.Couple = null;
            user.CoupleInfo = null;
            return user;
        }
        catch (BadRequestException e)
        {
            Instance.Log.Error("Exception in CoupleCacheController.UnlinkCouple: " + e.Message);
            return user;
        }
        catch (System.Exception e)
        {
            Instance.Log.Error("Exception in CoupleCacheController.UnlinkCouple: " + e.Message);
            return user;
        }
    }

    public async Task<bool> UpdatePartnerAvatar(string photo, int coupleId)
    {
        try
        {
            // Setting Id here also switches the cache key and fetch URL used by later reads.
            Id = coupleId;
            var fields = new Dictionary<string, string> { { CoupleAvatar, photo } };
            // Passes an empty dictionary and a fields map that holds only the photo, under
            // couple_avatar.
            await PatchAsync<CoupleModel>(RestApi.CreateClient(),  $"{Constants.UrlConstants.COUPLES}{Id}/",
                new Dictionary<string, object>(), fields);
            return true;
        }
        catch (BadRequestException e)
        {
            Instance.Log.Error("Exception in CoupleCacheController.UpdatePartnerAvatar: " + e.Message);
            return false;
        }
        catch (System.Exception e)
        {
            Instance.Log.Error("Exception in CoupleCacheController.UpdatePartnerAvatar: " + e.Message);
            return false;
        }
    }

    private static string GetOptionTextByCoupleState(CoupleStateEnum coupleState)
    {
        switch (coupleState)
        {
            case CoupleStateEnum.Stable:
                return Translate.Text("SelectStableCouple");
            case CoupleStateEnum.Dating:
                return Translate.Text("DatingCouple");
            case CoupleStateEnum.Friendly:
                return Translate.Text("WeAreFriends");
            case CoupleStateEnum.Family:
                return Translate.Text("WeAreFamilyMembers");
            case CoupleStateEnum.Other:
                return Translate.Text("WeAreCoworkers");
            default:
                // Unhandled states are reported to App Center Crashes and get empty text, so
                // GetCouplesStates still lists them with a blank label.
                Crashes.TrackError(new System.ArgumentOutOfRangeException(nameof(coupleState), coupleState, null),
                    new Dictionary<string, string> { { "LinkPartnerViewModel", "GetOptionTextByCoupleState" } });
                return string.Empty;
        }
    }
}
