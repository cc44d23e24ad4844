/*
 * Declares the .NET view of the Java interface cn.jpush.android.api.PushNotificationBuilder, so
 * managed code can call a Java implementation or supply one that Java calls. Each Register
 * attribute pairs a member with its Java method name and JNI signature. The third argument names
 * the handler getter, plus the type and assembly that hold it. Both BuildNotification overloads
 * bind to the Java name buildNotification, so only their signatures tell them apart.
 * "(Ljava/util/Map;)Landroid/app/Notification;" takes one java.util.Map and returns an
 * android.app.Notification. Each signature must match the Java declaration exactly.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace CN.Jpush.Android.Api {

	// Metadata.xml XPath interface reference: path="/api/package[@name='cn.jpush.android.api']/interface[@name='PushNotificationBuilder']"
	[global::Android.Runtime.Register ("cn/jpush/android/api/PushNotificationBuilder", "", "CN.Jpush.Android.Api.IPushNotificationBuilderInvoker")]
	public interface IPushNotificationBuilder : global::Android.Runtime.IJavaObject, IDisposable, global::Java.Interop.IJavaPeerable {
		
		/// <summary>
		/// Binds only the getter, getDeveloperArg0, with signature "()Ljava/lang/String;": no
		/// arguments, returning a Java String seen as a C# string. With no setter declared,
		/// implementers supply just the read.
		/// </summary>
		string DeveloperArg0 {
			// Metadata.xml XPath method reference: path="/api/package[@name='cn.jpush.android.api']/interface[@name='PushNotificationBuilder']/method[@name='getDeveloperArg0' and count(parameter)=0]"
			[Register ("getDeveloperArg0", "()Ljava/lang/String;", "GetGetDeveloperArg0Handler:CN.Jpush.Android.Api.IPushNotificationBuilderInvoker, MeldaVo.Android")] get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='cn.jpush.android.api']/interface[@name='PushNotificationBuilder']/method[@name='buildNotification' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='cn.jpush.android.api.NotificationMessage']]"
		[Register ("buildNotification", "(Landroid/content/Context;Lcn/jpush/android/api/NotificationMessage;)Landroid/app/Notification;", "GetBuildNotification_Landroid_content_Context_Lcn_jpush_android_api_NotificationMessage_Handler:CN.Jpush.Android.Api.IPushNotificationBuilderInvoker, MeldaVo.Android")]
		global::Android.App.Notification BuildNotification (global::Android.Content.Context p0, global::CN.Jpush.Android.Api.NotificationMessage p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='cn.jpush.android.api']/interface[@name='PushNotificationBuilder']/method[@name='buildNotification' and count(parameter)=1 and parameter[1][@type='java.util.Map&lt;java.lang.String, java.lang.String&gt;']]"
		[Register ("buildNotification", "(Ljava/util/Map;)Landroid/app/Notification;", "GetBuildNotification_Ljava_util_Map_Handler:CN.Jpush.Android.Api.IPushNotificationBuilderInvoker, MeldaVo.Android")]
		global::Android.App.Notification BuildNotification (System.Collections.Generic.IDictionary<string, string>? p0);

	}
}
