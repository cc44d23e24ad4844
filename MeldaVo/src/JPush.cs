/*
 * Gives shared code static access to the platform's registered push service implementation.
 */
using Xamarin.Forms;

namespace MeldaVo
{
	public class JPush
	{
		public static IJiguangServicePlatformPrototype Service
		{
			get
			{
				// Resolved on every access; GlobalInstance asks DependencyService for its shared
				// instance rather than a new one.
				return DependencyService.Get<IJiguangServicePlatformPrototype>(DependencyFetchTarget.GlobalInstance);
			}
		}
	}
}
