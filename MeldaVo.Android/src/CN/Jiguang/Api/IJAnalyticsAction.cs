/*
 * Declares the managed form of the Java interface cn/jiguang/api/JAnalyticsAction, with three
 * callbacks. Each callback receives an Android Context, and DispatchStatus also receives a string.
 * Java objects implementing the interface are wrapped by IJAnalyticsActionInvoker. A managed
 * implementer must also be a Java peer, so that Java can call DispatchPause, DispatchResume and
 * DispatchStatus on it through the handlers named in each method's Register attribute.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace CN.Jiguang.Api {

	[global::Android.Runtime.Register ("cn/jiguang/api/JAnalyticsAction", "", "CN.Jiguang.Api.IJAnalyticsActionInvoker")]
	public interface IJAnalyticsAction : global::Android.Runtime.IJavaObject, IDisposable, IJavaPeerable
	{
		// Metadata.xml XPath method reference: path="/api/package[@name='cn.jiguang.api']/interface[@name='JAnalyticsAction']/method[@name='dispatchPause' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "AOT+Linker only analyzes every [Register] method.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2072:Target parameter argument does not satisfy 'DynamicallyAccessedMembersAttribute' in call to target method. The return value of the source method does not have matching annotations.", Justification = "AOT+Linker only analyzes every [Register] method.")]
		[global::Android.Runtime.Register ("dispatchPause", "(Landroid/content/Context;)V", "GetDispatchPause_Landroid_content_Context_Handler:CN.Jiguang.Api.IJAnalyticsActionInvoker, MeldaVo.Android")]
		void DispatchPause (global::Android.Content.Context? p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='cn.jiguang.api']/interface[@name='JAnalyticsAction']/method[@name='dispatchResume' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "AOT+Linker only analyzes every [Register] method.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2072:Target parameter argument does not satisfy 'DynamicallyAccessedMembersAttribute' in call to target method. The return value of the source method does not have matching annotations.", Justification = "AOT+Linker only analyzes every [Register] method.")]
		[global::Android.Runtime.Register ("dispatchResume", "(Landroid/content/Context;)V", "GetDispatchResume_Landroid_content_Context_Handler:CN.Jiguang.Api.IJAnalyticsActionInvoker, MeldaVo.Android")]
		void DispatchResume (global::Android.Content.Context? p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='cn.jiguang.api']/interface[@name='JAnalyticsAction']/method[@name='dispatchStatus' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='java.lang.String']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "AOT+Linker only analyzes every [Register] method.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2072:Target parameter argument does not satisfy 'DynamicallyAccessedMembersAttribute' in call to target method. The return value of the source method does not have matching annotations.", Justification = "AOT+Linker only analyzes every [Register] method.")]
		[global::Android.Runtime.Register ("dispatchStatus", "(Landroid/content/Context;Ljava/lang/String;)V", "GetDispatchStatus_Landroid_content_Context_Ljava_lang_String_Handler:CN.Jiguang.Api.IJAnalyticsActionInvoker, MeldaVo.Android")]
		void DispatchStatus (global::Android.Content.Context? p0, string? p1);

	}
}
