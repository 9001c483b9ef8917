/*
 * Acts on a setting chosen by name for a user. The navigation service is optional and defaults to
 * null, and the subject and body default to empty strings.
 */
using System.Threading.Tasks;
using Prism.Navigation;
using velvivan.Models.User;

namespace velvivan.Libraries.Services.OptionsSettingsNavigations;

public interface IOptionsSettingsNavigations
{
	Task SelectedOptionSetting(string optionsSetting, UserModel user, INavigationService navigationService = null, string subject = "", string body = "");
}
