/*
 * Returns an identifier string for the device.
 */
namespace velvivan.Libraries.Services.Utils.Contracts
{
	public interface IGetDeviceInfo
	{
		string GetDeviceId();
	}
}
