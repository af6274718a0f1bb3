/*
 * Resolves each Havok skeleton bone to a child transform by name, in skeleton order, then rebuilds
 * the parent hierarchy from the skeleton's parent indices.
 */
using UnityEngine;

public class UnityBoneBinding : MonoBehaviour {
  internal Transform[] Bones;

  internal void BindBones(HavokDLLTypes.SkeletonData skeleton) {
    Bones = new Transform[skeleton.Bones.Length];

    bool wasActive = gameObject.activeSelf;
    gameObject.SetActive(true);
    for (int i = 0; i < skeleton.Bones.Length; ++i) {
      Bones[i] = FindBoneByName(skeleton.Bones[i].Name);
    }

    gameObject.SetActive(wasActive);

    // Parenting runs after every bone is found, so a parent index can point anywhere in the array;
    // -1 attaches the bone to this object.
    for (int i = 0; i < Bones.Length; ++i) {
      short parentIndex = skeleton.Bones[i].ParentIndex;
      Bones[i].parent = parentIndex == -1 ? gameObject.transform : Bones[parentIndex];
    }
  }

  private Transform FindBoneByName(string boneName) {
    Transform bone = transform.FindRecursive(boneName);
    // A missing bone gets a new empty GameObject so indices stay aligned.
    return bone ?? new GameObject().transform;
  }
}
