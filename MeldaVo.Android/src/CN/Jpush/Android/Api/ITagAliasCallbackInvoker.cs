using System;
using System.Collections.Generic;
using Android.Runtime;

namespace CN.Jpush.Android.Api {

	// Metadata.xml XPath interface reference: path="/api/package[@name='cn.jpush.android.api']/interface[@name='TagAliasCallback']"
	[global::Android.Runtime.Register ("cn/jpush/android/api/TagAliasCallback", "", "CN.Jpush.Android.Api.ITagAliasCallbackInvoker")]
	public interface ITagAliasCallback : global::Android.Runtime.IJavaObject, IDisposable, global::Java.Interop.IJavaPeerable {
		
		// Metadata.xml XPath method reference: path="/api/package[@name='cn.jpush.android.api']/interface[@name='TagAliasCallback']/method[@name='gotResult' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.util.Set&lt;java.lang.String&gt;']]"
		[Register ("gotResult", "(ILjava/lang/String;Ljava/util/Set;)V", "GetGotResult_ILjava_lang_String_Ljava_util_Set_Handler:CN.Jpush.Android.Api.ITagAliasCallbackInvoker, MeldaVo.Android")]
		void GotResult (int p0, string? p1, System.Collections.Generic.ICollection<string>? p2);

	}
}
