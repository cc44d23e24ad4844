/*
 * Binds the Java class com/meizu/cloud/pushsdk/constants/PushConstants as an abstract managed type
 * backed by its peer-member table; it cannot be created directly, so a wrapper must be a subclass
 * passing a Java handle to the protected constructor.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Meizu.Cloud.Pushsdk.Constants {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.meizu.cloud.pushsdk.constants']/class[@name='PushConstants']"
	[global::Android.Runtime.Register ("com/meizu/cloud/pushsdk/constants/PushConstants", DoNotGenerateAcw=true)]
	public abstract partial class PushConstants : global::Java.Lang.Object {
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/meizu/cloud/pushsdk/constants/PushConstants", typeof (PushConstants));

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType both read _members, so the Java class and managed type
		/// they report stay paired.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Passes the handle and its ownership mode straight to Java.Lang.Object, which stores the
		/// reference for this wrapper.
		/// </summary>
		protected PushConstants (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
