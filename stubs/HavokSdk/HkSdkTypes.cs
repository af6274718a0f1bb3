// Stand-in for the native animation SDK's opaque types that Havok's Module1 names: it only
// handles them through pointers and byte offsets, so they carry no members of their own.
namespace Havok
{

internal struct CustomMeshParameter { }
internal struct CustomParamStorageExtendedMeshShape { }
internal struct hkBaseObject { }
internal struct hkBitField { }
internal struct hkBool { }
internal struct hkBuiltinTypeRegistry { }
internal struct hkClass { }
internal struct hkDataObject { }
internal struct hkDataRefCounted { }
internal struct hkFreeListAllocator {
	internal struct Cinfo { }
}
internal struct hkFreeListMemorySystem {
	internal enum SetupFlags { }
}
internal struct hkMatrix3 { }
internal struct hkMemoryAllocator { }
internal struct hkMemoryRouter { }
internal struct hkMemorySystem {
	internal struct FrameInfo { }
}
internal struct hkObjectResource { }
internal struct hkPlacementNewArg { }
internal struct hkQsTransform { }
internal struct hkQuaternion { }
internal struct hkRefVariant { }
internal struct hkReferencedObject { }
internal struct hkResult { }
/// <summary>
/// This enum declares no members, unlike the SDK's hkResultEnum, which names success and failure
/// values, so here a value can only come from a cast.
/// </summary>
internal enum hkResultEnum { }
internal struct hkRootLevelContainer {
	internal struct NamedVariant { }
}
internal struct hkSerializeUtil {
	internal struct ErrorDetails { }
	internal struct LoadOptions { }
	internal enum LoadOptionBits { }
}
internal struct hkSimdReal { }
internal struct hkStringPtr { }
internal struct hkSubString { }
internal struct hkTransform { }
internal struct hkVector4 { }
internal struct hkVersionPatchManager { }
internal struct hkaAnimatedSkeleton { }
internal struct hkaAnimation { }
internal struct hkaAnimationBinding { }
internal struct hkaAnimationControl { }
internal struct hkaBone { }
internal struct hkaDefaultAnimationControl { }
internal struct hkaPose { }
internal struct hkaSkeleton {
	internal struct LocalFrameOnBone { }
	internal struct Partition { }
}
internal struct hkxAttributeGroup { }
internal struct hkxAttributeHolder { }

}
