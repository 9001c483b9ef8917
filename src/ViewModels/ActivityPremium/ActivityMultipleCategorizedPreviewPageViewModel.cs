/*
 * Shows a preview of options passed in through navigation, either grouped by category or as a flat
 * list, and tells the previous page whether the user chose to send. On a new navigation,
 * OnNavigatedTo calls LoadPage, which uses the "IsGrouped" key to decide which of the two
 * collections to fill and then enables the button. The send command sets IsSendActivity before
 * navigating back, and OnNavigatedFrom turns that flag into a "Send" entry in the parameters that
 * go back. The close command navigates back without setting the flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Microsoft.Maui.Platform;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using velvivan.Constants.Enums;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Models.Activities;
using velvivan.Models.Categories;
using velvivan.Models.User;
using velvivan.Utils;

namespace velvivan.ViewModels.ActivityPremium
{
    public class ActivityMultipleCategorizedPreviewPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Filled only in grouped mode; each group holds CategoryOptionModel items built from one
        /// category's options.
        /// </summary>
        public ObservableCollection<CategoriesGroup> OptionsCategoriesSelected
        {
            get => _optionsCategoriesSelected;
            set
            {
                if (Equals(_optionsCategoriesSelected, value))
                    return;
                _optionsCategoriesSelected = value;
                OnPropertyChanged(nameof(OptionsCategoriesSelected));
            }
        }

        /// <summary>
        /// Filled only in flat mode, with the received OptionsModel items added as they are.
        /// </summary>
        public ObservableCollection<OptionsModel> SelectedOption
        {
            get => _selectedOption;
            set
            {
                if (Equals(_selectedOption, value))
                    return;
                _selectedOption = value;
                OnPropertyChanged(nameof(SelectedOption));
            }
        }

        /// <summary>
        /// Becomes true at the end of LoadPage; stays false when the parameters carry no
        /// "OptionsList".
        /// </summary>
        public bool IsEnableButton
        {
            get => _isEnableButton;
            set
            {
                if (_isEnableButton == value)
                    return;

                _isEnableButton = value;
                OnPropertyChanged(nameof(IsEnableButton));
            }
        }

        /// <summary>
        /// Tells the view which of the two collections holds the data.
        /// </summary>
        public bool IsGrouped
        {
            get => _isGrouped;
            set
            {
                if (_isGrouped == value)
                    return;

                _isGrouped = value;
                OnPropertyChanged(nameof(IsGrouped));
            }
        }

        /// <summary>
        /// Read in OnNavigatedFrom to decide whether "Send" is reported back to the previous page.
        /// </summary>
        public bool IsSendActivity
        {
            get => _isSendActivity;
            set
            {
                if(_isSendActivity == value)
                    return;

                _isSendActivity = value;
                OnPropertyChanged(nameof(IsSendActivity));
            }
        }

        public DelegateCommand CloseCommand { get; }
        public DelegateCommand SendActivityCommand { get; }

        #region -- Private helpers --
        
        private ObservableCollection<CategoriesGroup> _optionsCategoriesSelected = [];
        private ObservableCollection<OptionsModel> _selectedOption = [];
        private bool _isEnableButton;
        private bool _isGrouped; 
        private bool _isSendActivity;
        
        #endregion

        public ActivityMultipleCategorizedPreviewPageViewModel(
            INavigationService navigationService,
            IEventAggregator eventAggregator,
            IPopupService popupService,
            IUserSource userSource) : base(navigationService, eventAggregator, popupService, userSource)
        {
            CloseCommand = new DelegateCommand(async () => await CloseDialog());
            SendActivityCommand = new DelegateCommand(async () => await SendActivityAction());
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            AppStyleStatusHelper.Change(EventAggregator, AppStyle.Light);
        }
        
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Loads only on a new navigation, because LoadPage appends to the collections without
            // clearing them and a return to this page would add the same options again.
            if (parameters.GetNavigationMode() is NavigationMode.New)
            {
                LoadPage(parameters);
            }
        }
        
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            // The send command sets this before going back, so it is already true when leaving the
            // page runs this method.
            if (IsSendActivity)
            {
                parameters.Add("Send", true);
            }
            base.OnNavigatedFrom(parameters);
        }

        #region -- Public helpers --

        public void LoadPage(INavigationParameters parameters)
        {
            // With no options list nothing is loaded and the button stays disabled.
            if (!parameters.ContainsKey("OptionsList"))
                 return;
            
            // Only the presence of the key is checked, so any value under "IsGrouped", even false,
            // selects grouped mode.
            if (parameters.ContainsKey("IsGrouped")) 
            {
                IsGrouped = true;
                var results =  parameters.GetValue<IEnumerable<OptionsCategories>>("OptionsList");
                
                foreach (var optionCategory in results)
                {
                    // A category whose Options is null is skipped and gets no group, while one
                    // with an empty list still produces an empty group.
                    if (optionCategory.Options != null)
                    {
                        var categoryModel = new CategoriesGroup() { Name = optionCategory.Name };
                        foreach (var option in optionCategory.Options)
                        {
                            // Only the option text is carried into the group item.
                            categoryModel.Add( new CategoryOptionModel() { Name = option.OptionText});
                        }
                        OptionsCategoriesSelected.Add(categoryModel);
                    }
                }

            }
            else
            {
                // In flat mode the value must be an IEnumerable of OptionsModel, and its items are
                // appended to the existing collection.
                var results =  parameters.GetValue<IEnumerable<OptionsModel>>("OptionsList");
                
                foreach (var option in results) 
                {
                    SelectedOption.Add(option);
                }

            }
            
            IsEnableButton = true;
        }

        private async Task SendActivityAction()
        {
            // Set before GoBack so that OnNavigatedFrom sees it while the page is being left.
            IsSendActivity = true;
            await GoBack(false, false);
        }

        private async Task CloseDialog()
        {
            await GoBack(false, false);
        }

        #endregion
    }
}
