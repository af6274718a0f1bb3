/*
 * Drives a bound skeleton from Havok animations. PrepareToAnimate stores the skeleton and the
 * id-to-Hkx map and marks every id unloaded. SetActiveAnimation loads an animation into Havok on
 * first use and makes it current. Update advances and samples it each frame, copying the pose onto
 * the bound bone transforms by index.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnityAnimation : MonoBehaviour {
  internal UnityBoneBinding BoneBinding;

  /// <summary>
  /// Maps animation id to the handle returned by HavokDLL.LoadAnimation, with -1 meaning not loaded
  /// yet.
  /// </summary>
  private readonly Dictionary<int, int> _animId2AnimSkelId = new Dictionary<int, int>();
  private HavokDLLTypes.SkeletonData _havokSkeleton;
  private int _currentAnimSkelId = -1;

  internal Dictionary<int, Hkx> Animations;

  internal void SetActiveAnimation(int animationId) {
    // An id absent from the prepared set throws from the dictionary indexer. When the Hkx is null,
    // feedback is sent and the current handle becomes -1, which halts Update.
    if (_currentAnimSkelId == -1 || _animId2AnimSkelId[animationId] != _currentAnimSkelId) {
      int animSkelId = _animId2AnimSkelId[animationId];
      if (animSkelId == -1) {
        var anim = Animations[animationId];
        if (anim == null) {
          var missingAnimationFeedback = Localization.Get("Feedback_MissingAnimation");
          Messages.SendFeedback(missingAnimationFeedback);
        } else {
          animSkelId = HavokDLL.LoadAnimation(_havokSkeleton, anim.GetData());
          _animId2AnimSkelId[animationId] = animSkelId;
        }
      }
      _currentAnimSkelId = animSkelId;
    }
  }

  private void Clear() {
    _animId2AnimSkelId.Clear();

    Animations = null;

    _currentAnimSkelId = -1;
  }

  internal void PrepareToAnimate(HavokDLLTypes.SkeletonData skeleton, Dictionary<int, Hkx> anims) {
    Clear();

    _havokSkeleton = skeleton;
    Animations = anims;

    foreach (var pair in anims) {
      _animId2AnimSkelId[pair.Key] = -1;
    }
  }

  public void Update() {
    if (_currentAnimSkelId == -1) {
      return;
    }

    HavokDLL.StepAnimation(_currentAnimSkelId, Time.deltaTime);
    HavokDLLTypes.PoseData poseData = HavokDLL.SampleAnimation(_havokSkeleton, _currentAnimSkelId);

    // Pose index i is written to Bones[i], so BindBones must have run with the same skeleton.
    for (int i = 0; i < poseData.BoneTransforms.Length; ++i) {
      HavokDLLTypes.HavokTransform boneTransform = poseData.BoneTransforms[i];

      BoneBinding.Bones[i].localPosition = new Vector3(boneTransform.Translation.x, boneTransform.Translation.y, boneTransform.Translation.z);
      BoneBinding.Bones[i].localRotation = new Quaternion(boneTransform.RotationQ.x, boneTransform.RotationQ.y, boneTransform.RotationQ.z, boneTransform.RotationQ.w);
      BoneBinding.Bones[i].localScale = new Vector3(boneTransform.Scale.x, boneTransform.Scale.y, boneTransform.Scale.z);
    }
  }
}
