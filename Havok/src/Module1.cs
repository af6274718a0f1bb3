/*
 * Connects managed code to a native Havok module. Extern declarations bind native functions, and
 * small helpers read and write Havok structures directly as 32-bit words at fixed byte offsets.
 * Every array shares one header: data pointer at byte 0, size at 4, masked capacity at 8.
 * Reference-counted pointers stay balanced by pairing AddReference with RemoveReference.
 * RegisterFeatures reloads the version patches and registers the physics features. The rest
 * handles module start-up and shutdown: an app-domain count, exit-callback lists, a shared lock
 * counted by reference, and GCHandle-held messages that name the stage that failed.
 */
#pragma warning disable 1591

using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;

namespace Havok
{

internal unsafe partial class Module1 {

	/// <summary>
	/// The first OnDomainUnload sets this to 1 through Interlocked.Exchange, so later unload events
	/// skip the exit work. ResetExitStarted puts it back to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int exitStarted;
	/// <summary>
	/// Each progress state is written only by its own Reset method in this class.
	/// </summary>
	[FixedAddressValueType]
	internal static CrtImplementationDetails.Progress.State firstProgressState;
	[FixedAddressValueType]
	internal static bool initializedFlag;
	[FixedAddressValueType]
	internal static CrtImplementationDetails.Progress.State secondProgressState;
	/// <summary>
	/// OnDomainUnload does nothing while this is 0. ResetExitEnabled sets it to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int exitEnabled;
	[FixedAddressValueType]
	internal static CrtImplementationDetails.Progress.State thirdProgressState;
	[FixedAddressValueType]
	internal static CrtImplementationDetails.Progress.State fourthProgressState;
	/// <summary>
	/// _initatexit_app_domain sets these three the way _initatexit_m sets the module list: a
	/// 128-byte block, begin equal to end, size 32.
	/// </summary>
	[FixedAddressValueType]
	internal static uint __exit_list_size_app_domain;
	[FixedAddressValueType]
	internal static delegate*<void>* __onexitbegin_app_domain;
	[FixedAddressValueType]
	internal static delegate*<void>* __onexitend_app_domain;
	/// <summary>
	/// GetLockHandle turns a non-null value into a GCHandle. SetLockObject and AddLockReference set
	/// it to null before storing a new lock object.
	/// </summary>
	[FixedAddressValueType]
	internal static void* lockHandle;
	/// <summary>
	/// Number of holders of the shared lock. AddLockReference raises it, and RemoveLockReference or
	/// ReleaseLockReference free the lock object when it drops to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int lockCount;

