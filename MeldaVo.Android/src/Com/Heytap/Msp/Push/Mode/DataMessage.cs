/*
 * Wraps the Java type com/heytap/msp/push/mode/DataMessage for managed callers; the static
 * peer-member table feeds the JniPeerMembers and threshold overrides, and instances are built
 * through the protected handle constructor.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Heytap.Msp.Push.Mode {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.heytap.msp.push.mode']/class[@name='DataMessage']"
	[global::Android.Runtime.Register ("com/heytap/msp/push/mode/DataMessage", DoNotGenerateAcw=true)]
	public partial class DataMessage : global::Java.Lang.Object {
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/heytap/msp/push/mode/DataMessage", typeof (DataMessage));

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			// Returns the shared table rather than a new one, so every instance reuses the same
			// class and member lookups.
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			// Handle of the Java class that the table resolved from the registered name.
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			// The managed type given to the table when it was built, here DataMessage itself.
			get { return _members.ManagedPeerType; }
		}

		protected DataMessage (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
