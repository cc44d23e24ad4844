/*
 * Declares the managed form of the Java interface cn/jiguang/android/IDataShare, an Android
 * IInterface whose four methods pass strings, Bundle objects and binders. When a Java object
 * implementing it reaches managed code, the runtime wraps it in the IDataShareInvoker named on the
 * interface. A managed implementer must supply all four methods plus AsBinder from IInterface.
 * Because the interface requires IJavaObject and IJavaPeerable, that implementer must also be a
 * Java peer, usually by deriving from Java.Lang.Object.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace CN.Jiguang.Android {

	/// <summary>
	/// The JNI name must match the Java interface exactly. The empty second argument is the
	/// signature, which types do not use. The third argument names the invoker type used for
	/// wrapping.
	/// </summary>
	[global::Android.Runtime.Register ("cn/jiguang/android/IDataShare", "", "CN.Jiguang.Android.IDataShareInvoker")]
	public interface IDataShare : global::Android.OS.IInterface, global::Android.Runtime.IJavaObject, IDisposable, IJavaPeerable
	{
		/// <summary>
		/// Handler strings take the form method:type, assembly and are resolved by name. Renaming
		/// IDataShareInvoker or the MeldaVo.Android assembly breaks calls from Java into managed
		/// implementations. Bind receives another IDataShare as p0, which may be a Java object
		/// wrapped by the invoker rather than a managed one.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "AOT+Linker only analyzes every [Register] method.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2072:Target parameter argument does not satisfy 'DynamicallyAccessedMembersAttribute' in call to target method. The return value of the source method does not have matching annotations.", Justification = "AOT+Linker only analyzes every [Register] method.")]
		[global::Android.Runtime.Register ("bind", "(Lcn/jiguang/android/IDataShare;Ljava/lang/String;)Ljava/lang/String;", "GetBind_Lcn_jiguang_android_IDataShare_Ljava_lang_String_Handler:CN.Jiguang.Android.IDataShareInvoker, MeldaVo.Android")]
		string? Bind (global::CN.Jiguang.Android.IDataShare? p0, string? p1);

		/// <summary>
		/// Takes two strings and a Bundle and returns a Bundle. The result is a managed wrapper
		/// over a Java object and may be null, as the nullable return type allows.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "AOT+Linker only analyzes every [Register] method.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2072:Target parameter argument does not satisfy 'DynamicallyAccessedMembersAttribute' in call to target method. The return value of the source method does not have matching annotations.", Justification = "AOT+Linker only analyzes every [Register] method.")]
		[global::Android.Runtime.Register ("execute", "(Ljava/lang/String;Ljava/lang/String;Landroid/os/Bundle;)Landroid/os/Bundle;", "GetExecute_Ljava_lang_String_Ljava_lang_String_Landroid_os_Bundle_Handler:CN.Jiguang.Android.IDataShareInvoker, MeldaVo.Android")]
		global::Android.OS.Bundle? Execute (string? p0, string? p1, global::Android.OS.Bundle? p2);

		/// <summary>
		/// The return type Landroid/os/IBinder; in the signature string must stay in step with the
		/// C# IBinder return type, or the lookup fails.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "AOT+Linker only analyzes every [Register] method.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2072:Target parameter argument does not satisfy 'DynamicallyAccessedMembersAttribute' in call to target method. The return value of the source method does not have matching annotations.", Justification = "AOT+Linker only analyzes every [Register] method.")]
		[global::Android.Runtime.Register ("getBinderByType", "(Ljava/lang/String;Ljava/lang/String;)Landroid/os/IBinder;", "GetGetBinderByType_Ljava_lang_String_Ljava_lang_String_Handler:CN.Jiguang.Android.IDataShareInvoker, MeldaVo.Android")]
		global::Android.OS.IBinder? GetBinderByType (string? p0, string? p1);

		/// <summary>
		/// Returns nothing, matching the trailing V in its JNI signature. Its arguments have the
		/// same shape as Execute's, but nothing comes back to the caller.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "AOT+Linker only analyzes every [Register] method.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2072:Target parameter argument does not satisfy 'DynamicallyAccessedMembersAttribute' in call to target method. The return value of the source method does not have matching annotations.", Justification = "AOT+Linker only analyzes every [Register] method.")]
		[global::Android.Runtime.Register ("onAction", "(Ljava/lang/String;Ljava/lang/String;Landroid/os/Bundle;)V", "GetOnAction_Ljava_lang_String_Ljava_lang_String_Landroid_os_Bundle_Handler:CN.Jiguang.Android.IDataShareInvoker, MeldaVo.Android")]
		void OnAction (string? p0, string? p1, global::Android.OS.Bundle? p2);

	}
}
