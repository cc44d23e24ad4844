using System;
using Android.Runtime;
using Java.Interop;

namespace CN.Jpush.Android.Ups {
	// Metadata.xml XPath interface reference: path="/api/package[@name='cn.jpush.android.ups']/interface[@name='ICallbackResult']"
	[global::Android.Runtime.Register ("cn/jpush/android/ups/ICallbackResult", "", "CN.Jpush.Android.Ups.ICallbackResultInvoker")]
	[global::Java.Interop.JavaTypeParameters (new string [] {"R"})]
	public interface ICallbackResult : global::Android.Runtime.IJavaObject, IDisposable, global::Java.Interop.IJavaPeerable {
		
		// Metadata.xml XPath method reference: path="/api/package[@name='cn.jpush.android.ups']/interface[@name='ICallbackResult']/method[@name='onResult' and count(parameter)=1 and parameter[1][@type='R']]"
		[Register ("onResult", "(Ljava/lang/Object;)V", "GetOnResult_Ljava_lang_Object_Handler:CN.Jpush.Android.Ups.ICallbackResultInvoker, MeldaVo.Android")]
		void OnResult (global::Java.Lang.Object? p0);

	}
}
