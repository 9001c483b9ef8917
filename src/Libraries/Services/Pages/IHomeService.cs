/*
 * Supplies one greeting string.
 */
namespace velvivan.Libraries.Services.Pages;

public interface IHomeService
{
	string GetGreeting();
}
