/*
 * Builds a skinned Unity model from a Flver. It clears the target object and creates one transform
 * per Flver bone with its bind pose. It then creates one child with a SkinnedMeshRenderer per
 * Flver mesh, filled with vertex data, a triangle strip from the first face set, and a material
 * from cached textures and the mesh's MTD. The object stays inactive while building and is
 * reactivated at the end; an exception in either phase logs the error and destroys the object. The
 * coroutine's only yields are yield break, so it runs through on its first step.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class UnityMeshGenerator : MonoBehaviour {
  internal IEnumerator LoadUnityMesh(Flver flver, Bhd5[] rootArchives, GameObject myGameObject) {
    if (flver == null) {
      yield break;
    }

    // A non-destructive reset removes leftover components and children from a previous load and
    // reactivates the object, so it is hidden again just after.
    Reset(myGameObject, string.Empty, false);

    myGameObject.SetActive(false);

    string errorMessage = string.Empty;
    Transform[] bones = new Transform[flver.Bones.Length];
    Matrix4x4[] bindPoses = new Matrix4x4[flver.Bones.Length];

    // Setup Bones
    try {
      for (int i = 0; i < flver.Bones.Length; ++i) {
        var fBone = flver.Bones[i];

        var boneGo = new GameObject(fBone.Name);
        if (Application.isEditor) {
          boneGo.AddComponent<BoneDraw>();
        }

        bones[i] = boneGo.transform;
        // 65535 marks a root bone. Otherwise the parent must come before the child in the array,
        // since later slots are still null.
        bones[i].parent = fBone.ParentId == 65535 ? myGameObject.transform : bones[fBone.ParentId];
        bones[i].localPosition = new Vector3(fBone.Translation.x, fBone.Translation.y, fBone.Translation.z);

        float x, y, z;
        // 57.29578 is degrees per radian.
        x = fBone.EulerRadians.x * 57.29578f;
        y = fBone.EulerRadians.y * 57.29578f;
        z = fBone.EulerRadians.z * 57.29578f;

        // The product Y * Z * X rotates a vector about X first, then Z, then Y.
        bones[i].localRotation = Quaternion.identity *
                       Quaternion.Euler(new Vector3(0, y, 0)) *
                       Quaternion.Euler(new Vector3(0, 0, z)) *
                       Quaternion.Euler(new Vector3(x, 0, 0));

        bones[i].localScale = fBone.Scale;
        // The bind pose maps from the root object's space into this bone's local space at rest.
        bindPoses[i] = bones[i].worldToLocalMatrix * myGameObject.transform.localToWorldMatrix;
      }
    } catch (Exception ex) {
      errorMessage = string.Format("{0}\n{1}", ex.Message, ex.StackTrace);
      Reset(myGameObject, errorMessage, true);
    }

    if (!string.IsNullOrEmpty(errorMessage)) {
      yield break;
    }

    // Make each pseudo submesh
    try {
      for (int i = 0; i < flver.Meshes.Length; ++i) {
        var subGO = new GameObject();
        subGO.name = string.Format("Mesh {0}", i);

        subGO.transform.parent = myGameObject.transform;
        subGO.transform.localPosition = Vector3.zero;
        subGO.transform.localRotation = Quaternion.identity;
        subGO.transform.localScale = Vector3.one;

        var rend = subGO.AddComponent<SkinnedMeshRenderer>();
        Mesh mesh = new Mesh();
        mesh.bindposes = bindPoses;
        rend.bones = bones;
        rend.sharedMesh = mesh;
        rend.rootBone = subGO.transform;
        rend.quality = SkinQuality.Bone4;
        mesh.subMeshCount = 1;

        var fmesh = flver.Meshes[i];

        #region Trim Mesh To Max Length

        bool trimmedVertices = false;
        // Above 65534 vertices, every attribute is cut to its first 65534 entries, and shorter
        // attribute arrays leave the remaining slots at default values. For 70000 vertices, the
        // last 4466 are dropped.
        if (fmesh.VertexPositions.Length > ushort.MaxValue - 1) {
          trimmedVertices = true;

          // Vertices
          var t_v = new Vector3[ushort.MaxValue - 1];
          Array.Copy(fmesh.VertexPositions, 0, t_v, 0, Math.Min(fmesh.VertexPositions.Length, 65534));
          mesh.vertices = t_v;

          // Uvs
          var t_u1 = new Vector2[ushort.MaxValue - 1];
          Array.Copy(fmesh.VertexUV1s, 0, t_u1, 0, Math.Min(fmesh.VertexUV1s.Length, 65534));
          mesh.uv = t_u1;

          if (fmesh.VertexUV2s.Length != 0) {
            var t_u2 = new Vector2[ushort.MaxValue - 1];
            Array.Copy(fmesh.VertexUV2s, 0, t_u2, 0, Math.Min(fmesh.VertexUV2s.Length, 65534));
            mesh.uv2 = t_u2;
          }

          // Normals
          var t_n = new Vector3[ushort.MaxValue - 1];
          Array.Copy(fmesh.VertexNormals, 0, t_n, 0, Math.Min(fmesh.VertexNormals.Length, 65534));
          mesh.normals = t_n;

          // Tangents
          var t_t = new Vector4[ushort.MaxValue - 1];
          Array.Copy(fmesh.VertexTangents, 0, t_t, 0, Math.Min(fmesh.VertexTangents.Length, 65534));
          mesh.tangents = t_t;

          // Color
          var t_c = new Color32[ushort.MaxValue - 1];
          Array.Copy(fmesh.VertexColors, 0, t_c, 0, Math.Min(fmesh.VertexColors.Length, 65534));
          mesh.colors32 = t_c;

          // Bone Weights
          var t_b = new BoneWeight[ushort.MaxValue - 1];
          Array.Copy(fmesh.VertexBoneWeights, 0, t_b, 0, Math.Min(fmesh.VertexBoneWeights.Length, 65534));
          mesh.boneWeights = t_b;
        } else {
          mesh.vertices = fmesh.VertexPositions;
          mesh.uv = fmesh.VertexUV1s;
          if (fmesh.VertexUV2s.Length != 0) {
            mesh.uv2 = fmesh.VertexUV2s;
          }
          mesh.normals = fmesh.VertexNormals;
          mesh.tangents = fmesh.VertexTangents;
          mesh.colors32 = fmesh.VertexColors;
          mesh.boneWeights = fmesh.VertexBoneWeights;
        }
        #endregion

        // The first index is duplicated at the front, giving a strip one longer; for example,
        // [4,7,9] becomes [4,4,7,9].
        int[] indices = new int[fmesh.Facesets[0].Indices.Length + 1];
        indices[0] = fmesh.Facesets[0].Indices[0];
        Array.Copy(fmesh.Facesets[0].Indices, 0, indices, 1, fmesh.Facesets[0].Indices.Length);

        if (trimmedVertices) {
          for (int j = 0; j < indices.Length; ++j) {
            int t_j = j;
            int dir = -1;

            // For j > 0 the previous, already-fixed index is copied, so [3,70000,9] becomes
            // [3,3,9]. Only at j = 0 does the scan turn forward and take the first in-range index
            // after it, throwing if none exists.
            while (indices[j] >= 65534) {
              t_j += dir;

              if (t_j == -1) {
                t_j = j;
                dir = 1;
                continue;
              } else if (t_j >= indices.Length) {
                throw new InvalidOperationException("Couldn't find new vertex for index");
              }

              indices[j] = indices[t_j];
            }
          }
        }

        mesh.SetTriangleStrip(indices, 0);

        // Five texture names are looked up in TextureCache, so the packs must be cached before
        // loading.
        Material material = GetFlverMeshMaterial(fmesh, rootArchives, fmesh.Diffuse1TexName, fmesh.Bumpmap1TexName, fmesh.BumpmapDetailTexName, fmesh.SpecularTexName, fmesh.LightmapTexName);

        rend.sharedMaterial = material;
      }
    } catch (Exception ex) {
      errorMessage = string.Format("{0}\n{1}", ex.Message, ex.StackTrace);
      Reset(myGameObject, errorMessage, true);
    }

    // Break on Exception reseting the game object
    if (!string.IsNullOrEmpty(errorMessage)) {
      yield break;
    }

    myGameObject.SetActive(true);
  }

  /// <summary>
  /// Missing textures come back null after TextureCache logs them. The MTD archive is read from the
  /// "mtd" root. Only GetMaterial failures are caught here, giving a null material; failures
  /// finding the archive or MTD propagate to LoadUnityMesh's catch, which resets the object.
  /// </summary>
  private Material GetFlverMeshMaterial(Flver_Mesh mesh, Bhd5[] rootArchives, string diffuse, string bump, string bumpDetail, string spec, string lightmap) {
    // Textures
    Texture2D dif = TextureCache.Instance.GetTexture(diffuse);
    Texture2D bmp = TextureCache.Instance.GetTexture(bump);
    Texture2D bmd = TextureCache.Instance.GetTexture(bumpDetail);
    Texture2D spcl = TextureCache.Instance.GetTexture(spec);
    Texture2D lgt = TextureCache.Instance.GetTexture(lightmap);

    // MTD
    int rootNum;
    string mtdbndPath = FileLookup.Lookup("mtd", out rootNum) + "Mtd.mtdbnd.dcx";
    Bnd mtdbnd = rootArchives[rootNum].GetFile<Bnd>(mtdbndPath);
    string mtdName = Path.GetFileName(mesh.Material.MtdName);
    Mtd mtd = mtdbnd.GetFile<Mtd>(mtdName);

    try {
      return mtd.GetMaterial(dif, bmp, bmd, spcl, lgt);
    } catch (Exception e) {
      Debug.LogError(string.Format("Material for \"{0}\" failed: {1}", mtdName, e.Message));
      return null;
    }
  }

  private YieldInstruction Feedback(string message) {
    Debug.Log(message);
    return new WaitForEndOfFrame();
  }

  /// <summary>
  /// Destroys every non-Transform component immediately and queues each child for Destroy, which
  /// Unity runs at the end of the frame. With destroy true, the target is also destroyed and the
  /// reason logged as an error; otherwise the target is reactivated and a non-empty reason is
  /// logged.
  /// </summary>
  private void Reset(GameObject target, string reason, bool destroy) {
    if (destroy) {
      Debug.LogError(string.Format("Resetting - Reason: {0}", reason));
    } else if (reason != string.Empty) {
      Debug.Log(string.Format("Resetting - Reason: {0}", reason));
    }

    foreach (var component in target.GetComponents<Component>()) {
      if (component is Transform) {
        continue;
      }

      DestroyImmediate(component);
    }

    // The count is read once; because Destroy is deferred, child indices stay valid during the
    // loop.
    int childCount = target.transform.GetChildCount();
    for (int i = 0; i < childCount; ++i) {
      Destroy(target.transform.GetChild(i).gameObject);
    }

    if (destroy) {
      Destroy(target);
    } else {
      target.SetActive(true);
    }
  }
}
