using System;
using Android.Runtime;

namespace Com.Vivo.Vms {

	// Metadata.xml XPath interface reference: path="/api/package[@name='com.vivo.vms']/interface[@name='IPCCallback']"
	[global::Android.Runtime.Register ("com/vivo/vms/IPCCallback", "", "Com.Vivo.Vms.IPCCallbackInvoker")]
	public interface IPCCallback : global::Android.OS.IInterface, global::Android.Runtime.IJavaObject, IDisposable, global::Java.Interop.IJavaPeerable {
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.vivo.vms']/interface[@name='IPCCallback']/method[@name='call' and count(parameter)=1 and parameter[1][@type='android.os.Bundle']]"
		[Register ("call", "(Landroid/os/Bundle;)V", "GetCall_Landroid_os_Bundle_Handler:Com.Vivo.Vms.IPCCallbackInvoker, MeldaVo.Android")]
		void Call (global::Android.OS.Bundle? p0);

	}

	// Metadata.xml XPath interface reference: path="/api/package[@name='com.vivo.vms']/interface[@name='IPCInvoke']"
	[global::Android.Runtime.Register ("com/vivo/vms/IPCInvoke", "", "Com.Vivo.Vms.IPCInvokeInvoker")]
	public interface IPCInvoke : global::Android.OS.IInterface, global::Android.Runtime.IJavaObject, IDisposable, global::Java.Interop.IJavaPeerable {
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.vivo.vms']/interface[@name='IPCInvoke']/method[@name='asyncCall' and count(parameter)=2 and parameter[1][@type='android.os.Bundle'] and parameter[2][@type='com.vivo.vms.IPCCallback']]"
		[Register ("asyncCall", "(Landroid/os/Bundle;Lcom/vivo/vms/IPCCallback;)Landroid/os/Bundle;", "GetAsyncCall_Landroid_os_Bundle_Lcom_vivo_vms_IPCCallback_Handler:Com.Vivo.Vms.IPCInvokeInvoker, MeldaVo.Android")]
		global::Android.OS.Bundle? AsyncCall (global::Android.OS.Bundle? p0, global::Com.Vivo.Vms.IPCCallback? p1);

	}
}
