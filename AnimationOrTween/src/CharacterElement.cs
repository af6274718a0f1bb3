/*
 * Loads one character model into the scene as a coroutine. It derives a character id from the file
 * path, fetches that character's file set and caches the textures its meshes need, plus extra sets
 * for a few listed ids. It then builds the mesh under a new root object and attaches skeleton and
 * animation components. Select only starts the coroutine; completion is signalled through the
 * callback once the object has camera focus and is stored as DynamicData. The texture cache is
 * filled before the mesh load and cleared right after it, so those steps must stay in that order.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class CharacterElement : Element
{
    private Flver _flver;

    public CharacterElement(string path, string displayName)
        : base(path, displayName) {}

    internal override void Select(Action<Element> elementLoadCompleteCallback)
    {
        Workspace.Instance.StartCoroutine(SelectCharacter(elementLoadCompleteCallback));
    }

    internal IEnumerator SelectCharacter(Action<Element> elementLoadCompleteCallback)
    {
        string format = Localization.Get("Feedback_Loading_Character");
        yield return Workspace.Instance.Feedback(string.Format(format, FilePath));

        // A ".dcx" path carries a second extension and is stripped twice, so "c1234.x.dcx" gives
        // "c1234"; any other path loses one extension.
        string ext = Path.GetExtension(FilePath).ToLower();
        string chrId;
        if (ext == ".dcx")
        {
            chrId = Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(FilePath));
        }
        else
        {
            chrId = Path.GetFileNameWithoutExtension(FilePath);
        }

        // User data is looked up by DisplayName, built-in data by the derived id.
        ChrFiles files = IsUserData ? EntryLookup.Instance.GetChrUser(DisplayName) : EntryLookup.Instance.GetChrDS(chrId);
        // Common body and ghost TPFs and every group TPF and BHD are cached before the id-specific
        // extras below.
        TextureCache.Instance.CacheTpf(files.CommonBodyTpf);
        TextureCache.Instance.CacheTpf(files.CommonGhostTpf);
        TextureCache.Instance.CacheTpfs(files.ChrGroupTpfs.ToArray());
        TextureCache.Instance.CacheTpfs(files.ChrGroupBhds.ToArray());

        // These ids need textures from sources outside their own file set, and those are cached
        // before the mesh is built.
        if (chrId == "c2811")
        {
            int ffxRootArchive;
            string ffxBase = FileLookup.Lookup("ffxbnd", out ffxRootArchive);
            Bnd ffxBnd = Workspace.Instance.RootArchives[ffxRootArchive].GetFile<Bnd>(ffxBase + "FRPG_SfxBnd_m14.ffxbnd");
            Tpf ffxTpf1 = ffxBnd.GetFile<Tpf>(100002);
            TextureCache.Instance.CacheTpf(ffxTpf1);
            Tpf ffxTpf2 = ffxBnd.GetFile<Tpf>(100003);
            TextureCache.Instance.CacheTpf(ffxTpf2);
            Tpf ffxTpf3 = ffxBnd.GetFile<Tpf>(100004);
            TextureCache.Instance.CacheTpf(ffxTpf3);
        }
        else if (chrId == "c2830")
        {
            TextureCache.Instance.CacheTexturesForChrId("c2509");
        }
        else if (chrId == "c2840")
        {
            TextureCache.Instance.CacheTexturesForChrId("c2509");
        }
        else if (chrId == "c2860")
        {
            int mapRootArchive;
            string mapBase = FileLookup.Lookup("maptpf", out mapRootArchive);
            Bhd mapBhd = Workspace.Instance.RootArchives[mapRootArchive].GetFile<Bhd>(mapBase + "m15/m15_0003.tpfbhd");
            Bhd5_FileStreamEntry mapBdt = Workspace.Instance.RootArchives[mapRootArchive].GetEntry(mapBase + "m15/m15_0003.tpfbdt");
            // The .tpfbhd header has to be paired with its .tpfbdt data entry before its textures
            // can be cached.
            mapBhd.PairWithBinary(mapBdt);
            TextureCache.Instance.CacheTpfs(mapBhd);
        }
        else if (chrId == "c2910")
        {
            TextureCache.Instance.CacheTexturesForChrId("c2909");
        }
        else if (chrId == "c2940")
        {
            TextureCache.Instance.CacheTexturesForChrId("c2909");
        }

        GameObject go = new GameObject();
        // The name must stay the character id, because SelectCharacter_Anim matches it against its
        // skip list.
        go.name = chrId;
        go.transform.parent = Workspace.Instance.EntitiesRoot;
        go.transform.position = Vector3.zero;
        go.transform.rotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;

        yield return Workspace.Instance.StartCoroutine(Workspace.Instance.MeshGenerator.LoadUnityMesh(files.Mesh, Workspace.Instance.RootArchives, go));
        // Cleared once the mesh is built, so textures cached for this character don't carry over
        // to the next load.
        TextureCache.Instance.ClearCache();

        // Animation setup runs only after the mesh has finished loading under go.
        yield return Workspace.Instance.StartCoroutine(SelectCharacter_Anim(files, go));

        Workspace.Instance.FocusCameraOn(go);
        DynamicData = go;

        if (elementLoadCompleteCallback != null)
        {
            elementLoadCompleteCallback(this);
        }
    }

    private IEnumerator SelectCharacter_Anim(ChrFiles filesChr, GameObject loadedMeshRoot)
    {
        // Characters whose id is listed here get a mesh but no skeleton or animation components.
        if (loadedMeshRoot.name == "c3290" || loadedMeshRoot.name == "c2511" || loadedMeshRoot.name == "c2861" || loadedMeshRoot.name == "c2921"
            || loadedMeshRoot.name == "c4095" || loadedMeshRoot.name == "c4145" || loadedMeshRoot.name == "c4115" || loadedMeshRoot.name == "c4530"
            || loadedMeshRoot.name == "c5362")
        {
            yield break;
        }

        // Load Skeleton & Animations (if exists).
        if (filesChr.Skeleton != null)
        {
            UnityBoneBinding binding = loadedMeshRoot.AddComponent<UnityBoneBinding>();
            binding.BindBones(filesChr.Skeleton.Skeleton);

            // The binding is attached to the animator before PrepareToAnimate, which receives the
            // skeleton and the file set's animations.
            UnityAnimation animator = loadedMeshRoot.AddComponent<UnityAnimation>();
            animator.BoneBinding = binding;
            animator.PrepareToAnimate(filesChr.Skeleton.Skeleton, filesChr.Anims);

            Workspace.Instance.AnimationController.PopulateAnimationList(animator);
        }
    }

    internal override void ApplyChanges()
    {
    }

    internal override void SerializeFiles(string customName)
    {
        TocService.Instance.TouchUserChr(customName);
    }
}
