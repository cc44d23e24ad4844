/*
 * Declares the managed form of the Java callback interface cn/jiguang/api/ReportCallBack, whose
 * single method OnFinish receives one Java int.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace CN.Jiguang.Api {

	/// <summary>
	/// Java objects implementing this are wrapped by IReportCallBackInvoker. A managed implementer,
	/// which must be a Java peer, is called from Java through the handler that OnFinish names in
	/// that same type.
	/// </summary>
	[global::Android.Runtime.Register ("cn/jiguang/api/ReportCallBack", "", "CN.Jiguang.Api.IReportCallBackInvoker")]
	public interface IReportCallBack : global::Android.Runtime.IJavaObject, IDisposable, IJavaPeerable
	{
		// Metadata.xml XPath method reference: path="/api/package[@name='cn.jiguang.api']/interface[@name='ReportCallBack']/method[@name='onFinish' and count(parameter)=1 and parameter[1][@type='int']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "AOT+Linker only analyzes every [Register] method.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2072:Target parameter argument does not satisfy 'DynamicallyAccessedMembersAttribute' in call to target method. The return value of the source method does not have matching annotations.", Justification = "AOT+Linker only analyzes every [Register] method.")]
		[global::Android.Runtime.Register ("onFinish", "(I)V", "GetOnFinish_IHandler:CN.Jiguang.Api.IReportCallBackInvoker, MeldaVo.Android")]
		void OnFinish (int p0);

	}
}
