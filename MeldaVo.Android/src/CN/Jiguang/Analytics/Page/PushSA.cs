/*
 * Wraps the Java class cn/jiguang/analytics/page/PushSA so managed code can use it through JNI.
 * Each property and method forwards to the Java member named by the "name.signature" key it passes
 * to the shared _members table, which looks up and caches the JNI IDs. Calls also run the other
 * way. When a managed subclass overrides a member, Java reaches it through the matching n_*
 * method, which the runtime finds through the handler name in the Register attribute and the
 * delegate that the Get*Handler method builds. Nothing read or written through the properties is
 * cached here, so every access is a JNI call. Instances only come from Instance or from the
 * runtime.
 */
using System;
using System.Text;
using Android.Runtime;
using Java.Interop;

namespace CN.Jiguang.Analytics.Page {
	/// <summary>
	/// DoNotGenerateAcw tells the build not to emit a Java wrapper class, because the Java class
	/// named here already exists. That name must match it exactly, or every _members lookup fails.
	/// </summary>
	[global::Android.Runtime.RegisterAttribute ("cn/jiguang/analytics/page/PushSA", DoNotGenerateAcw=true)]
	public class PushSA : global::Java.Lang.Object {
		/// <summary>
		/// These constants mirror Java static final fields by name. As C# const values they are
		/// copied into calling code at compile time, so they must be kept in step with the Java
		/// library by hand, and changing one here does not change what Java itself uses.
		/// </summary>
		[Register ("CACHE_PATH")]
		public const string CachePath = "push_stat_cache.json";
		[Register ("REPORT_ACTIVE_LAUNCH")]
		public const string ReportActiveLaunch = "active_launch";
		[Register ("REPORT_ACTIVE_TERMINATE")]
		public const string ReportActiveTerminate = "active_terminate";
		/// <summary>
		/// Reads and writes the Java static field isOnPauseInvoke directly. The ".Z" suffix is the
		/// JNI descriptor for boolean and must match the field's Java type. Nothing is held on the
		/// managed side, so each get or set is its own JNI call on the live field.
		/// </summary>
		[Register ("isOnPauseInvoke")]
		public static bool IsOnPauseInvoke {
			get {
				return _members.StaticFields.GetBooleanValue ("isOnPauseInvoke.Z");
			}
			set {
				_members.StaticFields.SetValue ("isOnPauseInvoke.Z", value);
			}
		}

		/// <summary>
		/// Same pattern as IsOnPauseInvoke but for the separate isOnResumeInvoke field. Neither
		/// accessor touches the other flag.
		/// </summary>
		[Register ("isOnResumeInvoke")]
		public static bool IsOnResumeInvoke {
			get {
				return _members.StaticFields.GetBooleanValue ("isOnResumeInvoke.Z");
			}
			set {
				_members.StaticFields.SetValue ("isOnResumeInvoke.Z", value);
			}
		}

		/// <summary>
		/// JNI handle of the Java class, taken from the peer type that _members already holds.
		/// Reading Handle creates no new reference, so callers do not own it and must not delete
		/// it.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Hands the base Java.Lang.Object machinery this class's member table, so members it
		/// resolves are looked up on the PushSA Java class rather than on java/lang/Object.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA only calls this in static constructor, and preserves just the static constructor + ctor + registered methods.")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Both thresholds name this bound class. Base-class code compares an object's runtime type
		/// against them to tell a plain wrapper apart from a managed subclass of PushSA.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "MonoAndroid doesn't support trimming. This code is only used in Release mode, and marking this code probably is not feasible.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067:UnrecognizedReflectionPattern", Justification = "MonoAndroid doesn't support trimming. This code is only used in Release mode, and marking this code probably is not feasible.")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Managed counterpart of ThresholdClass, and it comes from the same _members table.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA only calls this in static constructor, and preserves just the static constructor + ctor + registered methods.")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Built once for the type and shared by every instance. Each "name.signature" key below is
		/// resolved on first use and then cached, so a mistyped key only fails when that member is
		/// first called, as a Java exception rather than a compile error.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("cn/jiguang/analytics/page/PushSA", typeof (PushSA));

