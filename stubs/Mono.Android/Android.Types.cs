// Stands in for the Android.App, Android.Content and Android.OS types of Mono.Android that the binding code in
// MeldaVo.Android names (as parameter and return types only).
using System;
using Android.Runtime;
using Java.Interop;

namespace Android.App
{
    public class Notification : Java.Lang.Object
    {
        protected Notification(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }
}

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        protected Context(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }
}

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
        internal Bundle(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }

    public interface IInterface : IJavaObject, IJavaPeerable
    {
    }

    public interface IBinder : IJavaObject, IJavaPeerable
    {
    }
}
