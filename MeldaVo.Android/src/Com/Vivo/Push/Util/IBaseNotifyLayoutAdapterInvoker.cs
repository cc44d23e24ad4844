/*
 * Declares the managed interface bound to the Java interface
 * com.vivo.push.util.BaseNotifyLayoutAdapter. Three read-only int properties map to Java getters
 * with signature "()I", and Init binds to init taking a Context. Every connector string points at
 * a handler on IBaseNotifyLayoutAdapterInvoker in the MeldaVo.Android assembly.
 */
using System;
using Android.Runtime;

namespace Com.Vivo.Push.Util {

	// Metadata.xml XPath interface reference: path="/api/package[@name='com.vivo.push.util']/interface[@name='BaseNotifyLayoutAdapter']"
	[global::Android.Runtime.Register ("com/vivo/push/util/BaseNotifyLayoutAdapter", "", "Com.Vivo.Push.Util.IBaseNotifyLayoutAdapterInvoker")]
	public interface IBaseNotifyLayoutAdapter : global::Android.Runtime.IJavaObject, IDisposable, global::Java.Interop.IJavaPeerable {
		
		/// <summary>
		/// Bound to getNotificationLayout. It has no parameters and returns a Java int, exposed as
		/// a C# int.
		/// </summary>
		int NotificationLayout {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.vivo.push.util']/interface[@name='BaseNotifyLayoutAdapter']/method[@name='getNotificationLayout' and count(parameter)=0]"
			[Register ("getNotificationLayout", "()I", "GetGetNotificationLayoutHandler:Com.Vivo.Push.Util.IBaseNotifyLayoutAdapterInvoker, MeldaVo.Android")] get;
		}

		/// <summary>
		/// Bound to getSuitIconId with signature "()I". Only a getter exists, so Java never sets
		/// this value through the interface.
		/// </summary>
		int SuitIconId {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.vivo.push.util']/interface[@name='BaseNotifyLayoutAdapter']/method[@name='getSuitIconId' and count(parameter)=0]"
			[Register ("getSuitIconId", "()I", "GetGetSuitIconIdHandler:Com.Vivo.Push.Util.IBaseNotifyLayoutAdapterInvoker, MeldaVo.Android")] get;
		}

		/// <summary>
		/// Bound to getTitleColor. The int is returned exactly as Java gives it, with no conversion
		/// to a managed color type.
		/// </summary>
		int TitleColor {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.vivo.push.util']/interface[@name='BaseNotifyLayoutAdapter']/method[@name='getTitleColor' and count(parameter)=0]"
			[Register ("getTitleColor", "()I", "GetGetTitleColorHandler:Com.Vivo.Push.Util.IBaseNotifyLayoutAdapterInvoker, MeldaVo.Android")] get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.vivo.push.util']/interface[@name='BaseNotifyLayoutAdapter']/method[@name='init' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register ("init", "(Landroid/content/Context;)V", "GetInit_Landroid_content_Context_Handler:Com.Vivo.Push.Util.IBaseNotifyLayoutAdapterInvoker, MeldaVo.Android")]
		void Init (global::Android.Content.Context? p0);

	}
}
