using System.Collections.Generic;

namespace MeldaVo
{
	/// <summary>
	/// 激光推送事件回调函数，在 Service 中，必须用 [Preserve] 特性，否则在 Android 中可能会被裁剪掉而导致事件响应函数无法正确工作
	/// </summary>
	public interface IJiguangEvents
	{
		/// <summary>
		/// 在应用前台收到消息
		/// </summary>
		void OnReceivedMessage(string title, string body, int badgeNumber, Dictionary<string, string> extras);

		/// <summary>
		/// App 处于后台或未启动，收到通知消息，用户点击打开通知
		/// </summary>
		void OnMessageOpened(string title, string body, int badgeNumber, Dictionary<string, string> extras);

		/// <summary>
		/// 获取到 RegistrationID
		/// </summary>
		void OnRegister(string registrationId);

		/// <summary>
		/// The sequence identifies which alias call this result answers; compare ResCode against
		/// the platform's success code.
		/// </summary>
		void OnAliasResult(int ResCode, string alias, int sequence);

		/// <summary>
		/// Same pattern as alias results: match sequence to the int returned by the tag call that
		/// started it.
		/// </summary>
		void OnTagResult(int ResCode, string[] tags, int sequence);
	}
}
