/*
 * Exposes the Java class com/vivo/push/model/UnvarnishedMessage to managed code as a wrapper type,
 * built from a shared peer-member table, overrides that hand the table, its class handle and its
 * type to the base object, and a constructor for wrapping Java-side objects.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Vivo.Push.Model {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.vivo.push.model']/class[@name='UnvarnishedMessage']"
	[global::Android.Runtime.Register ("com/vivo/push/model/UnvarnishedMessage", DoNotGenerateAcw=true)]
	public partial class UnvarnishedMessage : global::Java.Lang.Object {
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/vivo/push/model/UnvarnishedMessage", typeof (UnvarnishedMessage));

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			// Read from the table on each call, so it stays tied to the class registered in
			// _members.
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Protected, so outside code cannot call it; the runtime uses it to wrap a Java object
		/// with the given handle.
		/// </summary>
		protected UnvarnishedMessage (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
