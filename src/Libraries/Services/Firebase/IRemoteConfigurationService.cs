/*
 * Fetches and activates remote configuration, and reads a value by key as the type requested by
 * the type argument.
 */
using System.Threading.Tasks;

namespace velvivan.Libraries.Services.Firebase
{
	public interface IRemoteConfigurationService
    {
        Task FetchAndActivateAsync();
        Task<TInput> GetAsync<TInput>(string key);
    }
}
