/*
 * Shows the subscription products handed over by the previous page, lets the user pick one and
 * returns the choice when the page is left. LoadPage requires an "ObjectList" parameter, keeps
 * only visible subscriptions for display and preselects a product, with a separate layout for the
 * Charity paywall. Selection lives in the Selected flag of the shared ProductModel instances, so
 * both commands read and write it through AllSubscriptionsList rather than the displayed
 * collections. OnNavigatedFrom passes back a "Purchase" flag and the chosen product under
 * "Object", and the flag turns true only after the subscription command passes its checks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DryIoc.ImTools;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Networking;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using velvivan.Constants.Enums;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Session;
using velvivan.Models.Product;
using velvivan.Models.User;
using velvivan.Utils;

namespace velvivan.ViewModels.Purchases
{
    public class OthersPlansPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts from the remote-config paywall type, or Original when none is set, and is
        /// overridden by an "Object" parameter in LoadPage.
        /// </summary>
        public SubscriptionTypeEnum PaywallType
        {
            get => paywallType;
            set
            {
                if (paywallType == value) return;
                paywallType = value;
                OnPropertyChanged(nameof(PaywallType));
            }
        }

        /// <summary>
        /// Every product received in "ObjectList", kept unfiltered so selection can be searched
        /// across products that are not displayed.
        /// </summary>
        private List<ProductModel> _allSubscriptionsList;

        private List<ProductModel> AllSubscriptionsList
        {
            get => _allSubscriptionsList;
            set
            {
                if (Equals(_allSubscriptionsList, value)) return;
                _allSubscriptionsList = value;
                OnPropertyChanged(nameof(AllSubscriptionsList));
            }
        }

        /// <summary>
        /// Sent back as "Purchase"; it stays false when the user leaves without confirming, so the
        /// caller can tell a cancel from a purchase.
        /// </summary>
        private bool _isPurchase;

        private bool IsPurchase
        {
            get => _isPurchase;
            set
            {
                if (_isPurchase == value) return;
                _isPurchase = value;
                OnPropertyChanged(nameof(IsPurchase));
            }
        }
        
        private ObservableCollection<ProductModel> _subscriptionsList;

        public ObservableCollection<ProductModel> SubscriptionsList
        {
            get => _subscriptionsList;
            set
            {
                if (Equals(_subscriptionsList, value)) return;
                _subscriptionsList = value;
                OnPropertyChanged(nameof(SubscriptionsList));
            }
        }
        
        /// <summary>
        /// Filled only for the Charity paywall, with the products of group "month".
        /// </summary>
        private ObservableCollection<ProductModel> _subscriptionsListCharity;

        public ObservableCollection<ProductModel> SubscriptionsListCharity
        {
            get => _subscriptionsListCharity;
            set
            {
                if (Equals(_subscriptionsListCharity, value)) return;
                _subscriptionsListCharity = value;
                OnPropertyChanged(nameof(SubscriptionsListCharity));
            }
        }
        
        private ProductModel _packSelected;

        public ProductModel PackSelected
        {
            get => _packSelected;
            set
            {
                if (Equals(_packSelected, value)) return;
                _packSelected = value;
                OnPropertyChanged(nameof(PackSelected));
            }
        }
        
        private bool _isCharity;

        public bool IsCharity
        {
            get => _isCharity;
            set
            {
                if (_isCharity == value) return;
                _isCharity = value;
                OnPropertyChanged(nameof(IsCharity));
            }
        }
        
        private DelegateCommand _subscriptionCommand;

        public DelegateCommand SubscriptionCommand
        {
            get => _subscriptionCommand;
            set
            {
                if (Equals(_subscriptionCommand, value)) return;
                _subscriptionCommand = value;
                OnPropertyChanged(nameof(SubscriptionCommand));
            }
        }
        
        private DelegateCommand<ProductModel> _subscriptionPackSelectedCommand;
        
        public DelegateCommand<ProductModel> SubscriptionPackSelectedCommand { 
            get => _subscriptionPackSelectedCommand;
            set
            {
                if (Equals(_subscriptionPackSelectedCommand, value)) return;
                _subscriptionPackSelectedCommand = value;
                OnPropertyChanged(nameof(SubscriptionPackSelectedCommand));
            }
        }

        public OthersPlansPageViewModel(
            INavigationService navigationService, 
            IEventAggregator eventAggregator,
            IPopupService popupService,
            IUserSource userSource) : base(navigationService, eventAggregator, popupService, userSource)
        {
            // The async lambda lets the command await SubscriptionCommandExecute while
            // DelegateCommand itself takes a plain action.
            SubscriptionCommand = new DelegateCommand(async () => await SubscriptionCommandExecute());
            SubscriptionPackSelectedCommand = new DelegateCommand<ProductModel>(SubscriptionPackSelectedCommandExecute);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            AppStyleStatusHelper.Change(EventAggregator, AppStyle.Light);
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            // PackSelected is sent even when IsPurchase is false, so callers must check "Purchase"
            // before acting on "Object".
            parameters.Add("Purchase", IsPurchase);
            parameters.Add("Object", PackSelected);
        }

        /// <summary>
        /// Runs when the view model is constructed, reading the current session's remote config; a
        /// missing config falls back to Original.
        /// </summary>
        private SubscriptionTypeEnum paywallType = LocalEnv.Instance.CurrentSession.RemoteConfig?.PaywallType ?? SubscriptionTypeEnum.Original;
        
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            // Only a fresh navigation loads data, so returning to this page keeps the current
            // lists and selection.
            if (parameters.GetNavigationMode() == NavigationMode.New)
            { 
                await RunSafe(LoadPage(parameters));
            }
        }

        private async Task LoadPage(INavigationParameters parameters)
        {
            // Without a product list there is nothing to show, so the page closes at once.
            if (!parameters.ContainsKey("ObjectList"))
            {
                await GoBack(false, true);
                return;
            }
            
            // On arrival "Object" carries the paywall type, while on leaving the same key carries
            // the chosen product.
            if (parameters.ContainsKey("Object"))
                PaywallType = parameters.GetValue<SubscriptionTypeEnum>("Object");
        
            try
            {
                AllSubscriptionsList = parameters.GetValue<List<ProductModel>>("ObjectList");
                // The instances come from the caller and may still be flagged from an earlier
                // visit, so every flag is cleared first.
                AllSubscriptionsList.ForEach(x => x.Selected = false);
                var products = AllSubscriptionsList.Where(x => x.ProductType == ProductTypeEnum.Subscription && x.IsVisible).ToList();
                
                if (PaywallType == SubscriptionTypeEnum.Charity)
                {
                    // The monthly plan is taken out of the main list and the order flipped:
                    // visible subscriptions [sub_month, A, B] become [B, A].
                    products.RemoveAll(x => x.ProductId == "sub_month");
                    products.Reverse();
                }
                
                SubscriptionsList = new ObservableCollection<ProductModel>(products);
                foreach (var subscription in SubscriptionsList)
                {   
                    subscription.Selected = false;
                }
                
                if (PaywallType == SubscriptionTypeEnum.Charity)
                {
                    IsCharity = true;
                    // Taken from the full list, so the monthly plan is preselected even though it
                    // was removed from SubscriptionsList.
                    PackSelected = AllSubscriptionsList.FindFirst(x => x.ProductId == "sub_month");
                    PackSelected.Selected = true;
                    
                    // Reads the full list, so products here are not filtered by type or
                    // visibility.
                    var subscriptionsCharity = AllSubscriptionsList.Where(x => x.GroupId == "month");
                    SubscriptionsListCharity = new ObservableCollection<ProductModel>(subscriptionsCharity);
                }
                else
                {
                    // With no visible subscription First throws, and the catch below reports the
                    // error and closes the page.
                    SubscriptionsList.First().Selected = true;
                    PackSelected = SubscriptionsList.FindFirst(x => x.Selected);
                }
            }
            catch (Exception ex)
            {
                // Any load failure is reported to App Center and the page is left instead of
                // showing a half-filled list.
                Crashes.TrackError(ex);
                await GoBack(false, true);
            }
        }
        
        private async Task SubscriptionCommandExecute()
        {
            // Null until LoadPage has succeeded, which keeps the command inert on a page that
            // failed to load.
            if (AllSubscriptionsList == null) return;
            
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await DisplayAlertPopup("", Translate.Text("NoInternetConnection"));
                return;
            }
            
            // Reads the flags across the full list, so the Charity monthly plan that is not in
            // SubscriptionsList still counts as a choice.
            PackSelected = AllSubscriptionsList.FindFirst(x => x.Selected);
            
            if (PackSelected == null)
            {
                await DisplayAlertPopup("", Translate.Text("SelectSubscriptionPack"));
                return;
            }
            
            // Must be set before GoBack, because OnNavigatedFrom reads it while leaving.
            IsPurchase = true;
            await GoBack(false, false);
        }
        
        private void SubscriptionPackSelectedCommandExecute(ProductModel productModel)
        {
            if (AllSubscriptionsList == null) return;

            foreach (var subscription in AllSubscriptionsList)
            {
                // Sets exactly the products whose ProductId matches and clears all others, so one
                // tap replaces any earlier choice.
                subscription.Selected = subscription.ProductId == productModel.ProductId;
            }
            
            PackSelected = AllSubscriptionsList.FindFirst(x => x.Selected);
        }
    }
}
