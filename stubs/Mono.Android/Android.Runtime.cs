// Stands in for the Android.Runtime part of Mono.Android (Xamarin.Android): only the types and members the
// binding code in MeldaVo.Android uses. No Android runtime or Java VM exists here, so whatever needs one throws.
using System;
using Java.Interop;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Constructor, AllowMultiple = false, Inherited = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
            Name = name;
        }

        public RegisterAttribute(string name, string signature, string connector)
            : this(name)
        {
            Signature = signature;
            Connector = connector;
        }

        public string Name { get; }

        public string? Signature { get; set; }

        public string? Connector { get; set; }

        public bool DoNotGenerateAcw { get; set; }
    }

    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
    }

    public static class JNIEnv
    {
        public static string? GetString(IntPtr value, JniHandleOwnership transfer)
        {
            if (value == IntPtr.Zero)
            {
                return null;
            }
            throw JavaVMError.Missing();
        }

        public static IntPtr NewString(string? text)
        {
            if (text == null)
            {
                return IntPtr.Zero;
            }
            throw JavaVMError.Missing();
        }

        public static void DeleteLocalRef(IntPtr handle)
        {
            if (handle != IntPtr.Zero)
            {
                throw JavaVMError.Missing();
            }
        }
    }

    public static class JNINativeWrapper
    {
        // The real wrapper guards the JNI boundary; with no Java caller here the delegate is used as it is.
        public static Delegate CreateDelegate(Delegate dlg)
        {
            return dlg;
        }
    }

    public class XAPeerMembers : JniPeerMembers
    {
        public XAPeerMembers(string jniPeerTypeName, Type managedPeerType)
            : base(jniPeerTypeName, managedPeerType)
        {
        }
    }

    static class JavaVMError
    {
        internal static NotSupportedException Missing()
        {
            return new NotSupportedException("No Java VM runs here.");
        }
    }
}
