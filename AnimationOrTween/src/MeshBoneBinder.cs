/*
 * Drives a mesh's bone Transforms from a Havok skeleton. BindBones loads the skeleton, finds a
 * Transform under this object for each bone by name, and reparents those Transforms to match the
 * skeleton's hierarchy. UpdateBones then samples a pose and writes each bone's local position,
 * rotation and scale. UpdateBones must follow BindBones, because _bones, Skeleton.Bones and the
 * pose's transforms share one index order. Reset unloads the skeleton and clears both arrays.
 */
using UnityEngine;

public class MeshBoneBinder : MonoBehaviour
{
    public HavokDLLTypes.SkeletonData Skeleton;

    private Transform[] _bones;

    public void BindBones(string skeletonFilename, GameObject root)
    {
        // Rebinding unloads the previously loaded skeleton first.
        if (Skeleton.Bones != null)
        {
            Reset();
        }

        Skeleton = HavokDLL.LoadSkeleton(skeletonFilename);
        _bones = new Transform[Skeleton.Bones.Length];

        // The root is made active for the name search and restored to its former state before
        // reparenting.
        bool wasActive = root.activeSelf;
        root.SetActive(true);

        for (int i = 0; i < Skeleton.Bones.Length; i++)
        {
            _bones[i] = FindBoneByName(Skeleton.Bones[i].Name);
        }

        root.SetActive(wasActive);

        for (int i = 0; i < _bones.Length; i++)
        {
            short parentIndex = Skeleton.Bones[i].ParentIndex;
            // Parent index -1 marks a root bone, which attaches to root; any other bone attaches
            // to the Transform at its parent's index.
            if (parentIndex == -1)
            {
                _bones[i].parent = root.transform;
            }
            else
            {
                _bones[i].parent = _bones[parentIndex];
            }
        }
    }

    /// <summary>
    /// A name with no matching Transform gets a new empty GameObject, so every slot of _bones is
    /// filled.
    /// </summary>
    private Transform FindBoneByName(string boneName)
    {
        Transform retBone = transform.FindRecursive(boneName);
        if (retBone != null)
            return retBone;
        else
            return new GameObject().transform;
    }

    public void UpdateBones(int animatedSkeletonId)
    {
        HavokDLLTypes.PoseData pose = HavokDLL.SampleAnimation(Skeleton, animatedSkeletonId);

        for (int i = 0; i < pose.BoneTransforms.Length; i++)
        {
            var boneTransform = pose.BoneTransforms[i];

            _bones[i].localPosition = new Vector3(boneTransform.Translation.x,
                                                  boneTransform.Translation.y,
                                                  boneTransform.Translation.z);
            _bones[i].localRotation = new Quaternion(boneTransform.RotationQ.x,
                                                     boneTransform.RotationQ.y,
                                                     boneTransform.RotationQ.z,
                                                     boneTransform.RotationQ.w);
            _bones[i].localScale    = new Vector3(boneTransform.Scale.x,
                                                  boneTransform.Scale.y,
                                                  boneTransform.Scale.z);
        }
    }

    /// <summary>
    /// Replacing Skeleton with one whose Bones is null makes a later Reset or BindBones skip the
    /// unload.
    /// </summary>
    public void Reset()
    {
        if (Skeleton.Bones != null)
        {
            HavokDLL.UnloadSkeleton(Skeleton);
        }

        Skeleton = new HavokDLLTypes.SkeletonData
        {
            Bones = null
        };
        _bones = null;
    }
}
