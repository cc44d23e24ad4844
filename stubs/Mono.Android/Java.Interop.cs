// Stands in for Java.Interop (shipped with Mono.Android): only the types and members the binding code in MeldaVo.Android
// uses. No Java VM exists here, so member look-ups and calls throw NotSupportedException.
using System;
using System.Runtime.InteropServices;

namespace Java.Interop
{
    public interface IJavaPeerable
    {
        JniObjectReference PeerReference { get; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method, AllowMultiple = false)]
    public sealed class JavaTypeParametersAttribute : Attribute
    {
        public JavaTypeParametersAttribute(string[] typeParameters)
        {
            TypeParameters = typeParameters;
        }

        public string[] TypeParameters { get; }
    }

    public readonly struct JniObjectReference
    {
        public JniObjectReference(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; }
    }

    public sealed class JniType
    {
        /// <summary>
        /// Only stores the name here; the library's constructor looks the class up in the Java VM.
        /// </summary>
        internal JniType(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public JniObjectReference PeerReference => throw Android.Runtime.JavaVMError.Missing();
    }

    /// <summary>
    /// Holds only bool, long and handle values; the library struct also takes the other Java
    /// primitive types and object references.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct JniArgumentValue
    {
        [FieldOffset(0)] bool z;
        [FieldOffset(0)] long j;
        [FieldOffset(0)] IntPtr l;

        public JniArgumentValue(bool value)
        {
            this = new JniArgumentValue();
            z = value;
        }

        public JniArgumentValue(long value)
        {
            this = new JniArgumentValue();
            j = value;
        }

        public JniArgumentValue(IntPtr value)
        {
            this = new JniArgumentValue();
            l = value;
        }

        public JniArgumentValue(IJavaPeerable? value)
        {
            this = new JniArgumentValue();
            l = value == null ? IntPtr.Zero : value.PeerReference.Handle;
        }
    }

    public class JniPeerMembers
    {
        public JniPeerMembers(string jniPeerTypeName, Type managedPeerType)
        {
            JniPeerTypeName = jniPeerTypeName;
            ManagedPeerType = managedPeerType;
            InstanceMethods = new JniInstanceMethods();
            StaticMethods = new JniStaticMethods();
            StaticFields = new JniStaticFields();
        }

        public string JniPeerTypeName { get; }

        public Type ManagedPeerType { get; }

        public JniType JniPeerType => throw Android.Runtime.JavaVMError.Missing();

        public JniInstanceMethods InstanceMethods { get; }

        public JniStaticMethods StaticMethods { get; }

        public JniStaticFields StaticFields { get; }

        public sealed class JniInstanceMethods
        {
            internal JniInstanceMethods()
            {
            }

            public unsafe long InvokeVirtualInt64Method(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters)
            {
                throw Android.Runtime.JavaVMError.Missing();
            }

            public unsafe bool InvokeVirtualBooleanMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters)
            {
                throw Android.Runtime.JavaVMError.Missing();
            }

            public unsafe void InvokeVirtualVoidMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters)
            {
                throw Android.Runtime.JavaVMError.Missing();
            }
        }

        public sealed class JniStaticMethods
        {
            internal JniStaticMethods()
            {
            }

            public unsafe JniObjectReference InvokeObjectMethod(string encodedMember, JniArgumentValue* parameters)
            {
                throw Android.Runtime.JavaVMError.Missing();
            }
        }

        public sealed class JniStaticFields
        {
            internal JniStaticFields()
            {
            }

            public bool GetBooleanValue(string encodedMember)
            {
                throw Android.Runtime.JavaVMError.Missing();
            }

            public void SetValue(string encodedMember, bool value)
            {
                throw Android.Runtime.JavaVMError.Missing();
            }
        }
    }
}
