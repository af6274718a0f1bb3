/*
 * Loads a map area as a coroutine. It takes a sub-zone id from the file name and caches the area's
 * own textures, plus hand-listed extras for certain sub-zones. It then places marker icons for
 * entity and object parts and for events tied to a point, and builds each map-piece mesh in turn.
 * Textures stay cached across all map-piece loads through a counter that rises once per map piece
 * before any mesh is built and falls after each one; the cache is cleared when the counter reaches
 * zero. The camera is focused on the first map piece, and the callback runs after all pieces are
 * built.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;

public class MapElement : Element
{
    /// <summary>
    /// Counts map pieces whose mesh is still to be built; it is written through
    /// _textureCacheRefCount and compared to zero after each decrement.
    /// </summary>
    private int _textureCacheRefs;
    public MapElement(string path, string displayName) : base(path, displayName) {}

    internal override void Select(Action<Element> elementLoadCompleteCallback)
    {
        Workspace.Instance.StartCoroutine(SelectMap(elementLoadCompleteCallback));
    }

    internal IEnumerator SelectMap(Action<Element> elementLoadCompleteCallback)
    {
        string format = Localization.Get("Feedback_Loading_Map");
        yield return Workspace.Instance.Feedback(string.Format(format, FilePath));

        // For a file named m12_01_00_00 with one extension, subZoneId is "m12_01_00_00", zoneId is
        // "m12" and zoneIdInt is 12; int.Parse throws if characters 1 and 2 of the name aren't
        // digits.
        string subZoneId = Path.GetFileNameWithoutExtension(FilePath);
        string zoneId = subZoneId.Substring(0, 3);
        int zoneIdInt = int.Parse(zoneId.Substring(1, 2));

        // User maps are looked up by DisplayName, built-in maps by sub-zone id.
        MapFiles files = IsUserData ? EntryLookup.Instance.GetMapUser(DisplayName) : EntryLookup.Instance.GetMapDS(subZoneId);
        TextureCache.Instance.CacheTpf(files.GenericTextures);
        // Assumes SpecificTextures holds at least four entries, and each entry is passed to
        // CacheTpfs whole.
        for (int i = 0; i < 4; i++)
        {
            TextureCache.Instance.CacheTpfs(files.SpecificTextures[i]);
        }

        int tpfRootArchive;
        // tpfRootArchive receives the index into RootArchives that holds the map textures, and
        // tpfBase the path prefix inside it; the branches below reuse both.
        string tpfBase = FileLookup.Lookup("maptpf", out tpfRootArchive);
        // Each listed sub-zone uses textures kept in another zone's archives.
        // MapCacheExceptionTexture is given an archive path without extension and the TPF names to
        // take from it.
        if (subZoneId == "m10_01_00_00")
        {
            yield return Workspace.Instance.Feedback(Localization.Get("Feedback_Loading_Map_Textures_Exception"));
            TextureCache.Instance.MapCacheExceptionTexture(tpfRootArchive, tpfBase + @"m12/m12_0002",
                @"m12_lit_B0m1500.tpf");
            TextureCache.Instance.MapCacheExceptionTexture(tpfRootArchive, tpfBase + @"m15/m15_0003",
                @"\m15_tree_04.tpf");

            // Also caches one whole TPF file from that zone.
            TextureCache.Instance.CacheTpf(Workspace.Instance.RootArchives[tpfRootArchive].GetFile<Tpf>(tpfBase + @"m12/m12_9999.tpf"));
        }
        else if (subZoneId == "m12_00_00_00")
        {
            yield return Workspace.Instance.Feedback(Localization.Get("Feedback_Loading_Map_Textures_Exception"));
            TextureCache.Instance.MapCacheExceptionTexture(tpfRootArchive, tpfBase + @"m10/m10_0000",
                @"\m10_00_torch_01.tpf", @"\m10_00_torch_01_n.tpf", @"\m10_00_torch_01_s.tpf",
                @"\m10_01_bg_forest.tpf", @"\m10_roof_05.tpf", @"\m10_01_church_00.tpf");

            TextureCache.Instance.MapCacheExceptionTexture(tpfRootArchive, tpfBase + @"m10/m10_0001",
                @"\m10_01_wall_25.tpf", @"\m10_01_wall_25_n.tpf", @"\m10_01_wall_26.tpf", @"\m10_01_wall_26_n.tpf",
                @"\m10_01_wall_27.tpf", @"\m10_01_wall_27_n.tpf", @"\m10_01_wall_28.tpf", @"\m10_01_wall_28_n.tpf",
                @"\m10_01_wall_34.tpf", @"\m10_01_wall_23.tpf", @"\m10_01_wall_35.tpf", @"\m10_01_tree_02.tpf");

            TextureCache.Instance.MapCacheExceptionTexture(tpfRootArchive, tpfBase + @"m10/m10_0002",
                @"\m10_lit_B1m2060.tpf", @"\m10_lit_B1m3222.tpf", @"\m10_lit_B0m2740.tpf");
        }
        else if (subZoneId == "m12_01_00_00")
        {
            yield return Workspace.Instance.Feedback(Localization.Get("Feedback_Loading_Map_Textures_Exception"));
            TextureCache.Instance.MapCacheExceptionTexture(tpfRootArchive, tpfBase + @"m10/m10_0001",
                @"\m10_01_wall_23.tpf", @"\m10_base_stair_n.tpf");

            TextureCache.Instance.MapCacheExceptionTexture(tpfRootArchive, tpfBase + @"m15/m15_0000",
                @"\m15_wall_stone_01_n.tpf");
        }
        else if (subZoneId == "m14_01_00_00")
        {
            yield return Workspace.Instance.Feedback(Localization.Get("Feedback_Loading_Map_Textures_Exception"));
            int partsRootArchive;
            // This sub-zone takes the shared Common_Body.tpf from the parts archive instead of map
            // textures.
            string partsBase = FileLookup.Lookup("parts", out partsRootArchive);
            Tpf commonPartsTpf = Workspace.Instance.RootArchives[partsRootArchive].GetFile<Tpf>(partsBase + "Common_Body.tpf");
            TextureCache.Instance.CacheTpf(commonPartsTpf);
        }
        else if (subZoneId == "m15_01_00_00")
        {
            yield return Workspace.Instance.Feedback(Localization.Get("Feedback_Loading_Map_Textures_Exception"));
            TextureCache.Instance.MapCacheExceptionTexture(tpfRootArchive, tpfBase + @"m17/m17_0000",
                @"\m17_wall_white_01.tpf", @"\m17_wall_white_01_n.tpf", @"\m17_wall_white_01_s.tpf",
                @"\m17_wall_relief_03.tpf", @"\m17_wall_relief_03_n.tpf", @"\m17_wall_relief_03_s.tpf",
                @"\m17_chapel_floor_02.tpf", @"\m17_chapel_floor_02_s.tpf");

            TextureCache.Instance.MapCacheExceptionTexture(tpfRootArchive, tpfBase + @"m17/m17_0002",
                @"\m17_arch_04.tpf", @"\m17_arch_04_n.tpf");

            TextureCache.Instance.MapCacheExceptionTexture(tpfRootArchive, tpfBase + @"m17/m17_0003",
                @"\m17_lit_B0m2070.tpf");
        }
        else if (subZoneId == "m16_00_00_00")
        {
            yield return Workspace.Instance.Feedback(Localization.Get("Feedback_Loading_Map_Textures_Exception"));
            TextureCache.Instance.MapCacheExceptionTexture(tpfRootArchive, tpfBase + @"m12/m12_0000",
                @"m12_00_ground_01.tpf", @"m12_00_ground_01_n.tpf");
        }
        else if (subZoneId == "m17_00_00_00")
        {
            yield return Workspace.Instance.Feedback(Localization.Get("Feedback_Loading_Map_Textures_Exception"));
            TextureCache.Instance.MapCacheExceptionTexture(tpfRootArchive, tpfBase + @"m15/m15_0000",
                @"\m15_cliff_02.tpf");
        }
        else if (subZoneId == "m18_00_00_00")
        {
            // This sub-zone pulls in all of the m10 zone's textures: the loose m10_9999.tpf plus
            // four header and data archive pairs.
            string eZoneTpfBase = tpfBase + @"m10/";

            string eGenericTpfPath = eZoneTpfBase + @"m10_9999.tpf";
            Tpf eGenericTpf = Workspace.Instance.RootArchives[tpfRootArchive].GetFile<Tpf>(eGenericTpfPath);
            TextureCache.Instance.CacheTpf(eGenericTpf);

            // i from 0 to 3 gives archives m10_0000 to m10_0003, and each .tpfbhd header is paired
            // with its .tpfbdt data entry before caching.
            for (int i = 0; i < 4; ++i)
            {
                string archiveName = string.Format(@"m10_000{0}", i);
                string archivePath = eZoneTpfBase + archiveName;
                Bhd bhd = Workspace.Instance.RootArchives[tpfRootArchive].GetFile<Bhd>(archivePath + ".tpfbhd");
                Bhd5_FileStreamEntry bdt = Workspace.Instance.RootArchives[tpfRootArchive].GetEntry(archivePath + ".tpfbdt");
                bhd.PairWithBinary(bdt);
                TextureCache.Instance.CacheTpfs(bhd);
            }
        }

        yield return Workspace.Instance.Feedback(Localization.Get("Feedback_Loading_Map_Layout"));
        // With no layout, nothing is placed or built, the counter stays at zero and the cache is
        // not cleared here.
        if (files.Layout != null)
        {
            // The first pass counts map pieces for the texture counter and places icons for entity
            // and object parts at their translation, named by array index; other part types are
            // ignored.
            for (int i = 0; i < files.Layout.Parts.Length; i++)
            {
                Msb_Parts part = files.Layout.Parts[i];
                switch (files.Layout.Parts[i].Type)
                {
                    case Msb_Parts.MsbPartType.MapPiece:
                        // Counted up front so the cache survives until the last piece is built.
                        IncrementTextureCache();
                        break;
                    case Msb_Parts.MsbPartType.Entities:
                        GameObject entityIcon = (GameObject)UnityEngine.Object.Instantiate(Workspace.Instance.EntityIconTemplate, part.Translation, Quaternion.identity);
                        entityIcon.name = "Entity: " + i;
                        entityIcon.transform.parent = Workspace.Instance.EntityIconsRoot;
                        break;
                    case Msb_Parts.MsbPartType.Objects:
                        GameObject objectIcon = (GameObject)UnityEngine.Object.Instantiate(Workspace.Instance.ObjectIconTemplate, part.Translation, Quaternion.identity);
                        objectIcon.name = "Object: " + i;
                        objectIcon.transform.parent = Workspace.Instance.ObjectIconsRoot;
                        break;
                }
            }

            for (int i = 0; i < files.Layout.Events.Length; i++)
            {
                Msb_Event msbEvent = files.Layout.Events[i];
                // Events with PointIndex -1 have no point to place an icon at; every other event
                // takes its position from Points at that index.
                if (msbEvent.PointIndex == -1)
                {
                    continue;
                }
                // Audio, particle and point-light events get their own icon templates and parents,
                // and any other type falls back to the generic template.
                switch (msbEvent.Type)
                {
                    case Msb_Event.EventType.Audio:
                        GameObject soundIcon = (GameObject)UnityEngine.Object.Instantiate(Workspace.Instance.AudioIconTemplate, files.Layout.Points[msbEvent.PointIndex].Pos, Quaternion.identity);
                        soundIcon.name = string.Format("Audio: {0}", msbEvent.Name);
                        soundIcon.transform.parent = Workspace.Instance.AudioIconsRoot;
                        break;

                    case Msb_Event.EventType.Particles:
                        GameObject particlesIcon = (GameObject)UnityEngine.Object.Instantiate(Workspace.Instance.ParticlesIconTemplate, files.Layout.Points[msbEvent.PointIndex].Pos, Quaternion.identity);
                        particlesIcon.name = string.Format("Particles: {0}", msbEvent.Name);
                        particlesIcon.transform.parent = Workspace.Instance.ParticlesIconsRoot;
                        break;

                    case Msb_Event.EventType.PointLight:
                        GameObject lightIcon = (GameObject)UnityEngine.Object.Instantiate(Workspace.Instance.LightIconTemplate, files.Layout.Points[msbEvent.PointIndex].Pos, Quaternion.identity);
                        lightIcon.name = string.Format("Light: {0}", msbEvent.Name);
                        lightIcon.transform.parent = Workspace.Instance.LightIconsRoot;
                        break;

                    default:
                        GameObject otherIcon = (GameObject)UnityEngine.Object.Instantiate(Workspace.Instance.OtherIconTemplate, files.Layout.Points[msbEvent.PointIndex].Pos, Quaternion.identity);
                        otherIcon.name = string.Format("Other: {0}", msbEvent.Name);
                        otherIcon.transform.parent = Workspace.Instance.OtherIconsRoot;
                        break;
                }
            }

            // Only the first map piece built gets camera focus.
            bool focused = false;
            // The second pass builds meshes for map pieces only, in array order, one load at a
            // time.
            for (int i = 0; i < files.Layout.Parts.Length; i++)
            {
                Msb_Parts part = files.Layout.Parts[i];
                if (part.Type != Msb_Parts.MsbPartType.MapPiece)
                {
                    continue;
                }
                // The part leads to its model through ModelIndex, and the model name leads to its
                // Flver mesh in PieceMeshes.
                Msb_Model partModel = files.Layout.Models[part.ModelIndex];
                Flver partFlver = files.PieceMeshes[partModel.Name];
                GameObject go = new GameObject();
                go.name = partModel.Name;
                go.transform.parent = Workspace.Instance.MapPiecesRoot;
                // Placement is in local space under MapPiecesRoot, taken from the part's
                // translation, Euler angles and scale.
                go.transform.localPosition = part.Translation;
                go.transform.localEulerAngles = part.Euler;
                go.transform.localScale = part.Scale;
                string msg = Localization.Get("Feedback_Loading_Map_MapPiece");
                string feedback = string.Format(msg, partModel.Name);
                // Feedback is shown in the workspace and also sent as a message before the mesh
                // load starts.
                yield return Workspace.Instance.Feedback(feedback);
                Messages.SendFeedback(feedback);

                // Each load finishes before the counter drops. With three map pieces the counter
                // goes 3, 2, 1, 0, and the cache is cleared only after the third.
                yield return Workspace.Instance.StartCoroutine(Workspace.Instance.MeshGenerator.LoadUnityMesh(partFlver, Workspace.Instance.RootArchives, go));
                DecrementTextureCache();

                Workspace.Instance.AnimationController.PopulateAnimationList(null);

                if (!focused)
                {
                    Workspace.Instance.FocusCameraOn(go);
                    focused = true;
                }
            }
        }

        // Runs after every map piece is built; a null callback is skipped.
        if (elementLoadCompleteCallback != null)
        {
            elementLoadCompleteCallback(this);
        }
    }

    /// <summary>
    /// Write-only setter for the counter; reads go straight to _textureCacheRefs.
    /// </summary>
    int _textureCacheRefCount { set { _textureCacheRefs = value; } }

    void IncrementTextureCache()
    {
        _textureCacheRefCount = _textureCacheRefs + 1;
    }

    /// <summary>
    /// Clears the texture cache once the count falls to zero, so textures cached for the map are
    /// released only after the last map piece.
    /// </summary>
    void DecrementTextureCache()
    {
        _textureCacheRefCount = _textureCacheRefs - 1;
        if (_textureCacheRefs == 0) 
        {
            TextureCache.Instance.ClearCache();
        }
    }

    internal override void ApplyChanges()
    {
    }

    internal override void SerializeFiles(string customName)
    {
    }
}
