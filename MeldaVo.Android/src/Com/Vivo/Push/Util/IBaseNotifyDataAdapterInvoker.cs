/*
 * Declares the managed interface bound to the Java interface
 * com.vivo.push.util.BaseNotifyDataAdapter. Its members return int values used when notifications
 * are built. Property getters bind to Java getX methods with signature "()I", meaning no arguments
 * and an int result. GetNotifyMode takes an InsideNotificationItem and returns an int, while Init
 * takes a Context and returns nothing. Every connector string names a handler on
 * IBaseNotifyDataAdapterInvoker in the MeldaVo.Android assembly.
 */
using System;
using Android.Runtime;

namespace Com.Vivo.Push.Util {

	// Metadata.xml XPath interface reference: path="/api/package[@name='com.vivo.push.util']/interface[@name='BaseNotifyDataAdapter']"
	[global::Android.Runtime.Register ("com/vivo/push/util/BaseNotifyDataAdapter", "", "Com.Vivo.Push.Util.IBaseNotifyDataAdapterInvoker")]
	public interface IBaseNotifyDataAdapter : global::Android.Runtime.IJavaObject, IDisposable, global::Java.Interop.IJavaPeerable {
		
		/// <summary>
		/// Read-only and bound to getDefaultNotifyIcon with signature "()I". A Java int and a C#
		/// int are both 32-bit, so the value passes through unchanged.
		/// </summary>
		int DefaultNotifyIcon {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.vivo.push.util']/interface[@name='BaseNotifyDataAdapter']/method[@name='getDefaultNotifyIcon' and count(parameter)=0]"
			[Register ("getDefaultNotifyIcon", "()I", "GetGetDefaultNotifyIconHandler:Com.Vivo.Push.Util.IBaseNotifyDataAdapterInvoker, MeldaVo.Android")] get;
		}

		/// <summary>
		/// Bound to getDefaultSmallIconId, which has the same "()I" shape as the property above.
		/// Java finds the method by the Register name and signature, not by the C# property name,
		/// so renaming the property alone leaves the binding intact.
		/// </summary>
		int DefaultSmallIconId {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.vivo.push.util']/interface[@name='BaseNotifyDataAdapter']/method[@name='getDefaultSmallIconId' and count(parameter)=0]"
			[Register ("getDefaultSmallIconId", "()I", "GetGetDefaultSmallIconIdHandler:Com.Vivo.Push.Util.IBaseNotifyDataAdapterInvoker, MeldaVo.Android")] get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.vivo.push.util']/interface[@name='BaseNotifyDataAdapter']/method[@name='getNotifyMode' and count(parameter)=1 and parameter[1][@type='com.vivo.push.model.InsideNotificationItem']]"
		[Register ("getNotifyMode", "(Lcom/vivo/push/model/InsideNotificationItem;)I", "GetGetNotifyMode_Lcom_vivo_push_model_InsideNotificationItem_Handler:Com.Vivo.Push.Util.IBaseNotifyDataAdapterInvoker, MeldaVo.Android")]
		int GetNotifyMode (global::Com.Vivo.Push.Model.InsideNotificationItem? p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.vivo.push.util']/interface[@name='BaseNotifyDataAdapter']/method[@name='init' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register ("init", "(Landroid/content/Context;)V", "GetInit_Landroid_content_Context_Handler:Com.Vivo.Push.Util.IBaseNotifyDataAdapterInvoker, MeldaVo.Android")]
		void Init (global::Android.Content.Context? p0);

	}
}