		/// <summary>
		/// Only wraps a Java object that already exists. The runtime calls it with a JNI handle
		/// when a PushSA reference first reaches managed code, and transfer says whether the
		/// wrapper takes over that reference. With no public constructor, managed code gets an
		/// object through Instance.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "AOT+Linker only analyzes every [Register] constructor")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2072:Target parameter argument does not satisfy 'DynamicallyAccessedMembersAttribute' in call to target method. The return value of the source method does not have matching annotations.", Justification = "AOT+Linker only analyzes every [Register] constructor.")]
		protected PushSA (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		/// <summary>
		/// Cached callback for Java calls to getInterval. It is kept in a static field so that the
		/// delegate whose function pointer JNI holds is not collected while Java can still call it.
		/// </summary>
		static Delegate? cb_getInterval;
#pragma warning disable 0169
		/// <summary>
		/// Named in the Register attribute on the Interval getter. The runtime calls it by that
		/// name when it registers native methods for a managed subclass. The null check builds the
		/// delegate on first request and reuses it after that.
		/// </summary>
		static Delegate GetGetIntervalHandler ()
		{
			if (cb_getInterval is null)
				cb_getInterval = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_J) n_GetInterval);
			return cb_getInterval;
		}

		/// <summary>
		/// Entry point from Java. native__this is mapped to its managed peer with DoNotTransfer
		/// because JNI still owns that local reference. Calling the virtual Interval then runs the
		/// subclass override.
		/// </summary>
		static long n_GetInterval (IntPtr jnienv, IntPtr native__this)
		{
			global::CN.Jiguang.Analytics.Page.PushSA __this = global::Java.Lang.Object.GetObject<global::CN.Jiguang.Analytics.Page.PushSA> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.Interval;
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter counterpart of cb_getInterval, registered for setInterval with signature (J)V.
		/// </summary>
		static Delegate? cb_setInterval_J;
#pragma warning disable 0169
		static Delegate GetSetInterval_JHandler ()
		{
			if (cb_setInterval_J is null)
				cb_setInterval_J = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPJ_V) n_SetInterval_J);
			return cb_setInterval_J;
		}

		/// <summary>
		/// p0 arrives as a Java long and is assigned through the virtual property, so the subclass
		/// override's setter decides what happens to it.
		/// </summary>
		static void n_SetInterval_J (IntPtr jnienv, IntPtr native__this, long p0)
		{
			global::CN.Jiguang.Analytics.Page.PushSA __this = global::Java.Lang.Object.GetObject<global::CN.Jiguang.Analytics.Page.PushSA> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.Interval = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='cn.jiguang.analytics.page']/class[@name='PushSA']/method[@name='getInterval' and count(parameter)=0]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "AOT+Linker only analyzes every [Register] method.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2072:Target parameter argument does not satisfy 'DynamicallyAccessedMembersAttribute' in call to target method. The return value of the source method does not have matching annotations.", Justification = "AOT+Linker only analyzes every [Register] method.")]
		public virtual unsafe long Interval {
			// getInterval takes no arguments, so null is passed as the argument array. The J in
			// the key returns the full 64-bit Java long without narrowing.
			[Register ("getInterval", "()J", "GetGetIntervalHandler")]
			get {
				// On a plain wrapper, InvokeVirtual dispatches virtually. When this object is a
				// managed subclass, it calls the Java implementation non-virtually instead, so an
				// override that calls base.Interval reaches Java rather than looping back into
				// itself.
				return _members.InstanceMethods.InvokeVirtualInt64Method ("getInterval.()J", this, null);
			}
			[Register ("setInterval", "(J)V", "GetSetInterval_JHandler")]
			set {
				// stackalloc gives a one-slot argument array that vanishes when the setter
				// returns. That is enough, because JNI only reads the arguments during the call.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("setInterval.(J)V", this, __args);
			}
		}
		/// <summary>
		/// Cached callback for Java calls to isStatEnable, kept alive for the same reason as
		/// cb_getInterval.
		/// </summary>
		static Delegate? cb_isStatEnable;