	/// <summary>
	/// Each registerXxxPatches extern takes the patch manager. RegisterVersionPatches calls each of
	/// these forty once.
	/// </summary>
	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerAnimationPatches_700(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerAnimationPatches_2011_2(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerPhysicsPatches_2010_2(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerAnimationPatches_2010_2(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerCommonPatches_2010_2(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerCollidePatches_710(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerCommonPatches_710(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerAnimationPatches_660(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerPhysicsPatches_2011_3(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerCollidePatches_2011_2(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerCommonPatches_2011_2(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerCollidePatches_2011_1(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerAnimationPatches_710(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerCollidePatches_Legacy(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerCollidePatches_2010_2(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerPhysicsPatches_2010_1(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerAnimationPatches_2010_1(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerCommonPatches_2010_1(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerCommonPatches_700(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerPhysicsPatches_2011_2(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerCommonPatches_2011_1(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerCollidePatches_2010_1(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerCollidePatches_660(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerPhysicsPatches_2012_1(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerCommonPatches_660(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerCollidePatches_2012_1(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerCollidePatches_2011_3(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerAnimationPatches_2011_1(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerPhysicsPatches_700(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerCollidePatches_700(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerAnimationPatches_Legacy(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerPhysicsPatches_2011_1(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerPhysicsPatches_710(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerCommonPatches_2012_1(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerPhysicsPatches_Legacy(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerPhysicsPatches_660(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerCommonPatches_Legacy(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerAnimationPatches_2012_1(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerAnimationPatches_2011_3(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void registerCommonPatches_2011_3(hkVersionPatchManager* p0);

	/// <summary>
	/// Vector4Finalize, SetInverseRotation, SetNeg, SetReciprocal and RotateInverse are called only
	/// by QsTransformSetInverse in this class.
	/// </summary>
	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void Vector4Finalize(hkVector4* p0);

	/// <summary>
	/// The two SetAddMul overloads differ only in whether the last operand is a vector or a
	/// hkSimdReal. The AddMul helpers pick one by argument type.
	/// </summary>
	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void Vector4SetAddMul(hkVector4* p0, hkVector4* p1, hkVector4* p2, hkSimdReal* p3);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void Vector4SetAddMul(hkVector4* p0, hkVector4* p1, hkVector4* p2, hkVector4* p3);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void Vector4SetInverseRotation(hkVector4* p0, hkVector4* p1);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void Vector4SetNeg(hkVector4* p0, hkVector4* p1);

	/// <summary>
	/// Copies one 16-byte vector. The quaternion, transform and matrix helpers all assign through
	/// it.
	/// </summary>
	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void Vector4Assign(hkVector4* p0, hkVector4* p1);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void EnsureDenormalsFlushed();

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void Vector4SetReciprocal(__m128* p0, hkVector4* p1);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void CopyTransforms(hkQsTransform* p0, hkQsTransform* p1, int p2);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static hkaDefaultAnimationControl* DefaultAnimationControlConstruct(hkaDefaultAnimationControl* p0, hkaAnimationBinding* p1, hkBool p2, int p3);

	/// <summary>
	/// The reserve helpers call this only when the masked capacity is below the count they need.
	/// They pass the result slot, the allocator, the array header, the new capacity and the item
	/// size in bytes (48, 12, 8 or 4).
	/// </summary>
	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static hkResult* ArrayReserveNative(hkResult* p0, hkMemoryAllocator* p1, void* p2, int p3, int p4);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void ArrayReserveMoreNative(hkMemoryAllocator* p0, void* p1, int p2);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void hkpAccurateInertiaTensorComputer_registerSelf();

	/// <summary>
	/// RegisterFeatures calls this only when the manager already reports patches.
	/// </summary>
	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void ClearVersionPatches(hkVersionPatchManager* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void hkpContinuousSimulation_registerSelf();

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static hkQsTransform* PoseGetBoneTransform(hkaPose* p0, int p1);

	/// <summary>
	/// LocalAlloc, TlsGetValue and Sleep are Win32 imports from kernel32. GetThreadMemoryRouter
	/// uses TlsGetValue.
	/// </summary>
	[DllImport("kernel32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall)]
	[MethodImplAttribute(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void* LocalAlloc(uint p0, uint p1) ;

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void hkpMultiThreadedSimulation_registerSelf();

	/// <summary>
	/// This one-argument delete is a C runtime import. The two-argument delete taking
	/// hkPlacementNewArg is a separate managed overload that does nothing.
	/// </summary>
	[DllImport("MSVCR100.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	[MethodImplAttribute(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void delete(void* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void hkpSampledHeightField_registerAllRayCastFunctions();

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void hkpHeightFieldAgent_registerSelf();

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static hkaAnimatedSkeleton* AnimatedSkeletonConstruct(hkaAnimatedSkeleton* p0, hkaSkeleton* p1);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void AnimatedSkeletonAddControl(hkaAnimatedSkeleton* p0, hkaAnimationControl* p1);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static hkxAttributeHolder* AttributeHolderCopy(hkxAttributeHolder* p0, hkxAttributeHolder* p1);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void AttributeHolderDestruct(hkxAttributeHolder* p0);

	/// <summary>
	/// RegisterFeatures calls this first, before any patch is cleared or registered.
	/// </summary>
	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void hkFeature_serializeDeprecatedPre700();

	/// <summary>
	/// The hkp…registerSelf calls run in RegisterFeatures after RegisterVersionPatches.
	/// </summary>
	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void hkpTreeBroadPhase_registerSelf();

	/// <summary>
	/// Two loaders: one takes a buffer and its length, the other a zero-ended byte string. Both
	/// take error details and load options.
	/// </summary>
	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static hkObjectResource* LoadObjectResource(void* p0, int p1, hkSerializeUtil.ErrorDetails* p2, hkSerializeUtil.LoadOptions p3);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static hkObjectResource* LoadObjectResource(sbyte* p0, hkSerializeUtil.ErrorDetails* p1, hkSerializeUtil.LoadOptions p2);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void hkp3AxisSweep_registerSelf();

	/// <summary>
	/// InitMemoryRouter calls this with a null free-list Cinfo and a fixed flags value.
	/// </summary>
	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static hkMemoryRouter* InitFreeListMemorySystem(hkMemoryAllocator* p0, hkMemorySystem.FrameInfo* p1, hkFreeListAllocator.Cinfo* p2, hkFreeListMemorySystem.SetupFlags p3);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static hkResult* InitSystemResult(hkResult* p0);

	/// <summary>
	/// StringPtr construct, destruct and assign are what the array helpers use for every item
	/// holding a string pointer: bones, partitions and string arrays.
	/// </summary>
	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static hkStringPtr* StringPtrConstruct(hkStringPtr* p0, hkStringPtr* p1);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static hkStringPtr* StringPtrConstruct(hkStringPtr* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void StringPtrDestruct(hkStringPtr* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static hkStringPtr* StringPtrAssign(hkStringPtr* p0, hkStringPtr* p1);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static hkxAttributeGroup* AttributeGroupCopy(hkxAttributeGroup* p0, hkxAttributeGroup* p1);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static hkMemorySystem.FrameInfo* FrameInfoConstruct(hkMemorySystem.FrameInfo* p0, int p1);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static hkResult* QuitSystemResult(hkResult* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void Vector4RotateInverse(hkVector4* p0, hkQuaternion* p1, hkVector4* p2);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void hkpSimulation_registerSelf();

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static sbyte* ClassGetName(hkClass* p0);

	[DllImport("kernel32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall)]
	[MethodImplAttribute(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void* TlsGetValue(uint p0) ;

	/// <summary>
	/// AddReference and RemoveReference are the pair that all the reference-holding helpers below
	/// call. Each helper skips the call when the pointer word is zero.
	/// </summary>
	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void AddReference(hkReferencedObject* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void RemoveReference(hkReferencedObject* p0);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static hkClass* GetRootContainerClass();

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void* FindObjectByType(hkRootLevelContainer* p0, sbyte* p1, void* p2);

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void* _getFiberPtrId();

	/// <summary>
	/// _amsg_exit and the other MSVCR100 imports are C runtime entry points.
	/// </summary>
	[DllImport("MSVCR100.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	[MethodImplAttribute(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void _amsg_exit(int value) ;

	[MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void __security_init_cookie();

	[DllImport("kernel32.dll", SetLastError=true, CallingConvention=CallingConvention.StdCall)]
	[MethodImplAttribute(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void Sleep(uint p0) ;

	/// <summary>
	/// anr, ans, ant and anu are imports from Havok.dll. Initialize passes anr the stored failure
	/// message and the exception. CleanupAfterFailure passes ant the original and the new
	/// exception. RegisterUnloadEvents passes anu the OnDomainUnload handler.
	/// </summary>
	[DllImport("Havok.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	[MethodImplAttribute(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void anr(string message, Exception innerException) ;

	[DllImport("Havok.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	[MethodImplAttribute(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void anr(string message) ;

	[DllImport("Havok.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	[MethodImplAttribute(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void ans() ;

	[DllImport("Havok.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	[MethodImplAttribute(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void ant(Exception innerException, Exception exception) ;

	[DllImport("Havok.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	[MethodImplAttribute(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void anu(EventHandler h) ;

	/// <summary>
	/// CleanupOnExit calls _cexit only when ownsNativeStartup is set.
	/// </summary>
	[DllImport("MSVCR100.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	[MethodImplAttribute(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void _cexit() ;

	[DllImport("MSVCR100.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	[MethodImplAttribute(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void terminate() ;

	[DllImport("MSVCR100.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	[MethodImplAttribute(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static int __FrameUnwindFilter(_EXCEPTION_POINTERS* info) ;

	/// <summary>
	/// The two exit-list initialisers store block addresses only after passing them through
	/// _encode_pointer.
	/// </summary>
	[DllImport("MSVCR100.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	[MethodImplAttribute(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void* _encode_pointer(void* ptr) ;

	[DllImport("MSVCR100.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	[MethodImplAttribute(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void* _decode_pointer(void* ptr) ;

	[DllImport("MSVCR100.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	[MethodImplAttribute(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void* _encoded_null() ;


	/// <summary>
	/// Several construct and destruct helpers here leave the memory untouched and just return the
	/// pointer given, or return nothing.
	/// </summary>
	internal static CustomMeshParameter* CustomMeshParameterConstruct(CustomMeshParameter* a) {
		return a;
	}

	internal static void CustomMeshParameterDestruct(CustomMeshParameter* a) {
	}

	internal static CustomParamStorageExtendedMeshShape* CustomParamStorageConstruct(CustomParamStorageExtendedMeshShape* a) {
		return a;
	}

	internal static void CustomParamStorageDestruct(CustomParamStorageExtendedMeshShape* a) {
	}

	internal static hkBool* BoolConstruct(hkBool* a) {
		return a;
	}

	/// <summary>
	/// Writes one byte: 1 for true, 0 for false.
	/// </summary>
	internal static hkBool* BoolConstruct(hkBool* a, [MarshalAs (UnmanagedType.U1)] bool b) {
		*(sbyte*)a = (sbyte)(b ? 1 : 0);
		return a;
	}

	/// <summary>
	/// Stores the enum value as the result's single 4-byte int.
	/// </summary>
	internal static hkResult* ResultConstruct(hkResult* a, hkResultEnum b) {
		*(int*)a = (int)b;
		return a;
	}

	/// <summary>
	/// Reads the 4-byte word at byte 44 of the router and returns it as the heap allocator pointer.
	/// </summary>
	internal static hkMemoryAllocator* GetHeapAllocator(hkMemoryRouter* a) {
		return (hkMemoryAllocator*)(*(int*)((byte*)a + 44));
	}

	internal static void BaseObjectDestruct(hkBaseObject* a) {
	}

	/// <summary>
	/// Placement new ignores the size and returns the storage already at p, so constructing into it
	/// never allocates.
	/// </summary>
	internal static void* @new(uint size, hkPlacementNewArg* p) {
		return (void*)p;
	}

	/// <summary>
	/// The matching placement delete does nothing. The ConstructItems helpers call it for a slot
	/// whose copy threw.
	/// </summary>
	internal static void delete(void* a, hkPlacementNewArg* b) {
	}

	/// <summary>
	/// Takes one reference on the object before copying the 4-byte pointer, so the source and the
	/// copy each count toward its lifetime. A zero pointer is copied with no call.
	/// </summary>
	[SpecialName]
	internal static hkRefVariant* RefVariantCopyConstruct(hkRefVariant* a, hkRefVariant* other) {
		uint value = (uint)(*(int*)other);
		if (value != 0u)
		{
			AddReference((hkReferencedObject*)value);
		}
		*(int*)a = *(int*)other;
		return a;
	}

	/// <summary>
	/// Assigning a variant to itself does nothing. Otherwise the new object gains a reference
	/// before the old one loses its own, so when both hold the same object its count never drops to
	/// zero in between.
	/// </summary>
	internal static void RefVariantAssign(hkRefVariant* a, hkRefVariant* other) {
		if (a != other)
		{
			hkReferencedObject* value = (hkReferencedObject*)(*(int*)other);
			if (value != null)
			{
				AddReference(value);
			}
			uint old = (uint)(*(int*)a);
			if (old != 0u)
			{
				RemoveReference((hkReferencedObject*)old);
			}
			*(int*)a = (int)value;
		}
	}

	/// <summary>
	/// Vector and SimdReal construction leave the memory untouched and return it.
	/// </summary>
	internal static hkVector4* Vector4Construct(hkVector4* a) {
		return a;
	}

	internal static hkSimdReal* SimdRealConstruct(hkSimdReal* a) {
		return a;
	}

	/// <summary>
	/// Passes c as both the output and the first operand of Vector4SetAddMul, updating c in place.
	/// </summary>
	internal static void AddMul(hkVector4* c, hkVector4* a, hkVector4* b) {
		Vector4SetAddMul(c, c, a, b);
	}

	internal static void AddMul(hkVector4* b, hkVector4* a, hkSimdReal* r) {
		Vector4SetAddMul(b, b, a, r);
	}

	/// <summary>
	/// Makes the same call as the overload above, with the vector and scalar given in the other
	/// order.
	/// </summary>
	internal static void AddMul(hkVector4* b, hkSimdReal* r, hkVector4* a) {
		Vector4SetAddMul(b, b, a, r);
	}

	/// <summary>
	/// The quaternion's four components are read as a vector at the same address, with no copy.
	/// </summary>
	internal static hkVector4* QuaternionGetVector(hkQuaternion* a) {
		return (hkVector4*)a;
	}

	/// <summary>
	/// Assigns through the vector form, because a quaternion occupies one 16-byte vector here.
	/// </summary>
	internal static void QuaternionAssign(hkQuaternion* a, hkQuaternion* q) {
		Vector4Assign((hkVector4*)a, (hkVector4*)q);
	}

	/// <summary>
	/// hkQsTransform layout as these helpers read it: translation at byte 0, rotation at 16, scale
	/// at 32, 48 bytes in all. QsTransformArray items are 48 bytes apart.
	/// </summary>
	internal static hkVector4* QsTransformGetTranslation(hkQsTransform* a) {
		return (hkVector4*)a;
	}

	internal static hkQuaternion* QsTransformGetRotation(hkQsTransform* a) {
		return (hkQuaternion*)((byte*)a + 16);
	}

	internal static hkVector4* QsTransformGetScale(hkQsTransform* a) {
		return (hkVector4*)((byte*)a + 32);
	}

	/// <summary>
	/// Builds the inverse in three steps. The translation is t's translation rotated by the inverse
	/// rotation and then negated. The rotation is the inverse of t's rotation. The scale is the
	/// per-component reciprocal of t's scale, then passed to Vector4Finalize.
	/// </summary>
	internal static void QsTransformSetInverse(hkQsTransform* a, hkQsTransform* t) {
		hkQsTransform* tmpscale;
		hkQsTransform* tmprotation = (hkQsTransform*)((byte*)t + 16);
		Vector4RotateInverse((hkVector4*)a, (hkQuaternion*)tmprotation, (hkVector4*)t);
		Vector4SetNeg((hkVector4*)a, (hkVector4*)a);
		Vector4SetInverseRotation((hkVector4*)((byte*)a + 16), (hkVector4*)tmprotation);
		tmpscale = (hkQsTransform*)((byte*)a + 32);
		Vector4SetReciprocal((__m128*)tmpscale, (hkVector4*)((byte*)t + 32));
		Vector4Finalize((hkVector4*)tmpscale);
	}

	/// <summary>
	/// Masking with -2 clears bit 0 of the stored word; a word of 0x1001 yields the pointer 0x1000.
	/// </summary>
	internal static sbyte* StringPtrGetString(hkStringPtr* a) {
		return (sbyte*)(*(int*)a & -2);
	}

	internal static void PlatformInit() {
	}

	/// <summary>
	/// Sets up the free-list memory system with the caller's allocator and frame info and returns
	/// its router.
	/// </summary>
	internal static hkMemoryRouter* InitMemoryRouter(hkMemoryAllocator* memoryAllocator, hkMemorySystem.FrameInfo* info) {
		return InitFreeListMemorySystem(memoryAllocator, info, null, (hkFreeListMemorySystem.SetupFlags)5);
	}

	/// <summary>
	/// Drops the held reference, if any, and zeroes the slot, so a later destruct or assign sees no
	/// object.
	/// </summary>
	internal static void RefVariantDestruct(hkRefVariant* a) {
		uint old = (uint)(*(int*)a);
		if (old != 0u)
		{
			RemoveReference((hkReferencedObject*)old);
		}
		*(int*)a = 0;
	}

	/// <summary>
	/// Leaves a in the same empty form ArrayConstruct writes: zero words at bytes 0 and 4 and
	/// int.MinValue at byte 8.
	/// </summary>
	[SpecialName]
	internal static hkBitField* BitFieldConstruct(hkBitField* a, hkBitField* b) {
		*(int*)a = 0;
		*(int*)((byte*)a + 4) = 0;
		*(int*)((byte*)a + 8) = int.MinValue;
		return a;
	}

	/// <summary>
	/// Writes the float at byte 8 of the control.
	/// </summary>
	internal static void AnimationControlSetLocalTime(hkaAnimationControl* a, float lTime) {
		*(float*)((byte*)a + 8) = lTime;
	}

	/// <summary>
	/// Returns the word at byte 28 as the skeleton pointer. No reference is taken.
	/// </summary>
	internal static hkaSkeleton* AnimatedSkeletonGetSkeleton(hkaAnimatedSkeleton* a) {
		return (hkaSkeleton*)(*(int*)((byte*)a + 28));
	}

	/// <summary>
	/// Copies the three 16-byte vectors one by one through Vector4Assign: translation, rotation,
	/// then scale.
	/// </summary>
	internal static hkQsTransform* QsTransformAssign(hkQsTransform* a, hkQsTransform* b) {
		Vector4Assign((hkVector4*)a, (hkVector4*)b);
		Vector4Assign((hkVector4*)((byte*)a + 16), (hkVector4*)((byte*)b + 16));
		Vector4Assign((hkVector4*)((byte*)a + 32), (hkVector4*)((byte*)b + 32));
		return a;
	}

	/// <summary>
	/// Returns an address 44 bytes into the pose, typed as bk. Nothing is read.
	/// </summary>
	internal static bk* PoseGetTransforms(hkaPose* a) {
		return (bk*)((byte*)a + 44);
	}

	/// <summary>
	/// Copies both 4-byte words of the substring.
	/// </summary>
	[SpecialName]
	internal static hkSubString* SubStringAssign(hkSubString* a, hkSubString* rhs) {
		*(int*)a = *(int*)rhs;
		*(int*)((byte*)a + 4) = *(int*)((byte*)rhs + 4);
		return a;
	}

	/// <summary>
	/// Adds one to the int at byte 8.
	/// </summary>
	internal static void IncrementDataRefCount(hkDataRefCounted* a) {
		*(int*)((byte*)a + 8) = *(int*)((byte*)a + 8) + 1;
	}

	/// <summary>
	/// Adds one each to the short at byte 6 and the int at byte 8. DataObjectCopyConstruct does the
	/// same inline.
	/// </summary>
	internal static void IncrementDataRefCounts(hkDataRefCounted* a) {
		*(short*)((byte*)a + 6) = (short)(*(short*)((byte*)a + 6) + 1);
		*(int*)((byte*)a + 8) = *(int*)((byte*)a + 8) + 1;
	}

	/// <summary>
	/// Copies the pointer word. When it is non-zero, raises both counters of the object it points
	/// to, as IncrementDataRefCounts does.
	/// </summary>
	[SpecialName]
	internal static hkDataObject* DataObjectCopyConstruct(hkDataObject* a, hkDataObject* o) {
		int tmp = *(int*)o;
		*(int*)a = tmp;
		if (tmp != 0)
		{
			hkDataRefCounted* counted = (hkDataRefCounted*)tmp;
			*(short*)((byte*)counted + 6) = (short)(*(short*)((byte*)counted + 6) + 1);
			*(int*)((byte*)counted + 8) = *(int*)((byte*)counted + 8) + 1;
		}
		return a;
	}

	/// <summary>
	/// The patch count sits at byte 16 of the manager. RegisterFeatures reads the same word
	/// directly.
	/// </summary>
	internal static int VersionPatchManagerGetCount(hkVersionPatchManager* a) {
		return *(int*)((byte*)a + 16);
	}

	/// <summary>
	/// Registers every version in ascending order: Legacy, 660, 700, 710, then 2010_1 through
	/// 2012_1. Within each version the order is Common, Collide, Animation, Physics.
	/// </summary>
	internal static void RegisterVersionPatches() {
		hkVersionPatchManager* versionPatchManager = versionPatchManagerInstance;
		registerCommonPatches_Legacy(versionPatchManager);
		registerCollidePatches_Legacy(versionPatchManager);
		registerAnimationPatches_Legacy(versionPatchManager);
		registerPhysicsPatches_Legacy(versionPatchManager);
		registerCommonPatches_660(versionPatchManager);
		registerCollidePatches_660(versionPatchManager);
		registerAnimationPatches_660(versionPatchManager);
		registerPhysicsPatches_660(versionPatchManager);
		registerCommonPatches_700(versionPatchManager);
		registerCollidePatches_700(versionPatchManager);
		registerAnimationPatches_700(versionPatchManager);
		registerPhysicsPatches_700(versionPatchManager);
		registerCommonPatches_710(versionPatchManager);
		registerCollidePatches_710(versionPatchManager);
		registerAnimationPatches_710(versionPatchManager);
		registerPhysicsPatches_710(versionPatchManager);
		registerCommonPatches_2010_1(versionPatchManager);
		registerCollidePatches_2010_1(versionPatchManager);
		registerAnimationPatches_2010_1(versionPatchManager);
		registerPhysicsPatches_2010_1(versionPatchManager);
		registerCommonPatches_2010_2(versionPatchManager);
		registerCollidePatches_2010_2(versionPatchManager);
		registerAnimationPatches_2010_2(versionPatchManager);
		registerPhysicsPatches_2010_2(versionPatchManager);
		registerCommonPatches_2011_1(versionPatchManager);
		registerCollidePatches_2011_1(versionPatchManager);
		registerAnimationPatches_2011_1(versionPatchManager);
		registerPhysicsPatches_2011_1(versionPatchManager);
		registerCommonPatches_2011_2(versionPatchManager);
		registerCollidePatches_2011_2(versionPatchManager);
		registerAnimationPatches_2011_2(versionPatchManager);
		registerPhysicsPatches_2011_2(versionPatchManager);
		registerCommonPatches_2011_3(versionPatchManager);
		registerCollidePatches_2011_3(versionPatchManager);
		registerAnimationPatches_2011_3(versionPatchManager);
		registerPhysicsPatches_2011_3(versionPatchManager);
		registerCommonPatches_2012_1(versionPatchManager);
		registerCollidePatches_2012_1(versionPatchManager);
		registerAnimationPatches_2012_1(versionPatchManager);
		registerPhysicsPatches_2012_1(versionPatchManager);
	}

	/// <summary>
	/// When the manager already holds patches (count at byte 16 above 0), they are cleared with
	/// ClearVersionPatches before RegisterVersionPatches adds the full set again. The physics
	/// features register after the patches.
	/// </summary>
	internal static void RegisterFeatures() {
		hkFeature_serializeDeprecatedPre700();
		if (*(int*)((byte*)versionPatchManagerInstance + 16) > 0)
		{
			ClearVersionPatches(versionPatchManagerInstance);
		}
		RegisterVersionPatches();
		hkpHeightFieldAgent_registerSelf();
		hkpSimulation_registerSelf();
		hkpContinuousSimulation_registerSelf();
		hkpMultiThreadedSimulation_registerSelf();
		hkpAccurateInertiaTensorComputer_registerSelf();
		hkp3AxisSweep_registerSelf();
		hkpTreeBroadPhase_registerSelf();
		hkpSampledHeightField_registerAllRayCastFunctions();
	}

	/// <summary>
	/// Both register methods pass the address of a native exit handler to _atexit_m and ignore its
	/// int result.
	/// </summary>
	internal static void RegisterFirstExitHandler() {
		_atexit_m((delegate*<void>)&FirstExitHandler);
	}

	internal static void RegisterSecondExitHandler() {
		_atexit_m((delegate*<void>)&SecondExitHandler);
	}

	/// <summary>
	/// The options are three words, and only the first is taken from b.
	/// </summary>
	internal static hkSerializeUtil.LoadOptions* LoadOptionsConstruct(hkSerializeUtil.LoadOptions* a, hkSerializeUtil.LoadOptionBits b) {
		*(int*)a = (int)b;
		*(int*)((byte*)a + 4) = 0;
		*(int*)((byte*)a + 8) = 0;
		return a;
	}

	/// <summary>
	/// The first word of the thread-local holder is a TLS slot index. TlsGetValue on that slot
	/// gives the calling thread's router.
	/// </summary>
	internal static hkMemoryRouter* GetThreadMemoryRouter(MemoryRouterThreadLocal* a) {
		return (hkMemoryRouter*)TlsGetValue((uint)(*(int*)a));
	}

	/// <summary>
	/// Array header shared by every ArrayConstruct: data pointer at byte 0, size at 4, capacity
	/// word at 8. int.MinValue at byte 8 sets only the top bit, which the capacity mask 1073741823
	/// (2^30 − 1) drops, so a new array reports size 0 and capacity 0 with no storage.
	/// </summary>
	internal static cg* ArrayConstruct(cg* a) {
		*(int*)a = 0;
		*(int*)((byte*)a + 4) = 0;
		*(int*)((byte*)a + 8) = int.MinValue;
		return a;
	}

	internal static cm* ArrayConstruct(cm* a) {
		*(int*)a = 0;
		*(int*)((byte*)a + 4) = 0;
		*(int*)((byte*)a + 8) = int.MinValue;
		return a;
	}

	internal static cn* ArrayConstruct(cn* a) {
		*(int*)a = 0;
		*(int*)((byte*)a + 4) = 0;
		*(int*)((byte*)a + 8) = int.MinValue;
		return a;
	}

	internal static co* ArrayConstruct(co* a) {
		*(int*)a = 0;
		*(int*)((byte*)a + 4) = 0;
		*(int*)((byte*)a + 8) = int.MinValue;
		return a;
	}

	internal static bk* ArrayConstruct(bk* a) {
		*(int*)a = 0;
		*(int*)((byte*)a + 4) = 0;
		*(int*)((byte*)a + 8) = int.MinValue;
		return a;
	}

	internal static cp* ArrayConstruct(cp* a) {
		*(int*)a = 0;
		*(int*)((byte*)a + 4) = 0;
		*(int*)((byte*)a + 8) = int.MinValue;
		return a;
	}

	internal static cq* ArrayConstruct(cq* a) {
		*(int*)a = 0;
		*(int*)((byte*)a + 4) = 0;
		*(int*)((byte*)a + 8) = int.MinValue;
		return a;
	}

	internal static cr* ArrayConstruct(cr* a) {
		*(int*)a = 0;
		*(int*)((byte*)a + 4) = 0;
		*(int*)((byte*)a + 8) = int.MinValue;
		return a;
	}

	internal static da* ArrayConstruct(da* a) {
		*(int*)a = 0;
		*(int*)((byte*)a + 4) = 0;
		*(int*)((byte*)a + 8) = int.MinValue;
		return a;
	}

	internal static de* ArrayConstruct(de* a) {
		*(int*)a = 0;
		*(int*)((byte*)a + 4) = 0;
		*(int*)((byte*)a + 8) = int.MinValue;
		return a;
	}

	internal static dy* ArrayConstruct(dy* a) {
		*(int*)a = 0;
		*(int*)((byte*)a + 4) = 0;
		*(int*)((byte*)a + 8) = int.MinValue;
		return a;
	}

	internal static dz* ArrayConstruct(dz* a) {
		*(int*)a = 0;
		*(int*)((byte*)a + 4) = 0;
		*(int*)((byte*)a + 8) = int.MinValue;
		return a;
	}

	internal static ea* ArrayConstruct(ea* a) {
		*(int*)a = 0;
		*(int*)((byte*)a + 4) = 0;
		*(int*)((byte*)a + 8) = int.MinValue;
		return a;
	}

	internal static eb* ArrayConstruct(eb* a) {
		*(int*)a = 0;
		*(int*)((byte*)a + 4) = 0;
		*(int*)((byte*)a + 8) = int.MinValue;
		return a;
	}

	internal static ec* ArrayConstruct(ec* a) {
		*(int*)a = 0;
		*(int*)((byte*)a + 4) = 0;
		*(int*)((byte*)a + 8) = int.MinValue;
		return a;
	}

	internal static hkVersionPatchManager* GetVersionPatchManager() {
		return versionPatchManagerInstance;
	}

	internal static eh* ArrayConstruct(eh* a) {
		*(int*)a = 0;
		*(int*)((byte*)a + 4) = 0;
		*(int*)((byte*)a + 8) = int.MinValue;
		return a;
	}

	internal static ei* ArrayConstruct(ei* a) {
		*(int*)a = 0;
		*(int*)((byte*)a + 4) = 0;
		*(int*)((byte*)a + 8) = int.MinValue;
		return a;
	}

	/// <summary>
	/// Stores s as the value's only 4-byte word.
	/// </summary>
	internal static em* IntValueConstruct(em* a, int s) {
		*(int*)a = s;
		return a;
	}

	/// <summary>
	/// Same counting as RefVariantCopyConstruct: add one reference for the new holder, then copy
	/// the word.
	/// </summary>
	[SpecialName]
	internal static ReferencedObjectRefPtr* RefPtrCopyConstruct(ReferencedObjectRefPtr* a, ReferencedObjectRefPtr* rp) {
		uint value = (uint)(*(int*)rp);
		if (value != 0u)
		{
			AddReference((hkReferencedObject*)value);
		}
		*(int*)a = *(int*)rp;
		return a;
	}

	/// <summary>
	/// Releases the held object, if any, and zeroes the slot, so a second destruct does nothing.
	/// </summary>
	internal static void RefPtrDestruct(ReferencedObjectRefPtr* a) {
		uint old = (uint)(*(int*)a);
		if (old != 0u)
		{
			RemoveReference((hkReferencedObject*)old);
		}
		*(int*)a = 0;
	}

	/// <summary>
	/// e gains its reference before the old object loses one, so setting the same object again
	/// leaves its count unchanged.
	/// </summary>
	internal static void RefPtrSet(ReferencedObjectRefPtr* a, hkReferencedObject* e) {
		if (e != null)
		{
			AddReference(e);
		}
		uint old = (uint)(*(int*)a);
		if (old != 0u)
		{
			RemoveReference((hkReferencedObject*)old);
		}
		*(int*)a = (int)e;
	}

	/// <summary>
	/// RefPtrGet and RefPtrArrow return the same raw pointer without changing the count.
	/// </summary>
	internal static hkReferencedObject* RefPtrGet(ReferencedObjectRefPtr* a) {
		return (hkReferencedObject*)(*(int*)a);
	}

	internal static hkReferencedObject* RefPtrArrow(ReferencedObjectRefPtr* a) {
		return (hkReferencedObject*)(*(int*)a);
	}

	/// <summary>
	/// Column getters on hkMatrix3 and hkTransform return addresses 16 bytes apart, column n at
	/// 16·n. hkTransform's translation follows at byte 48.
	/// </summary>
	internal static hkVector4* MatrixGetColumn0(hkMatrix3* a) {
		return (hkVector4*)a;
	}

	internal static hkVector4* MatrixGetColumn1(hkMatrix3* a) {
		return (hkVector4*)((byte*)a + 16);
	}

	internal static hkVector4* MatrixGetColumn2(hkMatrix3* a) {
		return (hkVector4*)((byte*)a + 32);
	}

	internal static hkVector4* TransformGetColumn0(hkTransform* a) {
		return (hkVector4*)a;
	}

	internal static hkVector4* TransformGetColumn1(hkTransform* a) {
		return (hkVector4*)((byte*)a + 16);
	}

	internal static hkVector4* TransformGetColumn2(hkTransform* a) {
		return (hkVector4*)((byte*)a + 32);
	}

	internal static hkVector4* TransformGetTranslation(hkTransform* a) {
		return (hkVector4*)((byte*)a + 48);
	}

	/// <summary>
	/// Each setter copies the given vector into the column's 16 bytes with Vector4Assign.
	/// </summary>
	internal static void TransformSetColumn0(hkTransform* a, hkVector4* v) {
		Vector4Assign((hkVector4*)a, v);
	}

	internal static void TransformSetColumn1(hkTransform* a, hkVector4* v) {
		Vector4Assign((hkVector4*)((byte*)a + 16), v);
	}

	internal static void TransformSetColumn2(hkTransform* a, hkVector4* v) {
		Vector4Assign((hkVector4*)((byte*)a + 32), v);
	}

	internal static void TransformSetTranslation(hkTransform* a, hkVector4* v) {
		Vector4Assign((hkVector4*)((byte*)a + 48), v);
	}

	internal static gc* ArrayConstruct(gc* a) {
		*(int*)a = 0;
		*(int*)((byte*)a + 4) = 0;
		*(int*)((byte*)a + 8) = int.MinValue;
		return a;
	}

	/// <summary>
	/// These ArrayDestruct overloads do nothing: neither items nor storage are released by them.
	/// </summary>
	internal static void ArrayDestruct(gc* a) {
	}

	/// <summary>
	/// Same release-and-zero as the other RefPtrDestruct overloads.
	/// </summary>
	internal static void RefPtrDestruct(ge* a) {
		uint old = (uint)(*(int*)a);
		if (old != 0u)
		{
			RemoveReference((hkReferencedObject*)old);
		}
		*(int*)a = 0;
	}

	/// <summary>
	/// ShortArray, BoneArray, QsTransformArray and the other named arrays start from the same empty
	/// header as every ArrayConstruct here.
	/// </summary>
	internal static ShortArray* ArrayConstruct(ShortArray* a) {
		*(int*)a = 0;
		*(int*)((byte*)a + 4) = 0;
		*(int*)((byte*)a + 8) = int.MinValue;
		return a;
	}

	internal static void ArrayDestruct(ShortArray* a) {
	}

	/// <summary>
	/// Item i lies i times the item size (here 2 bytes) past the data pointer in word 0. Callers
	/// must keep i below the size at byte 4; it is not checked.
	/// </summary>
	internal static short* ArrayGetItem(ShortArray* a, int i) {
		return (short*)(i * 2 + *(int*)a);
	}

	internal static short* ArrayGetItemConst(ShortArray* a, int i) {
		return (short*)(i * 2 + *(int*)a);
	}

	internal static BoneArray* ArrayConstruct(BoneArray* a) {
		*(int*)a = 0;
		*(int*)((byte*)a + 4) = 0;
		*(int*)((byte*)a + 8) = int.MinValue;
		return a;
	}

	internal static void ArrayDestruct(BoneArray* a) {
	}

	/// <summary>
	/// Bones are 8 bytes apart, so bone 3 is at data + 24.
	/// </summary>
	internal static hkaBone* ArrayGetItem(BoneArray* a, int i) {
		return (hkaBone*)(i * 8 + *(int*)a);
	}

	/// <summary>
	/// Size is the word at byte 4; capacity is separate, at byte 8.
	/// </summary>
	internal static int ArrayGetSize(BoneArray* a) {
		return *(int*)((byte*)a + 4);
	}

	internal static QsTransformArray* ArrayConstruct(QsTransformArray* a) {
		*(int*)a = 0;
		*(int*)((byte*)a + 4) = 0;
		*(int*)((byte*)a + 8) = int.MinValue;
		return a;
	}

	internal static void ArrayDestruct(QsTransformArray* a) {
	}

	/// <summary>
	/// Transforms are 48 bytes apart, so item 2 is at data + 96.
	/// </summary>
	internal static hkQsTransform* ArrayGetItem(QsTransformArray* a, int i) {
		return (hkQsTransform*)(i * 48 + *(int*)a);
	}

	/// <summary>
	/// Reserves exactly n items of 48 bytes when the masked capacity is below n, and
	/// ArrayReserveNative writes the result. Otherwise it stores 0 in b and leaves the storage
	/// alone. With capacity 10 and n 12 it reserves 12, not the 20 that ArrayReserveGrowing would.
	/// </summary>
	internal static hkResult* ArrayReserveExact(QsTransformArray* a, hkResult* b, hkMemoryAllocator* alloc, int n) {
		if ((*(int*)((byte*)a + 8) & 1073741823) < n)
		{
			ArrayReserveNative(b, alloc, (void*)a, n, 48);
			return b;
		}
		*(int*)b = 0;
		return b;
	}

	internal static hkQsTransform* ArrayBegin(QsTransformArray* a) {
		return (hkQsTransform*)(*(int*)a);
	}

	internal static FloatArray* ArrayConstruct(FloatArray* a) {
		*(int*)a = 0;
		*(int*)((byte*)a + 4) = 0;
		*(int*)((byte*)a + 8) = int.MinValue;
		return a;
	}

	internal static void ArrayDestruct(FloatArray* a) {
	}

	/// <summary>
	/// Same exact reservation as for transforms, with 4-byte items.
	/// </summary>
	internal static hkResult* ArrayReserveExact(FloatArray* a, hkResult* b, hkMemoryAllocator* alloc, int n) {
		if ((*(int*)((byte*)a + 8) & 1073741823) < n)
		{
			ArrayReserveNative(b, alloc, (void*)a, n, 4);
			return b;
		}
		*(int*)b = 0;
		return b;
	}

	/// <summary>
	/// Returns the data pointer from word 0, which is null for a new empty array.
	/// </summary>
	internal static float* ArrayBegin(FloatArray* a) {
		return (float*)(*(int*)a);
	}

	internal static StringPtrArray* ArrayConstruct(StringPtrArray* a) {
		*(int*)a = 0;
		*(int*)((byte*)a + 4) = 0;
		*(int*)((byte*)a + 8) = int.MinValue;
		return a;
	}

	internal static void ArrayDestruct(StringPtrArray* a) {
	}

	internal static int ArrayGetSize(StringPtrArray* a) {
		return *(int*)((byte*)a + 4);
	}

	internal static LocalFrameOnBoneArray* ArrayConstruct(LocalFrameOnBoneArray* a) {
		*(int*)a = 0;
		*(int*)((byte*)a + 4) = 0;
		*(int*)((byte*)a + 8) = int.MinValue;
		return a;
	}

	internal static void ArrayDestruct(LocalFrameOnBoneArray* a) {
	}

	internal static int ArrayGetSize(LocalFrameOnBoneArray* a) {
		return *(int*)((byte*)a + 4);
	}

	internal static PartitionArray* ArrayConstruct(PartitionArray* a) {
		*(int*)a = 0;
		*(int*)((byte*)a + 4) = 0;
		*(int*)((byte*)a + 8) = int.MinValue;
		return a;
	}

	internal static void ArrayDestruct(PartitionArray* a) {
	}

	internal static int ArrayGetSize(PartitionArray* a) {
		return *(int*)((byte*)a + 4);
	}

	/// <summary>
	/// Same add-then-copy as the other RefPtrCopyConstruct overloads.
	/// </summary>
	[SpecialName]
	internal static AnimationRefPtr* RefPtrCopyConstruct(AnimationRefPtr* a, AnimationRefPtr* rp) {
		uint value = (uint)(*(int*)rp);
		if (value != 0u)
		{
			AddReference((hkReferencedObject*)value);
		}
		*(int*)a = *(int*)rp;
		return a;
	}

	internal static void RefPtrDestruct(AnimationRefPtr* a) {
		uint old = (uint)(*(int*)a);
		if (old != 0u)
		{
			RemoveReference((hkReferencedObject*)old);
		}
		*(int*)a = 0;
	}

	/// <summary>
	/// Returns the raw pointer with no reference taken. RefPtrArrow for AnimationRefPtr returns the
	/// same.
	/// </summary>
	internal static hkaAnimation* RefPtrGet(AnimationRefPtr* a) {
		return (hkaAnimation*)(*(int*)a);
	}

	internal static fd* ArrayConstruct(fd* a) {
		*(int*)a = 0;
		*(int*)((byte*)a + 4) = 0;
		*(int*)((byte*)a + 8) = int.MinValue;
		return a;
	}

	internal static void ArrayDestruct(fd* a) {
	}

	internal static fg* ArrayConstruct(fg* a) {
		*(int*)a = 0;
		*(int*)((byte*)a + 4) = 0;
		*(int*)((byte*)a + 8) = int.MinValue;
		return a;
	}

	internal static void ArrayDestruct(fg* a) {
	}

	/// <summary>
	/// Clearing only zeroes the size word; storage and capacity stay.
	/// </summary>
	internal static void ArrayClear(fg* a) {
		*(int*)((byte*)a + 4) = 0;
	}

	/// <summary>
	/// Exact reservation for 4-byte items.
	/// </summary>
	internal static hkResult* ArrayReserveExact(fg* a, hkResult* b, hkMemoryAllocator* alloc, int n) {
		if ((*(int*)((byte*)a + 8) & 1073741823) < n)
		{
			ArrayReserveNative(b, alloc, (void*)a, n, 4);
			return b;
		}
		*(int*)b = 0;
		return b;
	}

	internal static hkaSkeleton* RefPtrGet(SkeletonRefPtr* a) {
		return (hkaSkeleton*)(*(int*)a);
	}

	internal static SkeletonRefPtrArray* ArrayConstruct(SkeletonRefPtrArray* a) {
		*(int*)a = 0;
		*(int*)((byte*)a + 4) = 0;
		*(int*)((byte*)a + 8) = int.MinValue;
		return a;
	}

	internal static void ArrayDestruct(SkeletonRefPtrArray* a) {
	}

	/// <summary>
	/// Ref-pointer arrays hold 4-byte pointers, so item i is at data + 4·i, with no counting on
	/// read.
	/// </summary>
	internal static SkeletonRefPtr* ArrayGetItem(SkeletonRefPtrArray* a, int i) {
		return (SkeletonRefPtr*)(i * 4 + *(int*)a);
	}

	internal static AnimationRefPtrArray* ArrayConstruct(AnimationRefPtrArray* a) {
		*(int*)a = 0;
		*(int*)((byte*)a + 4) = 0;
		*(int*)((byte*)a + 8) = int.MinValue;
		return a;
	}

	internal static void ArrayDestruct(AnimationRefPtrArray* a) {
	}

	internal static AnimationRefPtr* ArrayGetItem(AnimationRefPtrArray* a, int i) {
		return (AnimationRefPtr*)(i * 4 + *(int*)a);
	}

	internal static AnimationBindingRefPtrArray* ArrayConstruct(AnimationBindingRefPtrArray* a) {
		*(int*)a = 0;
		*(int*)((byte*)a + 4) = 0;
		*(int*)((byte*)a + 8) = int.MinValue;
		return a;
	}

	internal static void ArrayDestruct(AnimationBindingRefPtrArray* a) {
	}

	internal static AnimationBindingRefPtr* ArrayGetItem(AnimationBindingRefPtrArray* a, int i) {
		return (AnimationBindingRefPtr*)(i * 4 + *(int*)a);
	}

	internal static fs* ArrayConstruct(fs* a) {
		*(int*)a = 0;
		*(int*)((byte*)a + 4) = 0;
		*(int*)((byte*)a + 8) = int.MinValue;
		return a;
	}

	internal static void ArrayDestruct(fs* a) {
	}

	internal static ft* ArrayConstruct(ft* a) {
		*(int*)a = 0;
		*(int*)((byte*)a + 4) = 0;
		*(int*)((byte*)a + 8) = int.MinValue;
		return a;
	}

	internal static void ArrayDestruct(ft* a) {
	}

	internal static int ArrayGetSize(gr* a) {
		return *(int*)((byte*)a + 4);
	}

	internal static SkeletonPointerArray* ArrayConstruct(SkeletonPointerArray* a) {
		*(int*)a = 0;
		*(int*)((byte*)a + 4) = 0;
		*(int*)((byte*)a + 8) = int.MinValue;
		return a;
	}

	internal static void ArrayDestruct(SkeletonPointerArray* a) {
	}

	/// <summary>
	/// Plain pointer arrays use the same 4-byte spacing, item i at data + 4·i.
	/// </summary>
	internal static hkaSkeleton** ArrayGetItem(SkeletonPointerArray* a, int i) {
		return (hkaSkeleton**)(i * 4 + *(int*)a);
	}

	internal static int ArrayGetSize(SkeletonPointerArray* a) {
		return *(int*)((byte*)a + 4);
	}

	internal static AnimatedSkeletonPointerArray* ArrayConstruct(AnimatedSkeletonPointerArray* a) {
		*(int*)a = 0;
		*(int*)((byte*)a + 4) = 0;
		*(int*)((byte*)a + 8) = int.MinValue;
		return a;
	}

	internal static void ArrayDestruct(AnimatedSkeletonPointerArray* a) {
	}

	internal static hkaAnimatedSkeleton** ArrayGetItem(AnimatedSkeletonPointerArray* a, int i) {
		return (hkaAnimatedSkeleton**)(i * 4 + *(int*)a);
	}

	internal static int ArrayGetSize(AnimatedSkeletonPointerArray* a) {
		return *(int*)((byte*)a + 4);
	}

	internal static hkaAnimationBinding* RefPtrGet(AnimationBindingRefPtr* a) {
		return (hkaAnimationBinding*)(*(int*)a);
	}

	/// <summary>
	/// Column 3 of hkMatrix3 is at byte 48, with the same spacing as columns 0–2.
	/// </summary>
	internal static hkVector4* MatrixGetColumn3(hkMatrix3* a) {
		return (hkVector4*)((byte*)a + 48);
	}

	internal static void MatrixSetColumn0(hkMatrix3* a, hkVector4* c) {
		Vector4Assign((hkVector4*)a, c);
	}

	internal static void MatrixSetColumn1(hkMatrix3* a, hkVector4* c) {
		Vector4Assign((hkVector4*)((byte*)a + 16), c);
	}

	internal static void MatrixSetColumn2(hkMatrix3* a, hkVector4* c) {
		Vector4Assign((hkVector4*)((byte*)a + 32), c);
	}

	internal static void MatrixSetColumn3(hkMatrix3* a, hkVector4* c) {
		Vector4Assign((hkVector4*)((byte*)a + 48), c);
	}

	/// <summary>
	/// Capacity is the word at byte 8 masked to its low 30 bits.
	/// </summary>
	internal static int ArrayGetCapacity(QsTransformArray* a) {
		return *(int*)((byte*)a + 8) & 1073741823;
	}

	/// <summary>
	/// Grows to at least n: double the current capacity when that covers n, otherwise exactly n.
	/// With capacity 10, n 12 gives 20 and n 25 gives 25. A new array of capacity 0 asked for 3
	/// gets 3. When the capacity already covers n, storage is untouched and 0 goes into b.
	/// </summary>
	internal static hkResult* ArrayReserveGrowing(QsTransformArray* a, hkResult* b, hkMemoryAllocator* alloc, int n) {
		var capacity = *(int*)((byte*)a + 8) & 1073741823;
		if (capacity < n)
		{
			int newNum;
			if (n < (capacity << 1))
			{
				newNum = capacity << 1;
			}
			else
			{
				newNum = n;
			}
			ArrayReserveNative(b, alloc, (void*)a, newNum, 48);
			return b;
		}
		*(int*)b = 0;
		return b;
	}

	/// <summary>
	/// Construct and destruct for plain item types do nothing; the PodTypeTag argument only selects
	/// the overload.
	/// </summary>
	internal static void ConstructItems(hkQsTransform* t, int n, PodTypeTag tag) {
	}

	internal static void DestructItems(hkQsTransform* t, int n, PodTypeTag tag) {
	}

	internal static int ArrayGetCapacity(FloatArray* a) {
		return *(int*)((byte*)a + 8) & 1073741823;
	}

	/// <summary>
	/// Same doubling rule with 4-byte items; capacity 16 and n 17 reserve 32 floats, 128 bytes.
	/// </summary>
	internal static hkResult* ArrayReserveGrowing(FloatArray* a, hkResult* b, hkMemoryAllocator* alloc, int n) {
		var capacity = *(int*)((byte*)a + 8) & 1073741823;
		if (capacity < n)
		{
			int newNum;
			if (n < (capacity << 1))
			{
				newNum = capacity << 1;
			}
			else
			{
				newNum = n;
			}
			ArrayReserveNative(b, alloc, (void*)a, newNum, 4);
			return b;
		}
		*(int*)b = 0;
		return b;
	}

	internal static void DestructItems(float* t, int n, PodTypeTag tag) {
	}

	/// <summary>
	/// Fills n floats with the single value *tcopy. tcopy is not advanced, so this is a fill, not
	/// an array copy. An n of 0 or less writes nothing.
	/// </summary>
	internal static void ConstructItems(float* t, int n, float* tcopy, PodTypeTag tag) {
		var k = 0;
		if (0 < n)
		{
			do
			{
				*(float*)((byte*)t + k * 4) = *tcopy;
				k = k + 1;
			}
			while (k < n);
		}
	}

	internal static hkaAnimation* RefPtrArrow(AnimationRefPtr* a) {
		return (hkaAnimation*)(*(int*)a);
	}

	internal static int ArrayGetCapacity(fg* a) {
		return *(int*)((byte*)a + 8) & 1073741823;
	}

	internal static hkResult* ArrayReserveGrowing(fg* a, hkResult* b, hkMemoryAllocator* alloc, int n) {
		var capacity = *(int*)((byte*)a + 8) & 1073741823;
		if (capacity < n)
		{
			int newNum;
			if (n < (capacity << 1))
			{
				newNum = capacity << 1;
			}
			else
			{
				newNum = n;
			}
			ArrayReserveNative(b, alloc, (void*)a, newNum, 4);
			return b;
		}
		*(int*)b = 0;
		return b;
	}

	internal static void ConstructItems(uint* t, int n, PodTypeTag tag) {
	}

	internal static void DestructItems(uint* t, int n, PodTypeTag tag) {
	}

	internal static hkaSkeleton* RefPtrArrow(SkeletonRefPtr* a) {
		return (hkaSkeleton*)(*(int*)a);
	}

	internal static int ArrayGetCapacity(SkeletonPointerArray* a) {
		return *(int*)((byte*)a + 8) & 1073741823;
	}

	/// <summary>
	/// Clearing a plain pointer array only zeroes the size. The skeletons pointed to get no release
	/// call.
	/// </summary>
	internal static void ArrayClear(SkeletonPointerArray* a) {
		*(int*)((byte*)a + 4) = 0;
	}

	/// <summary>
	/// Same fill for pointer items: each of the n slots gets the pointer in *tcopy, with no
	/// reference counting.
	/// </summary>
	internal static void ConstructItems(hkaSkeleton** t, int n, hkaSkeleton** tcopy, PodTypeTag tag) {
		var k = 0;
		if (0 < n)
		{
			do
			{
				*(int*)((byte*)t + k * 4) = *(int*)tcopy;
				k = k + 1;
			}
			while (k < n);
		}
	}

	internal static int ArrayGetCapacity(AnimatedSkeletonPointerArray* a) {
		return *(int*)((byte*)a + 8) & 1073741823;
	}

	internal static void ArrayClear(AnimatedSkeletonPointerArray* a) {
		*(int*)((byte*)a + 4) = 0;
	}

	internal static void ConstructItems(hkaAnimatedSkeleton** t, int n, hkaAnimatedSkeleton** tcopy, PodTypeTag tag) {
		var k = 0;
		if (0 < n)
		{
			do
			{
				*(int*)((byte*)t + k * 4) = *(int*)tcopy;
				k = k + 1;
			}
			while (k < n);
		}
	}

	/// <summary>
	/// Zeroes the slot so the pointer starts out holding nothing.
	/// </summary>
	internal static ObjectResourceRefPtr* RefPtrConstruct(ObjectResourceRefPtr* a) {
		*(int*)a = 0;
		return a;
	}

	internal static void RefPtrDestruct(ObjectResourceRefPtr* a) {
		uint old = (uint)(*(int*)a);
		if (old != 0u)
		{
			RemoveReference((hkReferencedObject*)old);
		}
		*(int*)a = 0;
	}

	internal static hkObjectResource* RefPtrGet(ObjectResourceRefPtr* a) {
		return (hkObjectResource*)(*(int*)a);
	}

	/// <summary>
	/// Unlike the other setters here, this one adds no reference for e. The old object loses one
	/// only when it differs from e, and the slot then holds e.
	/// </summary>
	internal static void RefPtrSet(ObjectResourceRefPtr* a, hkObjectResource* e) {
		uint old = (uint)(*(int*)a);
		if (old != 0u && !((int)old == (int)e))
		{
			RemoveReference((hkReferencedObject*)old);
		}
		*(int*)a = (int)e;
	}

	internal static hkObjectResource* RefPtrArrow(ObjectResourceRefPtr* a) {
		return (hkObjectResource*)(*(int*)a);
	}

	internal static hkaAnimationBinding* RefPtrArrow(AnimationBindingRefPtr* a) {
		return (hkaAnimationBinding*)(*(int*)a);
	}

	internal static hkBuiltinTypeRegistry* GetBuiltinTypeRegistry() {
		return builtinTypeRegistryInstance;
	}

	internal static int ArrayGetSize(gc* a) {
		return *(int*)((byte*)a + 4);
	}

	internal static int ArrayGetCapacity(gc* a) {
		return *(int*)((byte*)a + 8) & 1073741823;
	}

	/// <summary>
	/// Same doubling rule with 12-byte items.
	/// </summary>
	internal static hkResult* ArrayReserveGrowing(gc* a, hkResult* b, hkMemoryAllocator* alloc, int n) {
		var capacity = *(int*)((byte*)a + 8) & 1073741823;
		if (capacity < n)
		{
			int newNum;
			if (n < (capacity << 1))
			{
				newNum = capacity << 1;
			}
			else
			{
				newNum = n;
			}
			ArrayReserveNative(b, alloc, (void*)a, newNum, 12);
			return b;
		}
		*(int*)b = 0;
		return b;
	}

	/// <summary>
	/// Copies forward item by item, reading each source item at the same byte distance (src − dst)
	/// from its destination. Every 12-byte item goes through NamedVariantAssign, so strings and
	/// counts are handled as in a single assignment. An n of 0 or less does nothing.
	/// </summary>
	internal static void CopyItems(hkRootLevelContainer.NamedVariant* dst, hkRootLevelContainer.NamedVariant* src, int n) {
		if (0 < n)
		{
			hkRootLevelContainer.NamedVariant* item = dst;
			int srcOffset = (int)((byte*)src - (byte*)dst);
			var k = n;
			do
			{
				NamedVariantAssign(item, (hkRootLevelContainer.NamedVariant*)((byte*)item + srcOffset));
				item = (hkRootLevelContainer.NamedVariant*)((byte*)item + 12);
				k--;
			}
			while (k > 0);
		}
	}

	/// <summary>
	/// Copy-constructs n items in place from the matching items of tcopy. The constructed flag
	/// makes the finally block run the placement delete only when NamedVariantCopyConstruct threw.
	/// That delete does nothing, the exception propagates, and items built earlier stay as they
	/// are. A null slot is skipped but counted as done.
	/// </summary>
	internal static void ConstructItems(hkRootLevelContainer.NamedVariant* t, int n, hkRootLevelContainer.NamedVariant* tcopy, NonPodTypeTag tag) {
		var k = 0;
		if (0 < n)
		{
			do
			{
				hkRootLevelContainer.NamedVariant* item = (hkRootLevelContainer.NamedVariant*)((byte*)t + k * 12);
				var constructed = false;
				try
				{
					if (item != null)
					{
						NamedVariantCopyConstruct(item, (hkRootLevelContainer.NamedVariant*)((byte*)tcopy + k * 12));
					}
					constructed = true;
				}
				finally
				{
					if (!constructed)
					{
						delete((void*)item, (hkPlacementNewArg*)((byte*)t + k * 12));
					}
				}
				k = k + 1;
			}
			while (k < n);
		}
	}

	internal static int ArrayGetSize(ShortArray* a) {
		return *(int*)((byte*)a + 4);
	}

	internal static int ArrayGetCapacity(ShortArray* a) {
		return *(int*)((byte*)a + 8) & 1073741823;
	}

	internal static void ArrayClear(ShortArray* a) {
		*(int*)((byte*)a + 4) = 0;
	}

	/// <summary>
	/// Forward copy of 2-byte items using the same src − dst offset as the other CopyItems
	/// overloads.
	/// </summary>
	internal static void CopyItems(short* dst, short* src, int n) {
		if (0 < n)
		{
			short* item = dst;
			int srcOffset = (int)((byte*)src - (byte*)dst);
			var k = n;
			do
			{
				*item = *(short*)((byte*)item + srcOffset);
				item = (short*)((byte*)item + 2);
				k--;
			}
			while (k > 0);
		}
	}

	internal static int ArrayGetCapacity(BoneArray* a) {
		return *(int*)((byte*)a + 8) & 1073741823;
	}

	/// <summary>
	/// Walks the bones from last to first and destroys the string pointer at the start of each
	/// 8-byte item, then zeroes the size. Storage and capacity remain.
	/// </summary>
	internal static void ArrayClear(BoneArray* a) {
		var count = *(int*)((byte*)a + 4);
		hkaBone* items = (hkaBone*)(*(int*)a);
		var index = count - 1;
		if (index >= 0)
		{
			var item = (hkaBone*)((byte*)items + index * 8);
			do
			{
				StringPtrDestruct((hkStringPtr*)item);
				index = index - 1;
				item = (hkaBone*)((byte*)item - 8);
			}
			while (index >= 0);
		}
		*(int*)((byte*)a + 4) = 0;
	}

	/// <summary>
	/// Bones grow in 8-byte items; capacity 4 and n 5 reserve 8 bones, 64 bytes.
	/// </summary>
	internal static hkResult* ArrayReserveGrowing(BoneArray* a, hkResult* b, hkMemoryAllocator* alloc, int n) {
		var capacity = *(int*)((byte*)a + 8) & 1073741823;
		if (capacity < n)
		{
			int newNum;
			if (n < (capacity << 1))
			{
				newNum = capacity << 1;
			}
			else
			{
				newNum = n;
			}
			ArrayReserveNative(b, alloc, (void*)a, newNum, 8);
			return b;
		}
		*(int*)b = 0;
		return b;
	}

	/// <summary>
	/// Same last-to-first string release as ArrayClear for bones, without touching any array size.
	/// </summary>
	internal static void DestructItems(hkaBone* t, int n, NonPodTypeTag tag) {
		var index = n - 1;
		if (index >= 0)
		{
			var item = (hkaBone*)((byte*)t + index * 8);
			do
			{
				StringPtrDestruct((hkStringPtr*)item);
				index = index - 1;
				item = (hkaBone*)((byte*)item - 8);
			}
			while (index >= 0);
		}
	}

	internal static int ArrayGetSize(QsTransformArray* a) {
		return *(int*)((byte*)a + 4);
	}

	internal static void ArrayClear(QsTransformArray* a) {
		*(int*)((byte*)a + 4) = 0;
	}

	internal static int ArrayGetSize(FloatArray* a) {
		return *(int*)((byte*)a + 4);
	}

	internal static void ArrayClear(FloatArray* a) {
		*(int*)((byte*)a + 4) = 0;
	}

	/// <summary>
	/// Forward copy of n floats at the src − dst byte distance. An n of 0 or less copies nothing.
	/// </summary>
	internal static void CopyItems(float* dst, float* src, int n) {
		if (0 < n)
		{
			float* item = dst;
			int srcOffset = (int)((byte*)src - (byte*)dst);
			var k = n;
			do
			{
				*item = *(float*)((byte*)item + srcOffset);
				item = (float*)((byte*)item + 4);
				k--;
			}
			while (k > 0);
		}
	}

	internal static int ArrayGetCapacity(StringPtrArray* a) {
		return *(int*)((byte*)a + 8) & 1073741823;
	}

	/// <summary>
	/// Destroys each 4-byte string pointer from last to first, then sets the size to 0.
	/// </summary>
	internal static void ArrayClear(StringPtrArray* a) {
		hkStringPtr* items = (hkStringPtr*)(*(int*)a);
		var index = *(int*)((byte*)a + 4) - 1;
		if (index >= 0)
		{
			var item = (hkStringPtr*)((byte*)items + index * 4);
			do
			{
				StringPtrDestruct(item);
				index = index - 1;
				item = (hkStringPtr*)((byte*)item - 4);
			}
			while (index >= 0);
		}
		*(int*)((byte*)a + 4) = 0;
	}

	/// <summary>
	/// 4-byte items; capacity 0 and n 1 reserve one string pointer.
	/// </summary>
	internal static hkResult* ArrayReserveGrowing(StringPtrArray* a, hkResult* b, hkMemoryAllocator* alloc, int n) {
		var capacity = *(int*)((byte*)a + 8) & 1073741823;
		if (capacity < n)
		{
			int newNum;
			if (n < (capacity << 1))
			{
				newNum = capacity << 1;
			}
			else
			{
				newNum = n;
			}
			ArrayReserveNative(b, alloc, (void*)a, newNum, 4);
			return b;
		}
		*(int*)b = 0;
		return b;
	}

	/// <summary>
	/// Forward copy of n 4-byte string pointers, each through StringPtrAssign.
	/// </summary>
	internal static void CopyItems(hkStringPtr* dst, hkStringPtr* src, int n) {
		if (0 < n)
		{
			hkStringPtr* item = dst;
			int srcOffset = (int)((byte*)src - (byte*)dst);
			var k = n;
			do
			{
				StringPtrAssign(item, (hkStringPtr*)((byte*)item + srcOffset));
				item = (hkStringPtr*)((byte*)item + 4);
				k--;
			}
			while (k > 0);
		}
	}

	/// <summary>
	/// Destroys strings from last to first; the array size is not changed here.
	/// </summary>
	internal static void DestructItems(hkStringPtr* t, int n, NonPodTypeTag tag) {
		var index = n - 1;
		if (index >= 0)
		{
			var item = (hkStringPtr*)((byte*)t + index * 4);
			do
			{
				StringPtrDestruct(item);
				index = index - 1;
				item = (hkStringPtr*)((byte*)item - 4);
			}
			while (index >= 0);
		}
	}

	/// <summary>
	/// Copy-constructs string pointers in place, with the same constructed flag and
	/// placement-delete handling as the NamedVariant version.
	/// </summary>
	internal static void ConstructItems(hkStringPtr* t, int n, hkStringPtr* tcopy, NonPodTypeTag tag) {
		var k = 0;
		if (0 < n)
		{
			do
			{
				hkStringPtr* item = (hkStringPtr*)((byte*)t + k * 4);
				var constructed = false;
				try
				{
					if (item != null)
					{
						StringPtrConstruct(item, (hkStringPtr*)((byte*)tcopy + k * 4));
					}
					constructed = true;
				}
				finally
				{
					if (!constructed)
					{
						delete((void*)item, (hkPlacementNewArg*)((byte*)t + k * 4));
					}
				}
				k = k + 1;
			}
			while (k < n);
		}
	}

	internal static int ArrayGetCapacity(LocalFrameOnBoneArray* a) {
		return *(int*)((byte*)a + 8) & 1073741823;
	}

	/// <summary>
	/// Each 8-byte item holds a counted pointer at byte 0 and a short at byte 4. Clearing releases
	/// the pointer's reference and zeroes it, last item first, then zeroes the size.
	/// </summary>
	internal static void ArrayClear(LocalFrameOnBoneArray* a) {
		var count = *(int*)((byte*)a + 4);
		hkaSkeleton.LocalFrameOnBone* items = (hkaSkeleton.LocalFrameOnBone*)(*(int*)a);
		var index = count - 1;
		if (index >= 0)
		{
			var item = (hkaSkeleton.LocalFrameOnBone*)((byte*)items + index * 8);
			do
			{
				uint old = (uint)(*(int*)item);
				if (old != 0u)
				{
					RemoveReference((hkReferencedObject*)old);
				}
				*(int*)item = 0;
				index = index - 1;
				item = (hkaSkeleton.LocalFrameOnBone*)((byte*)item - 8);
			}
			while (index >= 0);
		}
		*(int*)((byte*)a + 4) = 0;
	}

	/// <summary>
	/// 8-byte items, same doubling rule.
	/// </summary>
	internal static hkResult* ArrayReserveGrowing(LocalFrameOnBoneArray* a, hkResult* b, hkMemoryAllocator* alloc, int n) {
		var capacity = *(int*)((byte*)a + 8) & 1073741823;
		if (capacity < n)
		{
			int newNum;
			if (n < (capacity << 1))
			{
				newNum = capacity << 1;
			}
			else
			{
				newNum = n;
			}
			ArrayReserveNative(b, alloc, (void*)a, newNum, 8);
			return b;
		}
		*(int*)b = 0;
		return b;
	}

	/// <summary>
	/// For each item: add a reference to the source pointer, release the old destination pointer,
	/// then copy the pointer and the short at byte 4. Adding first keeps a shared object alive when
	/// both items point to it.
	/// </summary>
	internal static void CopyItems(hkaSkeleton.LocalFrameOnBone* dst, hkaSkeleton.LocalFrameOnBone* src, int n) {
		if (0 < n)
		{
			hkaSkeleton.LocalFrameOnBone* item = dst;
			int srcOffset = (int)((byte*)src - (byte*)dst);
			var k = n;
			do
			{
				int value = *(int*)((byte*)item + srcOffset);
				if (value != 0)
				{
					AddReference((hkReferencedObject*)value);
				}
				uint old = (uint)(*(int*)item);
				if (old != 0u)
				{
					RemoveReference((hkReferencedObject*)old);
				}
				*(int*)item = *(int*)((byte*)item + srcOffset);
				*(short*)((byte*)item + 4) = *(short*)((byte*)item + srcOffset + 4);
				item = (hkaSkeleton.LocalFrameOnBone*)((byte*)item + 8);
				k--;
			}
			while (k > 0);
		}
	}

	/// <summary>
	/// Same release as ArrayClear above, without resetting any size.
	/// </summary>
	internal static void DestructItems(hkaSkeleton.LocalFrameOnBone* t, int n, NonPodTypeTag tag) {
		var index = n - 1;
		if (index >= 0)
		{
			var item = (hkaSkeleton.LocalFrameOnBone*)((byte*)t + index * 8);
			do
			{
				uint old = (uint)(*(int*)item);
				if (old != 0u)
				{
					RemoveReference((hkReferencedObject*)old);
				}
				*(int*)item = 0;
				index = index - 1;
				item = (hkaSkeleton.LocalFrameOnBone*)((byte*)item - 8);
			}
			while (index >= 0);
		}
	}

	internal static int ArrayGetCapacity(PartitionArray* a) {
		return *(int*)((byte*)a + 8) & 1073741823;
	}

	/// <summary>
	/// Partitions are 8-byte items with a string pointer at the start. Clearing destroys those
	/// strings from last to first and zeroes the size.
	/// </summary>
	internal static void ArrayClear(PartitionArray* a) {
		var count = *(int*)((byte*)a + 4);
		hkaSkeleton.Partition* items = (hkaSkeleton.Partition*)(*(int*)a);
		var index = count - 1;
		if (index >= 0)
		{
			var item = (hkaSkeleton.Partition*)((byte*)items + index * 8);
			do
			{
				StringPtrDestruct((hkStringPtr*)item);
				index = index - 1;
				item = (hkaSkeleton.Partition*)((byte*)item - 8);
			}
			while (index >= 0);
		}
		*(int*)((byte*)a + 4) = 0;
	}

	internal static hkResult* ArrayReserveGrowing(PartitionArray* a, hkResult* b, hkMemoryAllocator* alloc, int n) {
		var capacity = *(int*)((byte*)a + 8) & 1073741823;
		if (capacity < n)
		{
			int newNum;
			if (n < (capacity << 1))
			{
				newNum = capacity << 1;
			}
			else
			{
				newNum = n;
			}
			ArrayReserveNative(b, alloc, (void*)a, newNum, 8);
			return b;
		}
		*(int*)b = 0;
		return b;
	}

	/// <summary>
	/// Items are 8 bytes: a string pointer at 0 and shorts at 4 and 6. dsti runs 4 bytes into each
	/// destination item, so dsti + srcOffset lands on the source's byte 4 and srci + 6 on its byte
	/// 6. Each item therefore gets the same three fields that PartitionAssign copies.
	/// </summary>
	internal static void CopyItems(hkaSkeleton.Partition* dst, hkaSkeleton.Partition* src, int n) {
		if (0 < n)
		{
			hkaSkeleton.Partition* srci = src;
			hkaSkeleton.Partition* dsti = (hkaSkeleton.Partition*)((byte*)dst + 4);
			int srcOffset = (int)((byte*)src - (byte*)dst);
			var k = n;
			do
			{
				StringPtrAssign((hkStringPtr*)((byte*)dsti - 4), (hkStringPtr*)srci);
				*(short*)dsti = *(short*)((byte*)dsti + srcOffset);
				*(short*)((byte*)dsti + 2) = *(short*)((byte*)srci + 6);
				srci = (hkaSkeleton.Partition*)((byte*)srci + 8);
				dsti = (hkaSkeleton.Partition*)((byte*)dsti + 8);
				k--;
			}
			while (k > 0);
		}
	}

	internal static void DestructItems(hkaSkeleton.Partition* t, int n, NonPodTypeTag tag) {
		var index = n - 1;
		if (index >= 0)
		{
			var item = (hkaSkeleton.Partition*)((byte*)t + index * 8);
			do
			{
				StringPtrDestruct((hkStringPtr*)item);
				index = index - 1;
				item = (hkaSkeleton.Partition*)((byte*)item - 8);
			}
			while (index >= 0);
		}
	}

	internal static int ArrayGetCapacity(fd* a) {
		return *(int*)((byte*)a + 8) & 1073741823;
	}

	internal static int ArrayGetSize(SkeletonRefPtrArray* a) {
		return *(int*)((byte*)a + 4);
	}

	internal static int ArrayGetCapacity(SkeletonRefPtrArray* a) {
		return *(int*)((byte*)a + 8) & 1073741823;
	}

	/// <summary>
	/// The data pointer is kept as an int, and slots are addressed as items + 4·index. Each
	/// non-zero pointer loses its reference and its slot is zeroed, last to first, and then the
	/// size is set to 0.
	/// </summary>
	internal static void ArrayClear(SkeletonRefPtrArray* a) {
		int items = *(int*)a;
		var index = *(int*)((byte*)a + 4) - 1;
		if (index >= 0)
		{
			do
			{
				int item = *(int*)(items + index * 4);
				if (item != 0)
				{
					RemoveReference((hkReferencedObject*)item);
				}
				*(int*)(items + index * 4) = 0;
				index = index - 1;
			}
			while (index >= 0);
		}
		*(int*)((byte*)a + 4) = 0;
	}

	/// <summary>
	/// 4-byte items, same doubling rule as the other ArrayReserveGrowing overloads.
	/// </summary>
	internal static hkResult* ArrayReserveGrowing(SkeletonRefPtrArray* a, hkResult* b, hkMemoryAllocator* alloc, int n) {
		var capacity = *(int*)((byte*)a + 8) & 1073741823;
		if (capacity < n)
		{
			int newNum;
			if (n < (capacity << 1))
			{
				newNum = capacity << 1;
			}
			else
			{
				newNum = n;
			}
			ArrayReserveNative(b, alloc, (void*)a, newNum, 4);
			return b;
		}
		*(int*)b = 0;
		return b;
	}

	/// <summary>
	/// Same per-item order as the other counted copies: reference the source, release the old
	/// destination, then overwrite.
	/// </summary>
	internal static void CopyItems(SkeletonRefPtr* dst, SkeletonRefPtr* src, int n) {
		if (0 < n)
		{
			SkeletonRefPtr* item = dst;
			int srcOffset = (int)((byte*)src - (byte*)dst);
			var k = n;
			do
			{
				int value = *(int*)((byte*)item + srcOffset);
				if (value != 0)
				{
					AddReference((hkReferencedObject*)value);
				}
				uint old = (uint)(*(int*)item);
				if (old != 0u)
				{
					RemoveReference((hkReferencedObject*)old);
				}
				*(int*)item = *(int*)((byte*)item + srcOffset);
				item = (SkeletonRefPtr*)((byte*)item + 4);
				k--;
			}
			while (k > 0);
		}
	}

	/// <summary>
	/// Releases and zeroes each slot from last to first. The item count stays with the caller.
	/// </summary>
	internal static void DestructItems(SkeletonRefPtr* t, int n, NonPodTypeTag tag) {
		var index = n - 1;
		if (index >= 0)
		{
			do
			{
				int item = *(int*)((byte*)t + index * 4);
				if (item != 0)
				{
					RemoveReference((hkReferencedObject*)item);
				}
				*(int*)((byte*)t + index * 4) = 0;
				index = index - 1;
			}
			while (index >= 0);
		}
	}

	/// <summary>
	/// Copy-constructs counted pointers into slots. Each non-zero source pointer gains a reference
	/// before it is written, and the slot's old word is not read.
	/// </summary>
	internal static void ConstructItems(SkeletonRefPtr* t, int n, SkeletonRefPtr* tcopy, NonPodTypeTag tag) {
		var k = 0;
		if (0 < n)
		{
			do
			{
				SkeletonRefPtr* item = (SkeletonRefPtr*)((byte*)t + k * 4);
				var constructed = false;
				try
				{
					if (item != null)
					{
						uint value = (uint)(*(int*)((byte*)tcopy + k * 4));
						if (value != 0u)
						{
							AddReference((hkReferencedObject*)value);
						}
						*(int*)item = *(int*)((byte*)tcopy + k * 4);
					}
					constructed = true;
				}
				finally
				{
					if (!constructed)
					{
						delete((void*)item, (hkPlacementNewArg*)((byte*)t + k * 4));
					}
				}
				k = k + 1;
			}
			while (k < n);
		}
	}

	internal static int ArrayGetSize(AnimationRefPtrArray* a) {
		return *(int*)((byte*)a + 4);
	}

	internal static int ArrayGetCapacity(AnimationRefPtrArray* a) {
		return *(int*)((byte*)a + 8) & 1073741823;
	}

	/// <summary>
	/// Same release loop as for skeleton pointers: last to first, release non-zero entries, zero
	/// each slot, then set the size to 0.
	/// </summary>
	internal static void ArrayClear(AnimationRefPtrArray* a) {
		int items = *(int*)a;
		var index = *(int*)((byte*)a + 4) - 1;
		if (index >= 0)
		{
			do
			{
				int item = *(int*)(items + index * 4);
				if (item != 0)
				{
					RemoveReference((hkReferencedObject*)item);
				}
				*(int*)(items + index * 4) = 0;
				index = index - 1;
			}
			while (index >= 0);
		}
		*(int*)((byte*)a + 4) = 0;
	}

	internal static hkResult* ArrayReserveGrowing(AnimationRefPtrArray* a, hkResult* b, hkMemoryAllocator* alloc, int n) {
		var capacity = *(int*)((byte*)a + 8) & 1073741823;
		if (capacity < n)
		{
			int newNum;
			if (n < (capacity << 1))
			{
				newNum = capacity << 1;
			}
			else
			{
				newNum = n;
			}
			ArrayReserveNative(b, alloc, (void*)a, newNum, 4);
			return b;
		}
		*(int*)b = 0;
		return b;
	}

	/// <summary>
	/// Add before release for each item, as for skeleton pointers. srcOffset lets one pointer walk
	/// both arrays.
	/// </summary>
	internal static void CopyItems(AnimationRefPtr* dst, AnimationRefPtr* src, int n) {
		if (0 < n)
		{
			AnimationRefPtr* item = dst;
			int srcOffset = (int)((byte*)src - (byte*)dst);
			var k = n;
			do
			{
				int value = *(int*)((byte*)item + srcOffset);
				if (value != 0)
				{
					AddReference((hkReferencedObject*)value);
				}
				uint old = (uint)(*(int*)item);
				if (old != 0u)
				{
					RemoveReference((hkReferencedObject*)old);
				}
				*(int*)item = *(int*)((byte*)item + srcOffset);
				item = (AnimationRefPtr*)((byte*)item + 4);
				k--;
			}
			while (k > 0);
		}
	}

	internal static void DestructItems(AnimationRefPtr* t, int n, NonPodTypeTag tag) {
		var index = n - 1;
		if (index >= 0)
		{
			do
			{
				int item = *(int*)((byte*)t + index * 4);
				if (item != 0)
				{
					RemoveReference((hkReferencedObject*)item);
				}
				*(int*)((byte*)t + index * 4) = 0;
				index = index - 1;
			}
			while (index >= 0);
		}
	}

	/// <summary>
	/// Same in-place construction as for skeleton pointers, including the placement delete when a
	/// copy throws.
	/// </summary>
	internal static void ConstructItems(AnimationRefPtr* t, int n, AnimationRefPtr* tcopy, NonPodTypeTag tag) {
		var k = 0;
		if (0 < n)
		{
			do
			{
				AnimationRefPtr* item = (AnimationRefPtr*)((byte*)t + k * 4);
				var constructed = false;
				try
				{
					if (item != null)
					{
						uint value = (uint)(*(int*)((byte*)tcopy + k * 4));
						if (value != 0u)
						{
							AddReference((hkReferencedObject*)value);
						}
						*(int*)item = *(int*)((byte*)tcopy + k * 4);
					}
					constructed = true;
				}
				finally
				{
					if (!constructed)
					{
						delete((void*)item, (hkPlacementNewArg*)((byte*)t + k * 4));
					}
				}
				k = k + 1;
			}
			while (k < n);
		}
	}

	internal static int ArrayGetSize(AnimationBindingRefPtrArray* a) {
		return *(int*)((byte*)a + 4);
	}

	internal static int ArrayGetCapacity(AnimationBindingRefPtrArray* a) {
		return *(int*)((byte*)a + 8) & 1073741823;
	}

	/// <summary>
	/// The AnimationBindingRefPtr array helpers repeat the skeleton ones: 4-byte counted items
	/// released last to first.
	/// </summary>
	internal static void ArrayClear(AnimationBindingRefPtrArray* a) {
		int items = *(int*)a;
		var index = *(int*)((byte*)a + 4) - 1;
		if (index >= 0)
		{
			do
			{
				int item = *(int*)(items + index * 4);
				if (item != 0)
				{
					RemoveReference((hkReferencedObject*)item);
				}
				*(int*)(items + index * 4) = 0;
				index = index - 1;
			}
			while (index >= 0);
		}
		*(int*)((byte*)a + 4) = 0;
	}

	internal static hkResult* ArrayReserveGrowing(AnimationBindingRefPtrArray* a, hkResult* b, hkMemoryAllocator* alloc, int n) {
		var capacity = *(int*)((byte*)a + 8) & 1073741823;
		if (capacity < n)
		{
			int newNum;
			if (n < (capacity << 1))
			{
				newNum = capacity << 1;
			}
			else
			{
				newNum = n;
			}
			ArrayReserveNative(b, alloc, (void*)a, newNum, 4);
			return b;
		}
		*(int*)b = 0;
		return b;
	}

	/// <summary>
	/// Counted forward copy, adding the source reference before releasing the destination's.
	/// </summary>
	internal static void CopyItems(AnimationBindingRefPtr* dst, AnimationBindingRefPtr* src, int n) {
		if (0 < n)
		{
			AnimationBindingRefPtr* item = dst;
			int srcOffset = (int)((byte*)src - (byte*)dst);
			var k = n;
			do
			{
				int value = *(int*)((byte*)item + srcOffset);
				if (value != 0)
				{
					AddReference((hkReferencedObject*)value);
				}
				uint old = (uint)(*(int*)item);
				if (old != 0u)
				{
					RemoveReference((hkReferencedObject*)old);
				}
				*(int*)item = *(int*)((byte*)item + srcOffset);
				item = (AnimationBindingRefPtr*)((byte*)item + 4);
				k--;
			}
			while (k > 0);
		}
	}

	internal static void DestructItems(AnimationBindingRefPtr* t, int n, NonPodTypeTag tag) {
		var index = n - 1;
		if (index >= 0)
		{
			do
			{
				int item = *(int*)((byte*)t + index * 4);
				if (item != 0)
				{
					RemoveReference((hkReferencedObject*)item);
				}
				*(int*)((byte*)t + index * 4) = 0;
				index = index - 1;
			}
			while (index >= 0);
		}
	}

	/// <summary>
	/// In-place counted construction with the placement-delete guard.
	/// </summary>
	internal static void ConstructItems(AnimationBindingRefPtr* t, int n, AnimationBindingRefPtr* tcopy, NonPodTypeTag tag) {
		var k = 0;
		if (0 < n)
		{
			do
			{
				AnimationBindingRefPtr* item = (AnimationBindingRefPtr*)((byte*)t + k * 4);
				var constructed = false;
				try
				{
					if (item != null)
					{
						uint value = (uint)(*(int*)((byte*)tcopy + k * 4));
						if (value != 0u)
						{
							AddReference((hkReferencedObject*)value);
						}
						*(int*)item = *(int*)((byte*)tcopy + k * 4);
					}
					constructed = true;
				}
				finally
				{
					if (!constructed)
					{
						delete((void*)item, (hkPlacementNewArg*)((byte*)t + k * 4));
					}
				}
				k = k + 1;
			}
			while (k < n);
		}
	}

	internal static int ArrayGetSize(fs* a) {
		return *(int*)((byte*)a + 4);
	}

	internal static int ArrayGetCapacity(fs* a) {
		return *(int*)((byte*)a + 8) & 1073741823;
	}

	/// <summary>
	/// Same release loop for fs items.
	/// </summary>
	internal static void ArrayClear(fs* a) {
		int items = *(int*)a;
		var index = *(int*)((byte*)a + 4) - 1;
		if (index >= 0)
		{
			do
			{
				int item = *(int*)(items + index * 4);
				if (item != 0)
				{
					RemoveReference((hkReferencedObject*)item);
				}
				*(int*)(items + index * 4) = 0;
				index = index - 1;
			}
			while (index >= 0);
		}
		*(int*)((byte*)a + 4) = 0;
	}

	internal static hkResult* ArrayReserveGrowing(fs* a, hkResult* b, hkMemoryAllocator* alloc, int n) {
		var capacity = *(int*)((byte*)a + 8) & 1073741823;
		if (capacity < n)
		{
			int newNum;
			if (n < (capacity << 1))
			{
				newNum = capacity << 1;
			}
			else
			{
				newNum = n;
			}
			ArrayReserveNative(b, alloc, (void*)a, newNum, 4);
			return b;
		}
		*(int*)b = 0;
		return b;
	}

	/// <summary>
	/// Counted copy for ig items, which are handled as 4-byte reference-counted words.
	/// </summary>
	internal static void CopyItems(ig* dst, ig* src, int n) {
		if (0 < n)
		{
			ig* item = dst;
			int srcOffset = (int)((byte*)src - (byte*)dst);
			var k = n;
			do
			{
				int value = *(int*)((byte*)item + srcOffset);
				if (value != 0)
				{
					AddReference((hkReferencedObject*)value);
				}
				uint old = (uint)(*(int*)item);
				if (old != 0u)
				{
					RemoveReference((hkReferencedObject*)old);
				}
				*(int*)item = *(int*)((byte*)item + srcOffset);
				item = (ig*)((byte*)item + 4);
				k--;
			}
			while (k > 0);
		}
	}

	/// <summary>
	/// Releases and zeroes ig slots from last to first.
	/// </summary>
	internal static void DestructItems(ig* t, int n, NonPodTypeTag tag) {
		var index = n - 1;
		if (index >= 0)
		{
			do
			{
				int item = *(int*)((byte*)t + index * 4);
				if (item != 0)
				{
					RemoveReference((hkReferencedObject*)item);
				}
				*(int*)((byte*)t + index * 4) = 0;
				index = index - 1;
			}
			while (index >= 0);
		}
	}

	/// <summary>
	/// In-place counted construction for ig items.
	/// </summary>
	internal static void ConstructItems(ig* t, int n, ig* tcopy, NonPodTypeTag tag) {
		var k = 0;
		if (0 < n)
		{
			do
			{
				ig* item = (ig*)((byte*)t + k * 4);
				var constructed = false;
				try
				{
					if (item != null)
					{
						uint value = (uint)(*(int*)((byte*)tcopy + k * 4));
						if (value != 0u)
						{
							AddReference((hkReferencedObject*)value);
						}
						*(int*)item = *(int*)((byte*)tcopy + k * 4);
					}
					constructed = true;
				}
				finally
				{
					if (!constructed)
					{
						delete((void*)item, (hkPlacementNewArg*)((byte*)t + k * 4));
					}
				}
				k = k + 1;
			}
			while (k < n);
		}
	}

	internal static int ArrayGetSize(ft* a) {
		return *(int*)((byte*)a + 4);
	}

	internal static int ArrayGetCapacity(ft* a) {
		return *(int*)((byte*)a + 8) & 1073741823;
	}

	/// <summary>
	/// Same release loop for ft items.
	/// </summary>
	internal static void ArrayClear(ft* a) {
		int items = *(int*)a;
		var index = *(int*)((byte*)a + 4) - 1;
		if (index >= 0)
		{
			do
			{
				int item = *(int*)(items + index * 4);
				if (item != 0)
				{
					RemoveReference((hkReferencedObject*)item);
				}
				*(int*)(items + index * 4) = 0;
				index = index - 1;
			}
			while (index >= 0);
		}
		*(int*)((byte*)a + 4) = 0;
	}

	internal static hkResult* ArrayReserveGrowing(ft* a, hkResult* b, hkMemoryAllocator* alloc, int n) {
		var capacity = *(int*)((byte*)a + 8) & 1073741823;
		if (capacity < n)
		{
			int newNum;
			if (n < (capacity << 1))
			{
				newNum = capacity << 1;
			}
			else
			{
				newNum = n;
			}
			ArrayReserveNative(b, alloc, (void*)a, newNum, 4);
			return b;
		}
		*(int*)b = 0;
		return b;
	}

	/// <summary>
	/// Counted copy for ih items, in the same add-before-release order.
	/// </summary>
	internal static void CopyItems(ih* dst, ih* src, int n) {
		if (0 < n)
		{
			ih* item = dst;
			int srcOffset = (int)((byte*)src - (byte*)dst);
			var k = n;
			do
			{
				int value = *(int*)((byte*)item + srcOffset);
				if (value != 0)
				{
					AddReference((hkReferencedObject*)value);
				}
				uint old = (uint)(*(int*)item);
				if (old != 0u)
				{
					RemoveReference((hkReferencedObject*)old);
				}
				*(int*)item = *(int*)((byte*)item + srcOffset);
				item = (ih*)((byte*)item + 4);
				k--;
			}
			while (k > 0);
		}
	}

	internal static void DestructItems(ih* t, int n, NonPodTypeTag tag) {
		var index = n - 1;
		if (index >= 0)
		{
			do
			{
				int item = *(int*)((byte*)t + index * 4);
				if (item != 0)
				{
					RemoveReference((hkReferencedObject*)item);
				}
				*(int*)((byte*)t + index * 4) = 0;
				index = index - 1;
			}
			while (index >= 0);
		}
	}

	/// <summary>
	/// In-place counted construction for ih items.
	/// </summary>
	internal static void ConstructItems(ih* t, int n, ih* tcopy, NonPodTypeTag tag) {
		var k = 0;
		if (0 < n)
		{
			do
			{
				ih* item = (ih*)((byte*)t + k * 4);
				var constructed = false;
				try
				{
					if (item != null)
					{
						uint value = (uint)(*(int*)((byte*)tcopy + k * 4));
						if (value != 0u)
						{
							AddReference((hkReferencedObject*)value);
						}
						*(int*)item = *(int*)((byte*)tcopy + k * 4);
					}
					constructed = true;
				}
				finally
				{
					if (!constructed)
					{
						delete((void*)item, (hkPlacementNewArg*)((byte*)t + k * 4));
					}
				}
				k = k + 1;
			}
			while (k < n);
		}
	}

	internal static void DestructItems(hkaSkeleton** t, int n, PodTypeTag tag) {
	}

	internal static void DestructItems(hkaAnimatedSkeleton** t, int n, PodTypeTag tag) {
	}

	/// <summary>
	/// Same raw read as RefPtrGet, with no count change.
	/// </summary>
	internal static hkObjectResource* RefPtrValue(ObjectResourceRefPtr* a) {
		return (hkObjectResource*)(*(int*)a);
	}

	/// <summary>
	/// Assigns the two string pointers at bytes 0 and 4 through StringPtrAssign. The counted
	/// pointer at byte 8 gets the same self-check and add-before-remove order as RefVariantAssign.
	/// </summary>
	internal static hkRootLevelContainer.NamedVariant* NamedVariantAssign(hkRootLevelContainer.NamedVariant* a, hkRootLevelContainer.NamedVariant* b) {
		StringPtrAssign((hkStringPtr*)a, (hkStringPtr*)b);
		StringPtrAssign((hkStringPtr*)((byte*)a + 4), (hkStringPtr*)((byte*)b + 4));
		hkRefVariant* source = (hkRefVariant*)((byte*)b + 8);
		hkRefVariant* target = (hkRefVariant*)((byte*)a + 8);
		if (target != source)
		{
			hkReferencedObject* value = (hkReferencedObject*)(*(int*)source);
			if (value != null)
			{
				AddReference(value);
			}
			uint old = (uint)(*(int*)target);
			if (old != 0u)
			{
				RemoveReference((hkReferencedObject*)old);
			}
			*(int*)target = (int)value;
		}
		return a;
	}

	/// <summary>
	/// Assigns the counted pointer at byte 0 and the short at byte 4, the same step that CopyItems
	/// applies to each LocalFrameOnBone item.
	/// </summary>
	internal static hkaSkeleton.LocalFrameOnBone* LocalFrameOnBoneAssign(hkaSkeleton.LocalFrameOnBone* a, hkaSkeleton.LocalFrameOnBone* b) {
		uint value = (uint)(*(int*)b);
		if (value != 0u)
		{
			AddReference((hkReferencedObject*)value);
		}
		uint old = (uint)(*(int*)a);
		if (old != 0u)
		{
			RemoveReference((hkReferencedObject*)old);
		}
		*(int*)a = *(int*)b;
		*(short*)((byte*)a + 4) = *(short*)((byte*)b + 4);
		return a;
	}

	/// <summary>
	/// Copies the string through StringPtrAssign and the two shorts at bytes 4 and 6 directly.
	/// </summary>
	internal static hkaSkeleton.Partition* PartitionAssign(hkaSkeleton.Partition* a, hkaSkeleton.Partition* b) {
		StringPtrAssign((hkStringPtr*)a, (hkStringPtr*)b);
		*(short*)((byte*)a + 4) = *(short*)((byte*)b + 4);
		*(short*)((byte*)a + 6) = *(short*)((byte*)b + 6);
		return a;
	}

	/// <summary>
	/// Releases and zeroes the slot, then returns its address; b is not read.
	/// </summary>
	internal static void* RefPtrDestructAndReturn(SkeletonRefPtr* a, uint b) {
		uint old = (uint)(*(int*)a);
		if (old != 0u)
		{
			RemoveReference((hkReferencedObject*)old);
		}
		*(int*)a = 0;
		return (void*)a;
	}

	internal static void* RefPtrDestructAndReturn(AnimationRefPtr* a, uint b) {
		uint old = (uint)(*(int*)a);
		if (old != 0u)
		{
			RemoveReference((hkReferencedObject*)old);
		}
		*(int*)a = 0;
		return (void*)a;
	}

	internal static void* RefPtrDestructAndReturn(AnimationBindingRefPtr* a, uint b) {
		uint old = (uint)(*(int*)a);
		if (old != 0u)
		{
			RemoveReference((hkReferencedObject*)old);
		}
		*(int*)a = 0;
		return (void*)a;
	}

	internal static void* RefPtrDestructAndReturn(ig* a, uint b) {
		uint old = (uint)(*(int*)a);
		if (old != 0u)
		{
			RemoveReference((hkReferencedObject*)old);
		}
		*(int*)a = 0;
		return (void*)a;
	}

	internal static void* RefPtrDestructAndReturn(ih* a, uint b) {
		uint old = (uint)(*(int*)a);
		if (old != 0u)
		{
			RemoveReference((hkReferencedObject*)old);
		}
		*(int*)a = 0;
		return (void*)a;
	}

	/// <summary>
	/// Destroying a bone or a partition destroys only the string pointer at its start.
	/// </summary>
	internal static void BoneDestruct(hkaBone* a) {
		StringPtrDestruct((hkStringPtr*)a);
	}

	/// <summary>
	/// Releases the counted pointer at the start and zeroes it; the short at byte 4 is left as it
	/// is.
	/// </summary>
	internal static void LocalFrameOnBoneDestruct(hkaSkeleton.LocalFrameOnBone* a) {
		uint old = (uint)(*(int*)a);
		if (old != 0u)
		{
			RemoveReference((hkReferencedObject*)old);
		}
		*(int*)a = 0;
	}

	internal static void PartitionDestruct(hkaSkeleton.Partition* a) {
		StringPtrDestruct((hkStringPtr*)a);
	}

	/// <summary>
	/// The EmptyDelete methods take an address and a uint and do nothing.
	/// </summary>
	internal static void EmptyDelete1(void* a, uint b) {
	}

	internal static void EmptyDelete2(void* a, uint b) {
	}

	internal static void EmptyDelete3(void* a, uint b) {
	}

	internal static void EmptyDelete4(void* a, uint b) {
	}

	internal static void EmptyDelete5(void* a, uint b) {
	}

	internal static void DestructItems(short* t, int n, PodTypeTag tag) {
	}

	[SpecialName]
	internal static SkeletonRefPtr* RefPtrCopyConstruct(SkeletonRefPtr* a, SkeletonRefPtr* rp) {
		uint value = (uint)(*(int*)rp);
		if (value != 0u)
		{
			AddReference((hkReferencedObject*)value);
		}
		*(int*)a = *(int*)rp;
		return a;
	}

	internal static void RefPtrDestruct(SkeletonRefPtr* a) {
		uint old = (uint)(*(int*)a);
		if (old != 0u)
		{
			RemoveReference((hkReferencedObject*)old);
		}
		*(int*)a = 0;
	}

	/// <summary>
	/// Add first, then release: even when a and rp are the same slot holding the only reference,
	/// the count goes 1, 2, 1 instead of 1, 0.
	/// </summary>
	internal static void RefPtrAssign(SkeletonRefPtr* a, SkeletonRefPtr* rp) {
		uint value = (uint)(*(int*)rp);
		if (value != 0u)
		{
			AddReference((hkReferencedObject*)value);
		}
		uint old = (uint)(*(int*)a);
		if (old != 0u)
		{
			RemoveReference((hkReferencedObject*)old);
		}
		*(int*)a = *(int*)rp;
	}

	/// <summary>
	/// Same add-then-release assignment for AnimationRefPtr.
	/// </summary>
	internal static void RefPtrAssign(AnimationRefPtr* a, AnimationRefPtr* rp) {
		uint value = (uint)(*(int*)rp);
		if (value != 0u)
		{
			AddReference((hkReferencedObject*)value);
		}
		uint old = (uint)(*(int*)a);
		if (old != 0u)
		{
			RemoveReference((hkReferencedObject*)old);
		}
		*(int*)a = *(int*)rp;
	}

	[SpecialName]
	internal static AnimationBindingRefPtr* RefPtrCopyConstruct(AnimationBindingRefPtr* a, AnimationBindingRefPtr* rp) {
		uint value = (uint)(*(int*)rp);
		if (value != 0u)
		{
			AddReference((hkReferencedObject*)value);
		}
		*(int*)a = *(int*)rp;
		return a;
	}

	internal static void RefPtrDestruct(AnimationBindingRefPtr* a) {
		uint old = (uint)(*(int*)a);
		if (old != 0u)
		{
			RemoveReference((hkReferencedObject*)old);
		}
		*(int*)a = 0;
	}

	/// <summary>
	/// Same add-then-release assignment for AnimationBindingRefPtr.
	/// </summary>
	internal static void RefPtrAssign(AnimationBindingRefPtr* a, AnimationBindingRefPtr* rp) {
		uint value = (uint)(*(int*)rp);
		if (value != 0u)
		{
			AddReference((hkReferencedObject*)value);
		}
		uint old = (uint)(*(int*)a);
		if (old != 0u)
		{
			RemoveReference((hkReferencedObject*)old);
		}
		*(int*)a = *(int*)rp;
	}

	[SpecialName]
	internal static ig* RefPtrCopyConstruct(ig* a, ig* rp) {
		uint value = (uint)(*(int*)rp);
		if (value != 0u)
		{
			AddReference((hkReferencedObject*)value);
		}
		*(int*)a = *(int*)rp;
		return a;
	}

	internal static void RefPtrDestruct(ig* a) {
		uint old = (uint)(*(int*)a);
		if (old != 0u)
		{
			RemoveReference((hkReferencedObject*)old);
		}
		*(int*)a = 0;
	}

	/// <summary>
	/// Same add-then-release assignment for ig, ih and ge slots.
	/// </summary>
	internal static void RefPtrAssign(ig* a, ig* rp) {
		uint value = (uint)(*(int*)rp);
		if (value != 0u)
		{
			AddReference((hkReferencedObject*)value);
		}
		uint old = (uint)(*(int*)a);
		if (old != 0u)
		{
			RemoveReference((hkReferencedObject*)old);
		}
		*(int*)a = *(int*)rp;
	}

	[SpecialName]
	internal static ih* RefPtrCopyConstruct(ih* a, ih* rp) {
		uint value = (uint)(*(int*)rp);
		if (value != 0u)
		{
			AddReference((hkReferencedObject*)value);
		}
		*(int*)a = *(int*)rp;
		return a;
	}

	internal static void RefPtrDestruct(ih* a) {
		uint old = (uint)(*(int*)a);
		if (old != 0u)
		{
			RemoveReference((hkReferencedObject*)old);
		}
		*(int*)a = 0;
	}

	internal static void RefPtrAssign(ih* a, ih* rp) {
		uint value = (uint)(*(int*)rp);
		if (value != 0u)
		{
			AddReference((hkReferencedObject*)value);
		}
		uint old = (uint)(*(int*)a);
		if (old != 0u)
		{
			RemoveReference((hkReferencedObject*)old);
		}
		*(int*)a = *(int*)rp;
	}

	[SpecialName]
	internal static ge* RefPtrCopyConstruct(ge* a, ge* rp) {
		uint value = (uint)(*(int*)rp);
		if (value != 0u)
		{
			AddReference((hkReferencedObject*)value);
		}
		*(int*)a = *(int*)rp;
		return a;
	}

	internal static void RefPtrAssign(ge* a, ge* rp) {
		uint value = (uint)(*(int*)rp);
		if (value != 0u)
		{
			AddReference((hkReferencedObject*)value);
		}
		uint old = (uint)(*(int*)a);
		if (old != 0u)
		{
			RemoveReference((hkReferencedObject*)old);
		}
		*(int*)a = *(int*)rp;
	}

	/// <summary>
	/// uint.MaxValue is the unset marker; any other value counts as set.
	/// </summary>
	[return: MarshalAs (UnmanagedType.U1)]
	internal static bool IsDllMainReasonSet() {
		int result;
		if (__native_dllmain_reason == uint.MaxValue)
		{
			result = 0;
		}
		else
		{
			result = 1;
		}
		return result != 0;
	}

	[return: MarshalAs (UnmanagedType.U1)]
	internal static bool IsProcessAttach() {
		return __native_dllmain_reason == 1u;
	}

	[return: MarshalAs (UnmanagedType.U1)]
	internal static bool IsProcessDetach() {
		return __native_dllmain_reason == 0u;
	}

	/// <summary>
	/// Same unset test for the vcclrit reason.
	/// </summary>
	[return: MarshalAs (UnmanagedType.U1)]
	internal static bool IsVcclritReasonSet() {
		int result;
		if (__native_vcclrit_reason == uint.MaxValue)
		{
			result = 0;
		}
		else
		{
			result = 1;
		}
		return result != 0;
	}

	/// <summary>
	/// True when no DllMain reason is recorded, or when a vcclrit reason is. Otherwise true only if
	/// the DllMain reason is neither 1 nor 0. For example, reason 1 with no vcclrit reason gives
	/// false, and reason 2 gives true.
	/// </summary>
	[return: MarshalAs (UnmanagedType.U1)]
	internal static bool IsSafeToInitialize() {
		bool dllMainReasonSet = __native_dllmain_reason != uint.MaxValue;
		if (!dllMainReasonSet)
		{
			return true;
		}
		bool vcclritReasonSet = __native_vcclrit_reason != uint.MaxValue;
		if (vcclritReasonSet)
		{
			return true;
		}
		return !(__native_dllmain_reason == 1u) && !(__native_dllmain_reason == 0u);
	}

	/// <summary>
	/// Calls GC.KeepAlive on a boxed int.MaxValue and returns 0; cookie is not read.
	/// </summary>
	internal static int KeepAliveCallback(void* cookie) {
		GC.KeepAlive((object)int.MaxValue);
		return 0;
	}

	/// <summary>
	/// &amp;&amp; binds tighter than ||. The result is true when per-process initialisation exists
	/// and hasn't run, or when native initialisation exists, hasn't run and the startup state is
	/// still the default.
	/// </summary>
	[return: MarshalAs (UnmanagedType.U1)]
	internal static bool NeedsInitialization() {
		int result;
		if (HasPerProcessInitialization() && !initializedPerProcess || HasNativeInitialization() && !initializedNative && __native_startup_state == default(__enative_startup_state))
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return result != 0;
	}

	[return: MarshalAs (UnmanagedType.U1)]
	internal static bool ReadInitializedState() {
		return oi;
	}

	/// <summary>
	/// Each Reset method writes its field's zero or default value and nothing else.
	/// </summary>
	internal static void ResetExitEnabled() {
		exitEnabled = 0;
	}
	internal static void ResetExitStarted() {
		exitStarted = 0;
	}
	internal static void ResetInitializedFlag() {
		initializedFlag = false;
	}
	internal static void ResetThirdProgressState() {
		thirdProgressState = default(CrtImplementationDetails.Progress.State);
	}
	internal static void ResetSecondProgressState() {
		secondProgressState = default(CrtImplementationDetails.Progress.State);
	}
	internal static void ResetFourthProgressState() {
		fourthProgressState = default(CrtImplementationDetails.Progress.State);
	}
	internal static void ResetFirstProgressState() {
		firstProgressState = default(CrtImplementationDetails.Progress.State);
	}

	/// <summary>
	/// The stage message goes into the GCHandle first, so a catch that reads it back with
	/// GcRootGetTarget, as Initialize does, reports this stage if the core call throws.
	/// </summary>
	internal static void InitializeDefaultAppDomain(CrtImplementationDetails.LanguageSupport* arg) {
		GcRootSetTarget((StringGcRoot*)arg, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		InitializeDefaultAppDomainCore();
	}

	/// <summary>
	/// Same message-first order; anu then receives an EventHandler bound to OnDomainUnload.
	/// </summary>
	[DebuggerStepThrough]
	internal static void RegisterUnloadEvents(CrtImplementationDetails.LanguageSupport* arg) {
		GcRootSetTarget((StringGcRoot*)arg, "The C++ module failed to load during registration for the unload events.\n");
		anu(new EventHandler(OnDomainUnload));
	}

	/// <summary>
	/// CleanupAfterFailure uses this wrapper, while OnDomainUnload calls _app_exit_callback itself.
	/// </summary>
	internal static void RunAppExitCallbacks() {
		_app_exit_callback();
	}

	/// <summary>
	/// _exit_callback runs before the flags are cleared. _cexit and the startup-state reset happen
	/// only when ownsNativeStartup is set. Always returns 0.
	/// </summary>
	internal static int CleanupOnExit(void* cookie) {
		_exit_callback();
		initializedPerProcess = false;
		if (ownsNativeStartup)
		{
			_cexit();
			__native_startup_state = default(__enative_startup_state);
			ownsNativeStartup = false;
		}
		initializedNative = false;
		return 0;
	}

	/// <summary>
	/// The Exchange lets only the first unload event through. The count is decremented before the
	/// callbacks run, and ExecuteExitCode follows only if that decrement reached 0, as when the
	/// count was 1.
	/// </summary>
	[PrePrepareMethod]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal static void OnDomainUnload(object source, EventArgs arguments) {
		if (exitEnabled != 0 && Interlocked.Exchange(ref exitStarted, 1) == 0)
		{
			bool executeExitCode = Interlocked.Decrement(ref appDomainCount) == 0;
			_app_exit_callback();
			if (executeExitCode)
			{
				ExecuteExitCode();
			}
		}
	}

	/// <summary>
	/// Undoes the count taken in Initialize and runs the app exit callbacks, plus ExecuteExitCode
	/// when this was the last domain. An exception from this cleanup goes to ant along with the
	/// original one. The bare catch passes null for throws that are not Exceptions.
	/// </summary>
	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal static void CleanupAfterFailure(CrtImplementationDetails.LanguageSupport* arg, Exception innerException) {
		try
		{
			bool executeExitCode = Interlocked.Decrement(ref appDomainCount) == 0;
			RunAppExitCallbacks();
			if (executeExitCode)
			{
				ExecuteExitCode();
			}
		}
		catch (Exception e)
		{
			ant(innerException, e);
		}
		catch
		{
			ant(innerException, null);
		}
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough]
	internal static void Initialize(CrtImplementationDetails.LanguageSupport* info) {
		bool incremented = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			GcRootSetTarget((StringGcRoot*)info, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			try {
			}
			finally
			{
				Interlocked.Increment(ref appDomainCount);
				incremented = true;
			}

			InitializeCore(info);
		}
		catch (Exception e)
		{
			if (incremented)
			{
				CleanupAfterFailure(info, e);
			}
			anr(GcRootGetTarget((StringGcRoot*)info), e);
		}
		catch
		{
			if (incremented)
			{
				CleanupAfterFailure(info, null);
			}
			anr(GcRootGetTarget((StringGcRoot*)info), (Exception)null);
		}
	}

	/// <summary>
	/// A LanguageSupport begins with a string GC root; construct and destruct pass straight to
	/// GcRootConstruct and GcRootDestruct.
	/// </summary>
	internal static CrtImplementationDetails.LanguageSupport* LanguageSupportConstruct(CrtImplementationDetails.LanguageSupport* arg) {
		GcRootConstruct((StringGcRoot*)arg);
		return arg;
	}

	internal static void LanguageSupportDestruct(CrtImplementationDetails.LanguageSupport* arg) {
		GcRootDestruct((StringGcRoot*)arg);
	}

	/// <summary>
	/// Allocates a normal GCHandle with no target and stores its pointer as an int in the first
	/// word. GcRootSetTarget and GcRootGetTarget read it back from there.
	/// </summary>
	[DebuggerStepThrough]
	internal static StringGcRoot* GcRootConstruct(StringGcRoot* arg) {
		IntPtr handle = (IntPtr)GCHandle.Alloc(null);
		*(int*)arg = (int)handle.ToPointer();
		return arg;
	}

	/// <summary>
	/// Frees the handle and zeroes the word, so the root must not be used afterwards.
	/// </summary>
	[DebuggerStepThrough]
	internal static void GcRootDestruct(StringGcRoot* arg) {
		GCHandle handle = (GCHandle)new IntPtr(*(int*)arg);
		handle.Free();
		*(int*)arg = 0;
	}

	/// <summary>
	/// Replaces the handle's target with the given message.
	/// </summary>
	[DebuggerStepThrough]
	internal static StringGcRoot* GcRootSetTarget(StringGcRoot* arg, string t) {
		GCHandle handle = (GCHandle)new IntPtr(*(int*)arg);
		handle.Target = t;
		return arg;
	}

	/// <summary>
	/// Reads the message back, or null if none was set.
	/// </summary>
	internal static string GcRootGetTarget(StringGcRoot* arg) {
		GCHandle handle = (GCHandle)new IntPtr(*(int*)arg);
		return (string)handle.Target;
	}

	/// <summary>
	/// Returns the handle boxed as ValueType, or null when none is stored.
	/// </summary>
	[DebuggerStepThrough]
	internal static ValueType GetLockHandle() {
		if (lockHandle != null)
		{
			return (ValueType)GCHandle.FromIntPtr(new IntPtr(lockHandle));
		}
		return null;
	}

	/// <summary>
	/// Clears lockHandle before storing the object, so GetLockHandle then returns null.
	/// </summary>
	[DebuggerStepThrough]
	internal static void SetLockObject(object value) {
		lockHandle = null;
		StoreLockObject(value);
	}

	[DebuggerStepThrough]
	[return: MarshalAs (UnmanagedType.U1)]
	internal static bool IsLockInitialized() {
		return GetLockObject() != null;
	}

	/// <summary>
	/// Creates the lock object on first use and starts the count at 0 before incrementing, so the
	/// first holder sees a count of 1.
	/// </summary>
	[DebuggerStepThrough]
	internal static void AddLockReference() {
		if (!IsLockInitialized())
		{
			object value = new object();
			lockHandle = null;
			StoreLockObject(value);
			lockCount = 0;
		}
		lockCount = lockCount + 1;
	}

	/// <summary>
	/// Frees the lock object when the count falls to 0. ReleaseLockReference does the same.
	/// </summary>
	[DebuggerStepThrough]
	internal static void RemoveLockReference() {
		lockCount = lockCount - 1;
		if (lockCount == 0)
		{
			FreeLockObject();
		}
	}

	/// <summary>
	/// Enter and Exit assume the lock object exists; Monitor.Enter throws ArgumentNullException if
	/// GetLockObject returns null.
	/// </summary>
	[DebuggerStepThrough]
	internal static void EnterLock() {
		Monitor.Enter(GetLockObject());
	}

	[DebuggerStepThrough]
	internal static void ExitLock() {
		Monitor.Exit(GetLockObject());
	}

	/// <summary>
	/// Enters only when a lock object exists and returns whether it did, so the caller knows
	/// whether a matching exit is due.
	/// </summary>
	[DebuggerStepThrough]
	[return: MarshalAs (UnmanagedType.U1)]
	internal static bool TryEnterLock() {
		bool entered = false;
		if (IsLockInitialized())
		{
			Monitor.Enter(GetLockObject());
			entered = true;
		}
		return entered;
	}

	[DebuggerStepThrough]
	[return: MarshalAs (UnmanagedType.U1)]
	internal static bool TryExitLock() {
		bool exited = false;
		if (IsLockInitialized())
		{
			Monitor.Exit(GetLockObject());
			exited = true;
		}
		return exited;
	}

	/// <summary>
	/// Adds a lock reference and reports whether a lock object now exists.
	/// </summary>
	[DebuggerStepThrough]
	[return: MarshalAs (UnmanagedType.U1)]
	internal static bool InitializeLock() {
		AddLockReference();
		return IsLockInitialized();
	}

	[DebuggerStepThrough]
	internal static void ReleaseLockReference() {
		lockCount = lockCount - 1;
		if (lockCount == 0)
		{
			FreeLockObject();
		}
	}

	/// <summary>
	/// Needs the lock first. It then allocates 128 bytes of unmanaged memory for the exit list,
	/// stores the encoded address as both begin and end (an empty list), and records 32 slots of 4
	/// bytes. Returns 0 if the lock could not be set up.
	/// </summary>
	[DebuggerStepThrough]
	internal static int _initatexit_m() {
		int result = 0;
		if (InitializeLock())
		{
			IntPtr ptr = Marshal.AllocHGlobal(128);
			__onexitbegin_m = (delegate*<void>*)_encode_pointer(ptr.ToPointer());
			__onexitend_m = __onexitbegin_m;
			__exit_list_size_m = 32u;
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Same set-up for the app-domain list, but it returns 1 even when the lock could not be set up
	/// and nothing was allocated.
	/// </summary>
	[DebuggerStepThrough]
	internal static int _initatexit_app_domain() {
		if (InitializeLock())
		{
			IntPtr ptr = Marshal.AllocHGlobal(128);
			__onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(ptr.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32u;
		}
		return 1;
	}

	/// <summary>
	/// Handle of the module that defines CrtImplementationDetails.ThisModule.
	/// </summary>
	[DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle() {
		return typeof(CrtImplementationDetails.ThisModule).Module.ModuleHandle;
	}

	/// <summary>
	/// Treats the pointer's value as a method metadata token, resolves it in that module, and
	/// returns the method's native entry point as a function pointer.
	/// </summary>
	[DebuggerStepThrough]
	internal static delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken) {
		ModuleHandle module = GetThisModuleHandle();
		RuntimeMethodHandle method = module.ResolveMethodHandle((int)(void*)methodToken);
		IntPtr pointer = method.GetFunctionPointer();
		return (delegate*<void*>)pointer.ToPointer();
	}

}
}
