/*
 * Declares a managed binding for a Java push callback, so a Java object can hand managed code a
 * context and a data message through the invoker type named below.
 */
using Android.Runtime;

namespace Com.Heytap.Msp.Push.Callback
{
	[global::Android.Runtime.Register("com/heytap/msp/push/callback/IDataMessageCallBackService", "", "Com.Heytap.Msp.Push.Callback.IDataMessageCallBackServiceInvoker")]
	public interface IDataMessageCallBackService : global::Android.Runtime.IJavaObject, global::Java.Interop.IJavaPeerable
	{
		/// <summary>
		/// The JNI signature takes a Context and a DataMessage and returns void; the handler is
		/// looked up on the invoker inside MeldaVo.Android, so both names must stay in step.
		/// </summary>
		[global::Android.Runtime.Register ("processMessage", "(Landroid/content/Context;Lcom/heytap/msp/push/mode/DataMessage;)V", "GetProcessMessage_Landroid_content_Context_Lcom_heytap_msp_push_mode_DataMessage_Handler:Com.Heytap.Msp.Push.Callback.IDataMessageCallBackServiceInvoker, MeldaVo.Android")]
		void ProcessMessage (global::Android.Content.Context p0, global::Com.Heytap.Msp.Push.Mode.DataMessage p1);
	}
}
