// Stand-in for Module1's other half: the statics and native functions that Module1.cs uses but does not hold.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace Havok
{

internal unsafe partial class Module1 {

	/// <summary>
	/// FixedAddressValueType keeps each of these statics at one address for its lifetime. The patch
	/// manager is read by RegisterVersionPatches, RegisterFeatures and GetVersionPatchManager.
	/// </summary>
	[FixedAddressValueType]
	internal static hkVersionPatchManager* versionPatchManagerInstance;
	/// <summary>
	/// GetBuiltinTypeRegistry returns this as is.
	/// </summary>
	[FixedAddressValueType]
	internal static hkBuiltinTypeRegistry* builtinTypeRegistryInstance;
	/// <summary>
	/// CleanupOnExit clears this flag and initializedNative; NeedsInitialization reads both.
	/// </summary>
	[FixedAddressValueType]
	internal static bool initializedPerProcess;
	[FixedAddressValueType]
	internal static bool oi;
	[FixedAddressValueType]
	internal static bool initializedNative;
	/// <summary>
	/// Initialize raises this count. OnDomainUnload and CleanupAfterFailure lower it and run
	/// ExecuteExitCode when it reaches 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int appDomainCount;
	/// <summary>
	/// CleanupOnExit calls _cexit and resets the startup state only while this is set.
	/// </summary>
	[FixedAddressValueType]
	internal static bool ownsNativeStartup;
	/// <summary>
	/// _initatexit_m sets these three: a 128-byte block, begin and end both at its encoded start,
	/// and size 32.
	/// </summary>
	[FixedAddressValueType]
	internal static uint __exit_list_size_m;
	[FixedAddressValueType]
	internal static delegate*<void>* __onexitbegin_m;
	[FixedAddressValueType]
	internal static delegate*<void>* __onexitend_m;
	/// <summary>
	/// uint.MaxValue counts as unset. IsProcessAttach tests for 1 and IsProcessDetach for 0.
	/// </summary>
	[FixedAddressValueType]
	internal static uint __native_dllmain_reason;
	[FixedAddressValueType]
	internal static uint __native_vcclrit_reason;
	/// <summary>
	/// NeedsInitialization treats the default value as not started, and CleanupOnExit returns it to
	/// the default.
	/// </summary>
	[FixedAddressValueType]
	internal static __enative_startup_state __native_startup_state;

	/// <summary>
	/// These externs have no managed body; MethodImplOptions.Unmanaged marks their code as native.
	/// The two exit handlers are registered through _atexit_m by RegisterFirstExitHandler and
	/// RegisterSecondExitHandler.
	/// </summary>
	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void FirstExitHandler();

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void SecondExitHandler();

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static int _atexit_m(delegate*<void> p0);

	/// <summary>
	/// ConstructItems for NamedVariant calls this for each 12-byte item.
	/// </summary>
	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static hkRootLevelContainer.NamedVariant* NamedVariantCopyConstruct(hkRootLevelContainer.NamedVariant* p0, hkRootLevelContainer.NamedVariant* p1);

	/// <summary>
	/// Both checks feed NeedsInitialization.
	/// </summary>
	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs (UnmanagedType.U1)]
	public extern static bool HasPerProcessInitialization();

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs (UnmanagedType.U1)]
	public extern static bool HasNativeInitialization();

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void InitializeDefaultAppDomainCore();

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void InitializeCore(CrtImplementationDetails.LanguageSupport* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void ExecuteExitCode();

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void StoreLockObject(object p0);

	/// <summary>
	/// Store, get and free of the shared lock object behind the lock helpers. A null from
	/// GetLockObject means no lock exists yet.
	/// </summary>
	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static object GetLockObject();

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void FreeLockObject();

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void _app_exit_callback();

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void _exit_callback();

}
}