#pragma warning disable 0169
		static Delegate GetIsStatEnableHandler ()
		{
			if (cb_isStatEnable is null)
				cb_isStatEnable = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsStatEnable);
			return cb_isStatEnable;
		}

		/// <summary>
		/// Maps the Java this to its managed peer and returns the override's StatEnable value as
		/// the Java boolean result.
		/// </summary>
		static bool n_IsStatEnable (IntPtr jnienv, IntPtr native__this)
		{
			global::CN.Jiguang.Analytics.Page.PushSA __this = global::Java.Lang.Object.GetObject<global::CN.Jiguang.Analytics.Page.PushSA> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.StatEnable;
		}
#pragma warning restore 0169

		static Delegate? cb_setStatEnable_Z;
#pragma warning disable 0169
		static Delegate GetSetStatEnable_ZHandler ()
		{
			if (cb_setStatEnable_Z is null)
				cb_setStatEnable_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_SetStatEnable_Z);
			return cb_setStatEnable_Z;
		}

		/// <summary>
		/// Assigns the Java boolean p0 through the virtual StatEnable setter, so a managed override
		/// receives it.
		/// </summary>
		static void n_SetStatEnable_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::CN.Jiguang.Analytics.Page.PushSA __this = global::Java.Lang.Object.GetObject<global::CN.Jiguang.Analytics.Page.PushSA> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.StatEnable = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='cn.jiguang.analytics.page']/class[@name='PushSA']/method[@name='isStatEnable' and count(parameter)=0]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "AOT+Linker only analyzes every [Register] method.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2072:Target parameter argument does not satisfy 'DynamicallyAccessedMembersAttribute' in call to target method. The return value of the source method does not have matching annotations.", Justification = "AOT+Linker only analyzes every [Register] method.")]
		public virtual unsafe bool StatEnable {
			[Register ("isStatEnable", "()Z", "GetIsStatEnableHandler")]
			get {
				// The Z in the key makes JNI return a boolean, and there are no arguments to pass.
				return _members.InstanceMethods.InvokeVirtualBooleanMethod ("isStatEnable.()Z", this, null);
			}
			[Register ("setStatEnable", "(Z)V", "GetSetStatEnable_ZHandler")]
			set {
				// One stack slot carries the bool to setStatEnable as a Java boolean.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("setStatEnable.(Z)V", this, __args);
			}
		}
		/// <summary>
		/// Static, so its Register names no handler, and Java cannot call back into a managed
		/// override here. Each read calls getInstance across JNI again, since no result is cached
		/// on the managed side.
		/// </summary>
		public static unsafe global::CN.Jiguang.Analytics.Page.PushSA Instance {
			[Register ("getInstance", "()Lcn/jiguang/analytics/page/PushSA;", "")]
			get {
				const string __id = "getInstance.()Lcn/jiguang/analytics/page/PushSA;";
				// The call returns a local reference. GetObject with TransferLocalRef takes it
				// over and releases it, and it returns the existing managed peer if that Java
				// object was wrapped before.
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
				return global::Java.Lang.Object.GetObject<global::CN.Jiguang.Analytics.Page.PushSA> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Cached callback for Java calls to onFragmentPause, with the two-reference shape
		/// _JniMarshal_PPLL_V.
		/// </summary>
		static Delegate? cb_onFragmentPause_Landroid_content_Context_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetOnFragmentPause_Landroid_content_Context_Ljava_lang_String_Handler ()
		{
			if (cb_onFragmentPause_Landroid_content_Context_Ljava_lang_String_ is null)
				cb_onFragmentPause_Landroid_content_Context_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_OnFragmentPause_Landroid_content_Context_Ljava_lang_String_);
			return cb_onFragmentPause_Landroid_content_Context_Ljava_lang_String_;
		}

		/// <summary>
		/// Both arguments arrive as raw handles. The Context handle becomes its managed wrapper,
		/// and a null handle gives null. The Java string is copied into a .NET string.
		/// DoNotTransfer leaves both local references with JNI, which frees them when this native
		/// call returns.
		/// </summary>
		static void n_OnFragmentPause_Landroid_content_Context_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			global::CN.Jiguang.Analytics.Page.PushSA __this = global::Java.Lang.Object.GetObject<global::CN.Jiguang.Analytics.Page.PushSA> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Android.Content.Context? p0 = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_p0, JniHandleOwnership.DoNotTransfer);
			string? p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.OnFragmentPause (p0, p1);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='cn.jiguang.analytics.page']/class[@name='PushSA']/method[@name='onFragmentPause' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='java.lang.String']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "AOT+Linker only analyzes every [Register] method.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2072:Target parameter argument does not satisfy 'DynamicallyAccessedMembersAttribute' in call to target method. The return value of the source method does not have matching annotations.", Justification = "AOT+Linker only analyzes every [Register] method.")]
		[Register ("onFragmentPause", "(Landroid/content/Context;Ljava/lang/String;)V", "GetOnFragmentPause_Landroid_content_Context_Ljava_lang_String_Handler")]
		public virtual unsafe void OnFragmentPause (global::Android.Content.Context? p0, string? p1)
		{
			// Copies p1 into a new Java string local reference before the call. A null p1 is
			// passed as a null reference.
			IntPtr native_p1 = JNIEnv.NewString (p1);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (native_p1);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("onFragmentPause.(Landroid/content/Context;Ljava/lang/String;)V", this, __args);
			} finally {
				// Deleting in finally frees the local reference even if the Java method throws.
				// Without it, repeated calls on a long-lived thread would fill the JNI local
				// reference table.
				JNIEnv.DeleteLocalRef (native_p1);
				// Inside __args, p0 is reachable only through its raw handle. KeepAlive stops the
				// GC from finalizing the Context wrapper and releasing its Java reference before
				// the call has finished.
				GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Same marshalling as the onFragmentPause callback, registered for onFragmentResume.
		/// </summary>
		static Delegate? cb_onFragmentResume_Landroid_content_Context_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetOnFragmentResume_Landroid_content_Context_Ljava_lang_String_Handler ()
		{
			if (cb_onFragmentResume_Landroid_content_Context_Ljava_lang_String_ is null)
				cb_onFragmentResume_Landroid_content_Context_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_OnFragmentResume_Landroid_content_Context_Ljava_lang_String_);
			return cb_onFragmentResume_Landroid_content_Context_Ljava_lang_String_;
		}

		static void n_OnFragmentResume_Landroid_content_Context_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			global::CN.Jiguang.Analytics.Page.PushSA __this = global::Java.Lang.Object.GetObject<global::CN.Jiguang.Analytics.Page.PushSA> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Android.Content.Context? p0 = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_p0, JniHandleOwnership.DoNotTransfer);
			string? p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.OnFragmentResume (p0, p1);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='cn.jiguang.analytics.page']/class[@name='PushSA']/method[@name='onFragmentResume' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='java.lang.String']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "AOT+Linker only analyzes every [Register] method.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2072:Target parameter argument does not satisfy 'DynamicallyAccessedMembersAttribute' in call to target method. The return value of the source method does not have matching annotations.", Justification = "AOT+Linker only analyzes every [Register] method.")]
		[Register ("onFragmentResume", "(Landroid/content/Context;Ljava/lang/String;)V", "GetOnFragmentResume_Landroid_content_Context_Ljava_lang_String_Handler")]
		public virtual unsafe void OnFragmentResume (global::Android.Content.Context? p0, string? p1)
		{
			// Same string lifetime rule as OnFragmentPause: the Java string is created here and
			// deleted in the finally below.
			IntPtr native_p1 = JNIEnv.NewString (p1);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (native_p1);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("onFragmentResume.(Landroid/content/Context;Ljava/lang/String;)V", this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p1);
				GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Cached callback for Java calls to onKillProcess, which passes a single Context handle.
		/// </summary>
		static Delegate? cb_onKillProcess_Landroid_content_Context_;
#pragma warning disable 0169
		static Delegate GetOnKillProcess_Landroid_content_Context_Handler ()
		{
			if (cb_onKillProcess_Landroid_content_Context_ is null)
				cb_onKillProcess_Landroid_content_Context_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnKillProcess_Landroid_content_Context_);
			return cb_onKillProcess_Landroid_content_Context_;
		}

		/// <summary>
		/// Maps the Java this and the Context handle to managed objects, then runs the virtual
		/// OnKillProcess.
		/// </summary>
		static void n_OnKillProcess_Landroid_content_Context_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::CN.Jiguang.Analytics.Page.PushSA __this = global::Java.Lang.Object.GetObject<global::CN.Jiguang.Analytics.Page.PushSA> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Android.Content.Context? p0 = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnKillProcess (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='cn.jiguang.analytics.page']/class[@name='PushSA']/method[@name='onKillProcess' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "AOT+Linker only analyzes every [Register] method.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2072:Target parameter argument does not satisfy 'DynamicallyAccessedMembersAttribute' in call to target method. The return value of the source method does not have matching annotations.", Justification = "AOT+Linker only analyzes every [Register] method.")]
		[Register ("onKillProcess", "(Landroid/content/Context;)V", "GetOnKillProcess_Landroid_content_Context_Handler")]
		public virtual unsafe void OnKillProcess (global::Android.Content.Context? p0)
		{
			// With no string argument there is no local reference to free. The try/finally only
			// keeps p0 alive until the Java call returns.
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("onKillProcess.(Landroid/content/Context;)V", this, __args);
			} finally {
				GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Cached callback for Java calls to onPause, with the same shape as onKillProcess.
		/// </summary>
		static Delegate? cb_onPause_Landroid_content_Context_;
#pragma warning disable 0169
		static Delegate GetOnPause_Landroid_content_Context_Handler ()
		{
			if (cb_onPause_Landroid_content_Context_ is null)
				cb_onPause_Landroid_content_Context_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnPause_Landroid_content_Context_);
			return cb_onPause_Landroid_content_Context_;
		}

		static void n_OnPause_Landroid_content_Context_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::CN.Jiguang.Analytics.Page.PushSA __this = global::Java.Lang.Object.GetObject<global::CN.Jiguang.Analytics.Page.PushSA> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Android.Content.Context? p0 = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnPause (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='cn.jiguang.analytics.page']/class[@name='PushSA']/method[@name='onPause' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "AOT+Linker only analyzes every [Register] method.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2072:Target parameter argument does not satisfy 'DynamicallyAccessedMembersAttribute' in call to target method. The return value of the source method does not have matching annotations.", Justification = "AOT+Linker only analyzes every [Register] method.")]
		[Register ("onPause", "(Landroid/content/Context;)V", "GetOnPause_Landroid_content_Context_Handler")]
		public virtual unsafe void OnPause (global::Android.Content.Context? p0)
		{
			// Same lifetime rule as OnKillProcess: only p0 needs to stay reachable during the
			// call.
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("onPause.(Landroid/content/Context;)V", this, __args);
			} finally {
				GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Cached callback for Java calls to onResume.
		/// </summary>
		static Delegate? cb_onResume_Landroid_content_Context_;
#pragma warning disable 0169
		static Delegate GetOnResume_Landroid_content_Context_Handler ()
		{
			if (cb_onResume_Landroid_content_Context_ is null)
				cb_onResume_Landroid_content_Context_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnResume_Landroid_content_Context_);
			return cb_onResume_Landroid_content_Context_;
		}

		static void n_OnResume_Landroid_content_Context_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::CN.Jiguang.Analytics.Page.PushSA __this = global::Java.Lang.Object.GetObject<global::CN.Jiguang.Analytics.Page.PushSA> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Android.Content.Context? p0 = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnResume (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='cn.jiguang.analytics.page']/class[@name='PushSA']/method[@name='onResume' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "AOT+Linker only analyzes every [Register] method.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2072:Target parameter argument does not satisfy 'DynamicallyAccessedMembersAttribute' in call to target method. The return value of the source method does not have matching annotations.", Justification = "AOT+Linker only analyzes every [Register] method.")]
		[Register ("onResume", "(Landroid/content/Context;)V", "GetOnResume_Landroid_content_Context_Handler")]
		public virtual unsafe void OnResume (global::Android.Content.Context? p0)
		{
			// Same lifetime rule as OnPause: only p0 needs to stay reachable during the call.
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("onResume.(Landroid/content/Context;)V", this, __args);
			} finally {
				GC.KeepAlive (p0);
			}
		}

	}
}
