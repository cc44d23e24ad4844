/*
 * Declares the push operations each platform must implement: starting the service, managing
 * aliases and tags, reading the registration ID, setting or clearing badges and notifications, and
 * checking permission asynchronously.
 */
using System.Threading.Tasks;

namespace MeldaVo
{
	public interface IJiguangServicePlatformPrototype
	{
		void StartService();
		int SetAlias(string alias);
		int DeleteAlias();
		int GetAlias();
		int AddTags(string[] tags);
		int SetTags(string[] tags);
		int DeleteTags(string[] tags);
		int CleanTags();
		int GetAllTags();

		/// <summary>
		/// 设备注册时，得到的 RegisterId
		/// </summary>
		string GetRegistrationID();
		bool SetBadge(int badgeNumber);
		void ClearAppIconBadge();
		void ClearAllNotifications();
		Task<bool> HasPermission();
	}
}
