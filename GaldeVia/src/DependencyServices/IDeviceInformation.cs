/*
 * Contract for a platform-specific service that reports the device's version as a string.
 */
namespace GaldeVia.DependencyServices
{
	public interface IDeviceInformation
	{
		string GetDeviceVersion();
	}
}
