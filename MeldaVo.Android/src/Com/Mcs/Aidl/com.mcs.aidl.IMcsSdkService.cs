using Android.Runtime;

namespace Com.Mcs.Aidl
{
	[global::Android.Runtime.Register("com/mcs/aidl/IMcsSdkService", "", "Com.Mcs.Aidl.IMcsSdkServiceInvoker")]
	public interface IMcsSdkService : global::Android.OS.IInterface
	{
			/// <summary>
			/// The handler is resolved in the invoker inside MeldaVo.Android, so renaming either
			/// one breaks the binding.
			/// </summary>
			[global::Android.Runtime.Register ("process", "(Landroid/os/Bundle;)V", "GetProcess_Landroid_os_Bundle_Handler:Com.Mcs.Aidl.IMcsSdkServiceInvoker, MeldaVo.Android")]
			void Process (global::Android.OS.Bundle p0);
	}
}
