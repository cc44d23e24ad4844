/*
 * Wraps an existing Java PushConstants object for managed code, pointing JNI member lookup and the
 * threshold type at this wrapper.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using Android.Runtime;
using Java.Interop;

namespace Com.Meizu.Cloud.Pushsdk.Constants {
    [global::Android.Runtime.Register ("com/meizu/cloud/pushsdk/constants/PushConstants", DoNotGenerateAcw=true)]
    internal class PushConstantsInvoker : PushConstants
    {
        /// <summary>
        /// One lookup table shared by every instance, keyed to the Java class name and this type.
        /// </summary>
        static readonly JniPeerMembers _members = new XAPeerMembers ("com/meizu/cloud/pushsdk/constants/PushConstants", typeof (PushConstantsInvoker));

        /// <summary>
        /// transfer tells the base how to take ownership of handle.
        /// </summary>
        public PushConstantsInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {}

        [DebuggerBrowsable (DebuggerBrowsableState.Never)]
        [EditorBrowsable (EditorBrowsableState.Never)]
        public override global::Java.Interop.JniPeerMembers JniPeerMembers {
            get { return _members; }
        }

        [DebuggerBrowsable (DebuggerBrowsableState.Never)]
        [EditorBrowsable (EditorBrowsableState.Never)]
        protected override global::System.Type ThresholdType {
            // Yields PushConstantsInvoker, the type given to _members.
            get { return _members.ManagedPeerType; }
        }
    }
}
