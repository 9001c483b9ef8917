/*
 * Shows relationship-balance results from the quiz statistics passed under "Object" on a New
 * navigation. The journey source computes each category's journey status from those statistics,
 * and the category to reinforce is picked from the user's couple details. The main button returns
 * premium users with a flag asking the previous page to show their journey, and opens the category
 * to reinforce for other users. Selecting an unavailable category lets the journey source decide,
 * through a popup, whether to open the subscription page; an available category opens its map
 * detail page.
 */
using DryIoc.ImTools;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using velvivan.Constants;
using velvivan.Constants.Enums;
using velvivan.Libraries.Extensions;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Models.Categories;
using velvivan.Models.Dialogs;
using velvivan.Models.Quiz.InitialQuiz;
using velvivan.Models.User;
using velvivan.Utils;
using velvivan.ViewModels.Home.Journey;

namespace velvivan.ViewModels.InitialQuiz
{
    public class BalanceRelationshipResultPageViewModel : ViewModelBase
    {
        private readonly ICategorySource _categorySource;
        private readonly IJourneySource _journeySource;

        /// <summary>
        /// Set only by ButtonAction for premium users, right before GoBack; OnNavigatedFrom turns
        /// it into the "SeeJourney" action parameter.
        /// </summary>
        private bool _seeJourney;
        private bool SeeJourney
        {
            get { return _seeJourney; }
            set
            {
                if (_seeJourney == value)
                {
                    return;
                }

                _seeJourney = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Category whose Id matches the user's CoupleDetail.CategoryToReinforce; it can stay null,
        /// and then ButtonAction does nothing for non-premium users.
        /// </summary>
        private CategoryModel _categoryToReinforce;
        public CategoryModel CategoryToReinforce
        {
            get { return _categoryToReinforce; }
            set
            {
                if (Equals(_categoryToReinforce, value))
                {
                    return;
                }

                _categoryToReinforce = value;
                OnPropertyChanged();
            }
        }

        private RangeObservableCollection<CategoryModel> _Categories = new RangeObservableCollection<CategoryModel>();
        public RangeObservableCollection<CategoryModel> Categories
        {
            get { return _Categories; }
            set
            {
                if (Equals(_Categories, value))
                {
                    return;
                }

                _Categories = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand _ButtonCommand;
        public DelegateCommand ButtonCommand
        {
            get { return _ButtonCommand; }
            set
            {
                if (Equals(_ButtonCommand, value))
                {
                    return;
                }

                _ButtonCommand = value;
                OnPropertyChanged();
            }
        }
        private DelegateCommand _WhatAreMapsCommand;
        public DelegateCommand WhatAreMapsCommand
        {
            get { return _WhatAreMapsCommand; }
            set
            {
                if (Equals(_WhatAreMapsCommand, value))
                {
                    return;
                }

                _WhatAreMapsCommand = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand<CategoryModel> _CategorySelectedCommand;
        public DelegateCommand<CategoryModel> CategorySelectedCommand
        {
            get { return _CategorySelectedCommand; }
            set
            {
                if (Equals(_CategorySelectedCommand, value))
                {
                    return;
                }

                _CategorySelectedCommand = value;
                OnPropertyChanged();
            }
        }



        public BalanceRelationshipResultPageViewModel(
            INavigationService navigationService,
            IEventAggregator eventAggregator,
            IPopupService popupService,
            IUserSource userSource,
            ICategorySource categorySource,
            IJourneySource journeySource
            )
            : base(navigationService, eventAggregator, popupService, userSource)
        {
            _categorySource = categorySource;
            _journeySource = journeySource;

            ButtonCommand = new DelegateCommand(async () => await ButtonAction());
            CategorySelectedCommand = new DelegateCommand<CategoryModel>(async x => await CategorySelectedAction(x));
            WhatAreMapsCommand = new DelegateCommand(async () => await WhatAreMapsAction());
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            AppStyleStatusHelper.Change(EventAggregator, AppStyle.Light);
        }

        public async override void OnNavigatedTo(INavigationParameters parameters)
        {
            NavigationMode mode = parameters.GetNavigationMode();

            // As on the quiz page, the data loads only when the navigation mode is New.
            if (mode == NavigationMode.Back)
            {
            }
            else if (mode == NavigationMode.New)
            {
                await RunSafe(LoadPage(parameters));
            }
        }

        /// <summary>
        /// Unlike the quiz page, this page always calls base.OnNavigatedFrom; only the extra action
        /// depends on SeeJourney.
        /// </summary>
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            if (SeeJourney)
            {
                parameters.Add("Action", "SeeJourney");
            }
            base.OnNavigatedFrom(parameters);
        }

        private async Task LoadPage(INavigationParameters parameters)
        {
            // Without the statistics under "Object" there is nothing to compute, so the page goes
            // back and skips loading categories.
            if (!parameters.ContainsKey("Object"))
            {
                await GoBack(false, true);
                return;
            }

            // BalanceRelationship must be set before LoadCategories, which passes it to
            // CalculateStatusJourney.
            BalanceRelationship = parameters.GetValue<InitialQuizStatsModel>("Object");
            await LoadCategories();
        }

        private async Task LoadCategories()
        {
            IEnumerable<CategoryModel> list = await _categorySource.GetCategories(true);
            // CalculateStatusJourney receives the fetched categories, the quiz statistics and
            // User. A null result sends the user back and leaves Categories unchanged.
            list = _journeySource.CalculateStatusJourney(list, BalanceRelationship, User);

            if (list == null)
            {
                await GoBack(false, true);
                return;
            }

            Categories = new RangeObservableCollection<CategoryModel>(list);
            // When User or its CoupleDetail is null, the null-conditional chain compares each Id
            // with null.
            CategoryToReinforce = Categories.FindFirst(x => x.Id == User?.CoupleDetail?.CategoryToReinforce);
        }

        private async Task ButtonAction()
        {
            // A null User makes the button do nothing.
            if (User == null)
            {
                return;
            }

            if (User.IsPremium)
            {
                SeeJourney = true;
                await GoBack(false, false);
            }
            else
            {
                if (CategoryToReinforce == null)
                {
                    return;
                }

                // Non-premium users take the same path as tapping a category, so the availability
                // check also applies to CategoryToReinforce.
                await CategorySelectedAction(CategoryToReinforce);
            }
        }

        private async Task CategorySelectedAction(CategoryModel categoriesModel)
        {
            if (categoriesModel == null || !categoriesModel.Available)
            {
                // A null category also reaches this call. Navigation to SubscriptionPackPage
                // happens only when the call returns true.
                if(await _journeySource.CheckPremiumBlockedCategory(PopupService, categoriesModel))
                {
                    await NavigationService.NavigateAsync("SubscriptionPackPage");
                }
            }
            else
            {
                // Available categories open MapDetailPage, with the model passed under the
                // "Category" key.
                await NavigationService.NavigateAsync("MapDetailPage", new NavigationParameters { { "Category", categoriesModel } });
            }
        }

        private async Task WhatAreMapsAction()
        {
            // The explanation is left to the journey source, which receives PopupService.
            await _journeySource.JourneyInformation(PopupService);
        }
    }
}
