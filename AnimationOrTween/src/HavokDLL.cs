/*
 * Wraps the native Havok library through P/Invoke. Init comes first and Shutdown last. A skeleton
 * loaded from a path or from bytes gives a skeleton id; an animation bound to that id gives an
 * animated-skeleton id, which is stepped by time and then sampled into managed pose data. Native
 * structures are copied into managed arrays, and one unmanaged pose buffer per skeleton id is kept
 * across samples until UnloadSkeleton or Shutdown.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

public static class HavokDLL
{
    /// <summary>
    /// This callback is handed to native code, and storing it in ErrorCallback keeps the delegate
    /// reachable while native code may still call it.
    /// </summary>
    public delegate void Callback(string text);

    [DllImport("Havok", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
    private static extern void InitHavok(Callback fn);

    [DllImport("Havok", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
    private static extern void ShutdownHavok();

    // ========================

    [DllImport("Havok", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
    private static extern void LoadSkeletonFile([MarshalAs(UnmanagedType.LPStr)] string absolutePath, ref HavokDLLTypes.SkeletonData_Internal skeleton);

    /// <summary>
    /// The byte buffer has to stay pinned for the whole call, which the managed overload arranges.
    /// </summary>
    [DllImport("Havok", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
    private static extern void LoadSkeletonFromBytes(IntPtr bytes, [MarshalAs(UnmanagedType.I4)] int length, ref HavokDLLTypes.SkeletonData_Internal skeleton);

    [DllImport("Havok", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I4)]
    private static extern void UnloadSkeletonFile([MarshalAs(UnmanagedType.I4)] int skeletonId);

    // ========================

    [DllImport("Havok", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I4)]
    private static extern int AnimateSkeleton([MarshalAs(UnmanagedType.I4)] int skeletonId, [MarshalAs(UnmanagedType.LPStr)] string absolutePath);

    /// <summary>
    /// Returns the id of a new animated skeleton that is bound to skeletonId.
    /// </summary>
    [DllImport("Havok", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I4)]
    private static extern int AnimateSkeletonFromBytes([MarshalAs(UnmanagedType.I4)] int skeletonId, IntPtr bytes, [MarshalAs(UnmanagedType.I4)] int length);


    [DllImport("Havok", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
    private static extern void UnloadAnimatedSkeleton([MarshalAs(UnmanagedType.I4)] int animatedSkeletonId);

    // ========================

    [DllImport("Havok", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
    private static extern void StepAnimatedSkeleton([MarshalAs(UnmanagedType.I4)] int animatedSkeletonId, [MarshalAs(UnmanagedType.R4)] float deltaTime);

    /// <summary>
    /// The native side writes bone transforms into the unmanaged buffer that
    /// pinnedPoseData.BoneTransforms points to.
    /// </summary>
    [DllImport("Havok", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
    private static extern void SampleAnimatedSkeleton([MarshalAs(UnmanagedType.I4)] int skeletonId, [MarshalAs(UnmanagedType.I4)] int animatedSkeletonId, ref HavokDLLTypes.PoseData_Internal pinnedPoseData);


    // ========================

    [DllImport("Havok", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
    private static extern void LoadCollisionDataFile([MarshalAs(UnmanagedType.LPStr)] string absolutePath);




    // ========================

    private static readonly Dictionary<int, IntPtr> AllocatedPoseData = new Dictionary<int, IntPtr>();
    public static Callback ErrorCallback;

    /// <summary>
    /// Must run before any other call, because it starts the native library and registers the
    /// callback.
    /// </summary>
    public static void Init(Callback fn)
    {
        ErrorCallback = fn;
        InitHavok(fn);
    }

    /// <summary>
    /// Frees every cached pose buffer before the native shutdown, so a later SampleAnimation
    /// allocates a new one.
    /// </summary>
    public static void Shutdown()
    {
        foreach (var kvp in AllocatedPoseData)
        {
            Marshal.FreeHGlobal(kvp.Value);
        }
        AllocatedPoseData.Clear();

        ShutdownHavok();
    }


    public static HavokDLLTypes.SkeletonData LoadSkeleton(string absolutePath)
    {
        // Native code fills in Id, BoneCount and a pointer to the bone array.
        HavokDLLTypes.SkeletonData_Internal skeleton = new HavokDLLTypes.SkeletonData_Internal();
        LoadSkeletonFile(absolutePath, ref skeleton);

        HavokDLLTypes.SkeletonData res = new HavokDLLTypes.SkeletonData();

        // Copy bone names in a managed way and free them manually
        res.Id = skeleton.Id;
        res.Bones = new HavokDLLTypes.SkeletonBoneData[skeleton.BoneCount];

        for (int i = 0; i < skeleton.BoneCount; ++i)
        {
            // Bone i is read at Bones plus i times the size of SkeletonBoneData_Internal; for
            // example, if that size were 16, bone 3 would start 48 bytes in.
            IntPtr boneStructPointer = new IntPtr(skeleton.Bones.ToInt64() + (i * Marshal.SizeOf(typeof(HavokDLLTypes.SkeletonBoneData_Internal))));
            res.Bones[i] = (HavokDLLTypes.SkeletonBoneData)Marshal.PtrToStructure(boneStructPointer, typeof(HavokDLLTypes.SkeletonBoneData));
        }

        // The bone array is released with FreeHGlobal once it has been copied, so the result holds
        // only managed data.
        Marshal.FreeHGlobal(skeleton.Bones);

        return res;
    }

    public static HavokDLLTypes.SkeletonData LoadSkeleton(byte[] data)
    {
        // The array is pinned only for the native call, so the native side must not keep dataPtr
        // afterwards.
        GCHandle pinned = GCHandle.Alloc(data, GCHandleType.Pinned);

        IntPtr dataPtr = pinned.AddrOfPinnedObject();

        HavokDLLTypes.SkeletonData_Internal skeleton = new HavokDLLTypes.SkeletonData_Internal();
        LoadSkeletonFromBytes(dataPtr, data.Length, ref skeleton);

        pinned.Free();


        HavokDLLTypes.SkeletonData res = new HavokDLLTypes.SkeletonData();

        // Copy bone names in a managed way and free them manually
        res.Id = skeleton.Id;
        res.Bones = new HavokDLLTypes.SkeletonBoneData[skeleton.BoneCount];

        for (int i = 0; i < skeleton.BoneCount; ++i)
        {
            IntPtr boneStructPointer = new IntPtr(skeleton.Bones.ToInt64() + (i * Marshal.SizeOf(typeof(HavokDLLTypes.SkeletonBoneData_Internal))));
            res.Bones[i] = (HavokDLLTypes.SkeletonBoneData)Marshal.PtrToStructure(boneStructPointer, typeof(HavokDLLTypes.SkeletonBoneData));
        }

        Marshal.FreeHGlobal(skeleton.Bones);

        return res;
    }


    /// <summary>
    /// Frees and forgets the pose buffer cached under this id before unloading, so that buffer is
    /// neither kept nor reused at its old size.
    /// </summary>
    public static void UnloadSkeleton(HavokDLLTypes.SkeletonData skeleton)
    {
        if (AllocatedPoseData.ContainsKey(skeleton.Id))
        {
            Marshal.FreeHGlobal(AllocatedPoseData[skeleton.Id]);
            AllocatedPoseData.Remove(skeleton.Id);
        }

        UnloadSkeletonFile(skeleton.Id);
    }


    /// <summary>
    /// The returned id is what StepAnimation, SampleAnimation and UnloadAnimation expect.
    /// </summary>
    public static int LoadAnimation(HavokDLLTypes.SkeletonData skeleton, string absolutePath)
    {
        int animatedSkeletonId = AnimateSkeleton(skeleton.Id, absolutePath);

        return animatedSkeletonId;
    }

    public static int LoadAnimation(HavokDLLTypes.SkeletonData skeleton, byte[] data)
    {
        GCHandle pinned = GCHandle.Alloc(data, GCHandleType.Pinned);
        IntPtr dataPtr = pinned.AddrOfPinnedObject();

        int animatedSkeletonId = AnimateSkeletonFromBytes(skeleton.Id, dataPtr, data.Length);

        pinned.Free();

        return animatedSkeletonId;
    }

    /// <summary>
    /// Pose buffers belong to skeletons, not to animated skeletons, so they are left untouched
    /// here.
    /// </summary>
    public static void UnloadAnimation(int animatedSkeletonId)
    {
        UnloadAnimatedSkeleton(animatedSkeletonId);
    }

    public static void StepAnimation(int animatedSkeletonId, float deltaTime)
    {
        StepAnimatedSkeleton(animatedSkeletonId, deltaTime);
    }

    /// <summary>
    /// The unmanaged buffer holds one HavokTransform per bone and is allocated on the first sample
    /// for a skeleton, then reused. For example, 40 bones with a 48-byte transform would need 1920
    /// bytes.
    /// </summary>
    public static HavokDLLTypes.PoseData SampleAnimation(HavokDLLTypes.SkeletonData skeleton, int animatedSkeletonId)
    {
        HavokDLLTypes.PoseData_Internal poseData = new HavokDLLTypes.PoseData_Internal();

        if (AllocatedPoseData.ContainsKey(skeleton.Id))
        {
            poseData.BoneTransforms = AllocatedPoseData[skeleton.Id];
        }
        else
        {
            poseData.BoneTransforms = Marshal.AllocHGlobal(skeleton.Bones.Length * Marshal.SizeOf(typeof(HavokDLLTypes.HavokTransform)));
            AllocatedPoseData[skeleton.Id] = poseData.BoneTransforms;
        }

        SampleAnimatedSkeleton(skeleton.Id, animatedSkeletonId, ref poseData);

        HavokDLLTypes.PoseData res = new HavokDLLTypes.PoseData();

        // Each call returns a new managed array, while the unmanaged buffer is overwritten by the
        // next sample.
        res.BoneTransforms = new HavokDLLTypes.HavokTransform[skeleton.Bones.Length];

        for (int i = 0; i < skeleton.Bones.Length; ++i)
        {
            IntPtr boneTransformPointer = new IntPtr(poseData.BoneTransforms.ToInt64() + (i * Marshal.SizeOf(typeof(HavokDLLTypes.HavokTransform))));
            res.BoneTransforms[i] = (HavokDLLTypes.HavokTransform)Marshal.PtrToStructure(boneTransformPointer, typeof(HavokDLLTypes.HavokTransform));
        }

        return res;
    }

    /// <summary>
    /// Asks native code to load the file and then returns a new CollisionData that this call does
    /// not fill in.
    /// </summary>
    public static HavokDLLTypes.CollisionData LoadCollisionData(string absolutePath)
    {
        LoadCollisionDataFile(absolutePath);
        return new HavokDLLTypes.CollisionData();
    }
}
