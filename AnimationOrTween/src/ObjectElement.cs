/*
 * Loads one object model into the scene as a coroutine. It derives an object id from the file path
 * and caches the object's own textures when present. It then caches the textures of a map chosen
 * from the id's number, adds extra sources listed for particular ids, and builds the mesh under a
 * new root object. The texture cache is cleared as soon as the mesh load finishes, so every
 * caching step must come before it. Once loaded, the object gets camera focus, is stored as
 * DynamicData, and the callback runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ObjectElement : Element
{
    public ObjectElement(string path, string displayName) : base(path, displayName) {}

    internal override void Select(Action<Element> elementLoadCompleteCallback)
    {
        Workspace.Instance.StartCoroutine(SelectObject(elementLoadCompleteCallback));
    }

    internal IEnumerator SelectObject(Action<Element> elementLoadCompleteCallback)
    {
        string format = Localization.Get("Feedback_Loading_Object");
        yield return Workspace.Instance.Feedback(string.Format(format, FilePath));

        // A ".dcx" path is stripped of two extensions and any other path of one, so "o1234.x.dcx"
        // gives "o1234".
        string ext = Path.GetExtension(FilePath).ToLower();
        string objId;
        if (ext == ".dcx")
        {
            objId = Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(FilePath));
        }
        else
        {
            objId = Path.GetFileNameWithoutExtension(FilePath);
        }

        // User objects are looked up by DisplayName, built-in ones by object id; Textures may be
        // null and is then skipped.
        ObjFiles files = IsUserData ? EntryLookup.Instance.GetObjUser(DisplayName) : EntryLookup.Instance.GetObjDS(objId);
        if (files.Textures != null)
        {
            TextureCache.Instance.CacheTpf(files.Textures);
        }

        int tpfRootArchive;
        string tpfBase = FileLookup.Lookup("maptpf", out tpfRootArchive);
        // Everything after the first character is parsed as the number, so "o1234" gives 1234, and
        // a non-numeric tail throws.
        int oid = int.Parse(objId.Substring(1, objId.Length - 1));
        // Numbers map to map texture sets by range: below 1500 gives m10 and 1500 to 1999 gives
        // m11. Then one map per thousand follows, from 2000 to 2999 for m12 up to 8000 to 8999 for
        // m18, and 9000 to 9999 gives m10 again. A number of 10000 or more caches no map textures.
        if (oid < 1500)
        {
            TextureCache.Instance.CacheTexturesForMap("m10");
        }
        else if (oid < 2000)
        {
            TextureCache.Instance.CacheTexturesForMap("m11");
        }
        else if (oid < 3000)
        {
            TextureCache.Instance.CacheTexturesForMap("m12");
        }
        else if (oid < 4000)
        {
            TextureCache.Instance.CacheTexturesForMap("m13");
        }
        else if (oid < 5000)
        {
            TextureCache.Instance.CacheTexturesForMap("m14");
        }
        else if (oid < 6000)
        {
            TextureCache.Instance.CacheTexturesForMap("m15");
        }
        else if (oid < 7000)
        {
            TextureCache.Instance.CacheTexturesForMap("m16");
        }
        else if (oid < 8000)
        {
            TextureCache.Instance.CacheTexturesForMap("m17");
        }
        else if (oid < 9000)
        {
            TextureCache.Instance.CacheTexturesForMap("m18");
        }
        else if (oid < 10000)
        {
            TextureCache.Instance.CacheTexturesForMap("m10");
        }

        // Per-id extras go on top of the map set: some ids reuse another object's or character's
        // textures, and some pull single TPFs from archives. Ids with an empty case, and ids not
        // listed, get no extras.
        switch (objId)
        {
            case "o0100":
                break;
            case "o1357":
                TextureCache.Instance.CacheTexturesForObjId("o1358");
                break;
            case "o1521":
                TextureCache.Instance.CacheTexturesForObjId("o1500");
                break;
            case "o2251":
                int mapRootArchive;
                string mapBase = FileLookup.Lookup("maptpf", out mapRootArchive);
                // Takes only the named TPFs from the m10_0003 archive rather than caching the
                // whole set.
                TextureCache.Instance.MapCacheExceptionTexture(mapRootArchive, mapBase + @"m10/m10_0003",
                    @"\m10_smith_tools_03.tpf", @"\m10_smith_tools_03_n.tpf");
                break;
            case "o2760":
                TextureCache.Instance.CacheTexturesForObjId("o0200");
                break;
            case "o3321":
                TextureCache.Instance.CacheTexturesForObjId("o3320");
                break;
            case "o3910":
                TextureCache.Instance.CacheTexturesForChrId("c3290");
                break;
            case "o4460":
            case "o4461":
                int partsRootArchive;
                string partsBase = FileLookup.Lookup("parts", out partsRootArchive);
                // Both ids use the shared Common_Body.tpf from the parts archive.
                Tpf commonPartsTpf = Workspace.Instance.RootArchives[partsRootArchive].GetFile<Tpf>(partsBase + @"Common_Body.tpf");
                TextureCache.Instance.CacheTpf(commonPartsTpf);
                break;
            case "o5612":
                TextureCache.Instance.CacheTexturesForObjId("o5750");
                break;
            case "o7210":
                break;
            case "o7680":
                int bookendRootArchive;
                string bookendBase = FileLookup.Lookup("maptpf", out bookendRootArchive);
                TextureCache.Instance.MapCacheExceptionTexture(bookendRootArchive, bookendBase + @"m17/m17_0000", @"\m17_00_bookend_00.tpf");
                break;
            case "o9100":
                break;
            case "o9991":
            case "o9992":
                TextureCache.Instance.CacheTexturesForObjId("o9990");
                break;
            case "o9993":
                int ddRootArchive;
                string ddBase = FileLookup.Lookup("parts", out ddRootArchive);
                // Besides Common_Body.tpf, takes the TPF stored under id 100 in each of four parts
                // bundles, then the textures of one character.
                Tpf ddParts = Workspace.Instance.RootArchives[ddRootArchive].GetFile<Tpf>(ddBase + @"Common_Body.tpf");
                TextureCache.Instance.CacheTpf(ddParts);
                Bnd ddPartsBndf1 = Workspace.Instance.RootArchives[ddRootArchive].GetFile<Bnd>(ddBase + @"AM_F_9480_L.partsbnd");
                Tpf ddTpf1 = ddPartsBndf1.GetFile<Tpf>(100);
                TextureCache.Instance.CacheTpf(ddTpf1);
                Bnd ddPartsBndf2 = Workspace.Instance.RootArchives[ddRootArchive].GetFile<Bnd>(ddBase + @"BD_F_9480_L.partsbnd");
                Tpf ddTpf2 = ddPartsBndf2.GetFile<Tpf>(100);
                TextureCache.Instance.CacheTpf(ddTpf2);
                Bnd ddPartsBndf3 = Workspace.Instance.RootArchives[ddRootArchive].GetFile<Bnd>(ddBase + @"HD_F_9480_L.partsbnd");
                Tpf ddTpf3 = ddPartsBndf3.GetFile<Tpf>(100);
                TextureCache.Instance.CacheTpf(ddTpf3);
                Bnd ddPartsBndf4 = Workspace.Instance.RootArchives[ddRootArchive].GetFile<Bnd>(ddBase + @"LG_F_9480_L.partsbnd");
                Tpf ddTpf4 = ddPartsBndf4.GetFile<Tpf>(100);
                TextureCache.Instance.CacheTpf(ddTpf4);
                TextureCache.Instance.CacheTexturesForChrId("c2711");
                break;
            case "o9994":
                int ashRootArchive;
                string ashBase = FileLookup.Lookup("parts", out ashRootArchive);
                // Same pattern with three parts bundles, taking the TPF stored under id 100 from
                // each.
                Bnd ashPartsBndf1 = Workspace.Instance.RootArchives[ashRootArchive].GetFile<Bnd>(ashBase + @"AM_A_9570.partsbnd");
                Tpf ashTpf1 = ashPartsBndf1.GetFile<Tpf>(100);
                TextureCache.Instance.CacheTpf(ashTpf1);
                Bnd ashPartsBndf2 = Workspace.Instance.RootArchives[ashRootArchive].GetFile<Bnd>(ashBase + @"BD_A_9570.partsbnd");
                Tpf ashTpf2 = ashPartsBndf2.GetFile<Tpf>(100);
                TextureCache.Instance.CacheTpf(ashTpf2);
                Bnd ashPartsBndf3 = Workspace.Instance.RootArchives[ashRootArchive].GetFile<Bnd>(ashBase + @"HD_A_9570.partsbnd");
                Tpf ashTpf3 = ashPartsBndf3.GetFile<Tpf>(100);
                TextureCache.Instance.CacheTpf(ashTpf3);
                break;
        }

        // The new root sits at the origin with identity rotation and unit scale, named by object
        // id under ObjectsRoot.
        GameObject go = new GameObject();
        go.name = objId;
        go.transform.parent = Workspace.Instance.ObjectsRoot;
        go.transform.position = Vector3.zero;
        go.transform.rotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;

        yield return Workspace.Instance.StartCoroutine(Workspace.Instance.MeshGenerator.LoadUnityMesh(files.Mesh, Workspace.Instance.RootArchives, go));
        // Dropped right after the mesh is built, so textures cached for this object don't carry
        // over to the next load.
        TextureCache.Instance.ClearCache();

        // No animator is attached here, so null is passed in its place.
        Workspace.Instance.AnimationController.PopulateAnimationList(null);

        Workspace.Instance.FocusCameraOn(go);
        // Assigned after the camera focus; assigning resets the dirty flag.
        DynamicData = go;

        // A null callback is skipped.
        if (elementLoadCompleteCallback != null)
        {
            elementLoadCompleteCallback(this);
        }
    }

    internal override void ApplyChanges()
    {
    }

    internal override void SerializeFiles(string customName)
    {
    }
}
