/*
 * Turns a page name received as the command parameter into a relative navigation call, and sets
 * the light status style when the page appears. Only the four listed names navigate; any other
 * string, including null, is ignored.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Models.User;
using velvivan.Utils;

namespace velvivan.ViewModels
{
    public class TemplatePageViewModel : ViewModelBase
    {
        private DelegateCommand<string> _navigationCommand;
        public DelegateCommand<string> NavigationCommand
        {
            get => _navigationCommand;
            set
            {
                if (Equals(_navigationCommand, value)) return;
                _navigationCommand = value;
                OnPropertyChanged(nameof(NavigationCommand));
            }
        }

        public TemplatePageViewModel(INavigationService navigationService, IEventAggregator eventAggregator ,IPopupService popupService, IUserSource userSource) : base(navigationService, eventAggregator ,popupService, userSource)
        {
            // The command passes its string parameter straight to NavigationAction.
            NavigationCommand = new DelegateCommand<string>(async x => await NavigationAction(x));
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            AppStyleStatusHelper.Change(EventAggregator, Constants.Enums.AppStyle.Light);
        }

        private async Task NavigationAction(string templateTypes)
        {
            // Each accepted name maps to itself, so the switch works as an allow-list. Unknown
            // names and null hit the discard arm and yield an empty string.
            var title = templateTypes switch
            {
                "AvatarsPage" => "AvatarsPage",
                "BlursPage" => "BlursPage",
                "LabelsPage"=> "LabelsPage",
                "EntriesPage"=> "EntriesPage",
                _ => string.Empty
            };

            if (string.IsNullOrEmpty(title))
                return;

            // The route is relative, so the chosen page is pushed onto the current navigation
            // stack.
            await NavigationService.NavigateAsync(title);
        }
    }
}
