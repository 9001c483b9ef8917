/*
 * Supplies main-page view models with shared helpers: fixed color and gender option lists, a
 * snackbar driven by navigation parameters, dialog popups looked up by page identifier, photo
 * picking, and routing of a dating card to its activity page. Dialog popups come from the main
 * dialog source's Filter call, with one popup per group that has dialogs, and each popup receives
 * both dialog sources. Photo selection runs through an image picker popup, then a permission
 * check, then the media service, and yields a file string or null. Exceptions raised while showing
 * a dialog popup or picking a photo are logged rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using velvivan.Constants.Enums;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Services.AppMedia;
using velvivan.Libraries.Services.AppPermissions;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Session;
using velvivan.Models;
using velvivan.Models.Cards;
using velvivan.Models.Categories;
using velvivan.Models.Dialogs;
using velvivan.Models.User;
using velvivan.Models.UserActivity;
using velvivan.Views.Dialogs;
using Prism.Navigation;
using DialogModel = velvivan.Models.Dialogs.DialogModel;

namespace velvivan.ViewModels.Home.Main
{
    public class MainPageSource : IMainPageSource
    {
        //Service
        private readonly IDialogSource _dialogSource;
        private readonly IMainDialogSource _mainDialogSource;
        private readonly IMediaService _mediaService;
        private readonly IPermissionsService _permissionsService;

        //Construct
        public MainPageSource(IDialogSource dialogSource, IMainDialogSource mainDialogSource, IMediaService mediaService, IPermissionsService permissionsService)
        {
            _dialogSource = dialogSource;
            _mainDialogSource = mainDialogSource;
            _mediaService = mediaService;
            _permissionsService = permissionsService;
        }
        
        //Methods
        public IEnumerable<string> GetColors()
        {
            // Eight hex color strings; a new list is built on each call, so a caller that changes
            // it does not affect later calls.
            return new List<string>() { "#FFD755", "#FFAD6C", "#FF7070", "#FF91D0", "#CBA2FC", "#63CDF5", "#82E0AE", "#C0E573" };
        }
        
        /// <summary>
        /// The ids are 0, 1, 3 and 4, and each label is resolved through Translate when the method
        /// runs, so the text follows the language active at that moment.
        /// </summary>
        public IEnumerable<GenericModel> GetGenders()
        {
            return new List<GenericModel>()
            {
                new GenericModel(){ Id = 0, Value = Translate.Text("Male"), },
                new GenericModel(){ Id = 1, Value = Translate.Text("Female"), },
                new GenericModel(){ Id = 3, Value = Translate.Text("GenderqueerNonBinary"), },
                new GenericModel(){ Id = 4, Value = Translate.Text("PreferNotDisclose"), },
            };
        }

        public void DisplaySnackbarByNavigationsParameters(ViewModelBase view, INavigationParameters parameters)
        {
            // Only the message key is checked; the image value is read without a check of its own.
            if (!parameters.ContainsKey("DisplayMessageInApp"))
                return;

            view.DisplaySnackBar(message: parameters.GetValue<string>("DisplayMessageInApp"), image: parameters.GetValue<string>("DisplayImageInApp"));
        }
        
        public async Task GetMainDialogsAndDisplayByPage(IPopupService popupService, string pageTypeModel, UserModel user)
        {
            if (user is null)
                return;

            // Maps a page type name to a filter identifier: "DiscoverPage" gives "discover",
            // "JourneyPage" gives "journey", and any other name gives an empty string, which ends
            // the method at the next check.
            var identifier = pageTypeModel switch
            {
                nameof(MainPageTypeModel.DiscoverPage) => "discover",
                nameof(MainPageTypeModel.JourneyPage) => "journey",
                _ => string.Empty,
            };

            if (string.IsNullOrEmpty(identifier))
                return;

            // Filter is awaited outside the try block, so an exception from it reaches the caller.
            var filter = await _mainDialogSource.Filter(identifier);

            // Each group with at least one dialog gets its own popup, awaited before the next;
            // with two non-empty groups the user sees two popups in sequence.
            foreach (var item in filter)
            {
                if (item.Dialogs is null)
                    continue;

                // The dialogs are materialised once, so the count check and the popup share the
                // same list.
                var dialogs = item.Dialogs.ToList();
                if (dialogs.Count == 0)
                    continue;

                try
                {
                    await popupService.Show(new MainDialogPopup(new PopupParameters()
                    {
                        Dialogs = new(dialogs),
                        User = user
                    }, _dialogSource, _mainDialogSource));
                }
                catch (Exception ex)
                {
                    // A failed popup is logged and the loop continues with the next group.
                    LocalEnv.Instance.Log.Error($"Error in {nameof(MainPageSource)}.{nameof(GetMainDialogsAndDisplayByPage)}: {ex.Message}");
                }
            }
        }
        
        /// <summary>
        /// Returns null for a null user or an empty identifier, or when every candidate popup
        /// throws. Returns a DialogModel with Id 0 when no group has dialogs. Otherwise returns the
        /// result of the first popup that completes.
        /// </summary>
        public async Task<DialogModel> GetMainDialogsAndDisplayByPageIdentifier(IPopupService popupService, string pageIdentifier, UserModel user)
        {
            if (user is null)
                return null;

            if (string.IsNullOrEmpty(pageIdentifier))
                return null;

            var filter = await _mainDialogSource.Filter(pageIdentifier);
            // Keeps only groups whose Dialogs is non-null and non-empty; for example, groups
            // holding null, an empty list and two dialogs leave one group.
            var data = filter.ToList().FindAll(x => x.Dialogs is not null && x.Dialogs.ToList().Count > 0);
            if (data.Count == 0)
                return new DialogModel() { Id = 0 };

            // Unlike the page-type method, this returns on the first popup that completes, so a
            // later group is shown only if an earlier one throws.
            foreach (var item in data)
            {
                if (item.Dialogs is null)
                    continue;

                var dialogs = item.Dialogs.ToList();
                if (dialogs.Count == 0)
                    continue;

                try
                {
                    // Content is centered for every identifier except "journey_make_quiz". A
                    // non-null result that is not a DialogModel makes the cast throw, which is
                    // caught below, and the next group is tried.
                    return (DialogModel) await popupService.Show(new MainDialogPopup(new PopupParameters()
                    {
                        Dialogs = new(dialogs),
                        User = user,
                        CenterContent = pageIdentifier != "journey_make_quiz"
                    }, _dialogSource, _mainDialogSource));
                }
                catch (Exception ex)
                {
                    LocalEnv.Instance.Log.Error($"Error in {nameof(MainPageSource)}.{nameof(GetMainDialogsAndDisplayByPage)}: {ex.Message}");
                }
            }

            return null;
        }

        public async Task<string> SelectedPhoto(IPopupService popupService)
        {
            try
            {
                // The "as" cast gives null for any result that is not PopupResults, which is
                // handled next.
                var result = await popupService.Show(new ImagePickerPopup()) as PopupResults;

                if (result is null)
                    return default;

                // A cancelled pick (Action false) or a missing value yields null.
                if (!result.Action || result.Value is null)
                    return default;

                // "GoCamera" and "GoGallery" route to the permission-checked pickers; any other
                // value yields null.
                return result.Value switch
                {
                    "GoCamera" => await SelectedCamara(popupService),
                    "GoGallery" => await SelectedGallery(popupService),
                    _ => default,
                };
            }
            catch (Exception e)
            {
                // Any exception, including one from the camera or gallery pickers, is logged and
                // reported in a translated error popup, and the method then returns null.
                LocalEnv.Instance.Log.Error($"Error in {nameof(MainPageSource)}.{nameof(SelectedPhoto)}: {e.Message}");
                await popupService.Show(new InformationPopup(new PopupParameters()
                {
                    Title = Translate.Text("Information"),
                    Message = Translate.Text("ErrorInRequest"),
                }));

                return default;
            }
        }

        public async Task SelectedDatingCard(INavigationService navigationService, CardModel card)
        {
            // A null card, or a card without UserActivity, leads to no navigation.
            if (card?.UserActivity is not null)
            {
                // Shared activities go to SharedActivityPage with the whole card and skip the
                // routing below.
                if (card.SharedActivity)
                {
                    await navigationService.NavigateAsync("SharedActivityPage", new NavigationParameters { { "Object", card } });
                    return;
                }

                var userActivity = card.UserActivity; //Current activity

                var currentActivity = new List<UserActivityModel>() { userActivity }; //List
                // A category with a fixed primary color is passed along with the activity.
                var category = new CategoryModel() { PrimaryColor = "#F6F3F0" };

                var parameters = new NavigationParameters
                {
                    { "UserActivity", userActivity },
                    { "Category", category }
                };

                // Answered activities go to AnswerPage with Dating set. Speed calls are the
                // exception and go to ActivitySpeedCallAnsweredPage without the Dating flag. A
                // null Activity counts as not a speed call, so it goes to AnswerPage.
                if (card.UserActivity.IsAnswered)
                {
                    //AnswerActivity
                    if (userActivity.Activity?.EnumResourceType is not TopicEnum.ActivitySpeedCall)
                    {
                        parameters.Add("Dating", true);
                        await navigationService.NavigateAsync("AnswerPage", parameters);
                        return;
                    }

                    //ActivitySpeedCallAnswered
                    await navigationService.NavigateAsync("ActivitySpeedCallAnsweredPage", parameters);
                    return;
                }

                //CurrentActivity
                parameters.Add("ObjectList", currentActivity);
                // Unanswered activities also carry a one-item ObjectList. Speed calls open
                // ActivitySpeedCallPage; all others, including a null Activity, open
                // UserActivitiesPage.
                parameters.Add("Dating", true);
                if (userActivity.Activity?.EnumResourceType is TopicEnum.ActivitySpeedCall)
                    await navigationService.NavigateAsync("ActivitySpeedCallPage", parameters);
                else
                    await navigationService.NavigateAsync("UserActivitiesPage", parameters);
            }
        }
        
        private async Task<string> SelectedCamara(IPopupService popupService)
        {
            // The camera opens only when the permission check returns true; otherwise an
            // information popup is shown and null is returned.
            if (await _permissionsService.CheckCameraPermissions())
            {
                // Whatever the media service returns, including null, is logged and passed back
                // unchanged.
                var file = await _mediaService.TakePhotoFromCameraAsync();
                LocalEnv.Instance.Log.Info("Photo from camera: " + file);
                
                return file;
            }

            await popupService.Show(new InformationPopup(new PopupParameters()
            {
                Title = Translate.Text("Information"),
                Message = "Necesita permisos de la camara",
            }));
            
            return default;
        }
        
        private async Task<string> SelectedGallery(IPopupService popupService)
        {
            // Follows the same flow as the camera path, using the gallery permission check and the
            // gallery picker.
            if (await _permissionsService.CheckGalleryPermissions())
            {
                var file = await _mediaService.TakePhotoFromGalleryAsync();
                LocalEnv.Instance.Log.Info("Photo from gallery: " + file);
                
                return file;
            }

            await popupService.Show(new InformationPopup(new PopupParameters()
            {
                Title = Translate.Text("Information"),
                Message = "Necesita permisos de la galeria",
            }));
            
            return default;
        }
    }
}
