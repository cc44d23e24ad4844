using System;
using Android.Runtime;

namespace Com.Heytap.Msp.Push.Callback {

	// Metadata.xml XPath interface reference: path="/api/package[@name='com.heytap.msp.push.callback']/interface[@name='ICallBackResultService']"
	[global::Android.Runtime.Register ("com/heytap/msp/push/callback/ICallBackResultService", "", "Com.Heytap.Msp.Push.Callback.ICallBackResultServiceInvoker")]
	public interface ICallBackResultService : global::Android.Runtime.IJavaObject, IDisposable, global::Java.Interop.IJavaPeerable {
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.heytap.msp.push.callback']/interface[@name='ICallBackResultService']/method[@name='onGetNotificationStatus' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='int']]"
		[Register ("onGetNotificationStatus", "(II)V", "GetOnGetNotificationStatus_IIHandler:Com.Heytap.Msp.Push.Callback.ICallBackResultServiceInvoker, MeldaVo.Android")]
		void OnGetNotificationStatus (int p0, int p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.heytap.msp.push.callback']/interface[@name='ICallBackResultService']/method[@name='onGetPushStatus' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='int']]"
		[Register ("onGetPushStatus", "(II)V", "GetOnGetPushStatus_IIHandler:Com.Heytap.Msp.Push.Callback.ICallBackResultServiceInvoker, MeldaVo.Android")]
		void OnGetPushStatus (int p0, int p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.heytap.msp.push.callback']/interface[@name='ICallBackResultService']/method[@name='onRegister' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='java.lang.String']]"
		[Register ("onRegister", "(ILjava/lang/String;)V", "GetOnRegister_ILjava_lang_String_Handler:Com.Heytap.Msp.Push.Callback.ICallBackResultServiceInvoker, MeldaVo.Android")]
		void OnRegister (int p0, string? p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.heytap.msp.push.callback']/interface[@name='ICallBackResultService']/method[@name='onSetPushTime' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='java.lang.String']]"
		[Register ("onSetPushTime", "(ILjava/lang/String;)V", "GetOnSetPushTime_ILjava_lang_String_Handler:Com.Heytap.Msp.Push.Callback.ICallBackResultServiceInvoker, MeldaVo.Android")]
		void OnSetPushTime (int p0, string? p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.heytap.msp.push.callback']/interface[@name='ICallBackResultService']/method[@name='onUnRegister' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("onUnRegister", "(I)V", "GetOnUnRegister_IHandler:Com.Heytap.Msp.Push.Callback.ICallBackResultServiceInvoker, MeldaVo.Android")]
		void OnUnRegister (int p0);

	}
}
