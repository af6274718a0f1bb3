// Stand-in for the native side's opaque compiler-generated types that Havok's Module1 names:
// the template instances (arrays, ref pointers, a thread-local, a GC root, type tags), the C
// runtime's start-up types and the compiler's intrinsic and Win32 structures. Module1 only uses
// them through pointers.
namespace Havok
{

internal struct PodTypeTag { }
internal struct NonPodTypeTag { }
internal struct bk { }
internal struct MemoryRouterThreadLocal { }
internal struct cg { }
internal struct cm { }
internal struct cn { }
internal struct co { }
internal struct cp { }
internal struct cq { }
internal struct cr { }
internal struct da { }
internal struct de { }
internal struct dy { }
internal struct dz { }
internal struct ea { }
internal struct eb { }
internal struct ec { }
internal struct eh { }
internal struct ei { }
internal struct em { }
internal struct ShortArray { }
internal struct BoneArray { }
internal struct QsTransformArray { }
internal struct FloatArray { }
internal struct StringPtrArray { }
internal struct LocalFrameOnBoneArray { }
internal struct PartitionArray { }
internal struct fd { }
internal struct fg { }
internal struct SkeletonRefPtrArray { }
internal struct AnimationRefPtrArray { }
internal struct AnimationBindingRefPtrArray { }
internal struct fs { }
internal struct ft { }
internal struct ReferencedObjectRefPtr { }
internal struct gc { }
internal struct ge { }
internal struct AnimationRefPtr { }
internal struct SkeletonRefPtr { }
internal struct AnimationBindingRefPtr { }
internal struct gr { }
internal struct SkeletonPointerArray { }
internal struct AnimatedSkeletonPointerArray { }
internal struct ObjectResourceRefPtr { }
internal struct ig { }
internal struct ih { }
internal struct StringGcRoot { }
internal struct __m128 { }
internal struct _EXCEPTION_POINTERS { }
internal enum __enative_startup_state { }

}

namespace Havok.CrtImplementationDetails
{

internal struct LanguageSupport { }
internal sealed class ThisModule { }
internal static class Progress {
	internal enum State { }
}

}
