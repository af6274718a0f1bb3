using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace HavokDLLTypes
{
    /// <summary>
    /// A native code skeleton that Clothing applies to the body to skin it correctly and a list of bone names so that we can identify which bones inside
    /// the skeleton correspond to the bones the engine maintains.
    /// </summary>
    public struct SkeletonData
    {
        public int Id;
        public SkeletonBoneData[] Bones;
    };

    public struct SkeletonBoneData
    {
        public short ParentIndex;
        public string Name;
    };

    /// <summary>
    /// Clothing samples simulation output from the havok library into this simple format
    /// and the engine copies it into its own transforms before passing them back into the
    /// havok library so that it can use them as a base for its animation.
    /// </summary>
    public struct PoseData
    {
        public HavokTransform[] BoneTransforms;
    }

    public struct CollisionData
    {
        public Int32 Id;
    }

    public struct HavokTransform
    {
        public Vector3 Translation;
        public Quaternion RotationQ;
        public Vector3 Scale;
    }

    /// <summary>
    /// Structure types used to marshal data to the native code handler.
    /// </summary>
    internal struct SkeletonBoneData_Internal
    {
        [MarshalAs(UnmanagedType.I2)]
        public Int16 ParentIndex;
        public IntPtr Name;
    };

    internal struct SkeletonData_Internal
    {
        [MarshalAs(UnmanagedType.I4)]
        public int Id;
        [MarshalAs(UnmanagedType.I4)]
        public int BoneCount;
        public IntPtr Bones;
    };

    internal struct PoseData_Internal
    {
        public IntPtr BoneTransforms;
    };

    /// <summary>
    /// Collision data sent to the DLL from the engine.
    /// </summary>
    internal struct CollisionData_Internal
    {
        [MarshalAs(UnmanagedType.I4)]
        public int Id;
    }
}
