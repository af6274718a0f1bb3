/*
 * Builds bundles of character, object and map asset files, either from the game's packed archives
 * (the DS methods) or from custom files whose paths come from TocService (the User methods). The
 * archive methods ask FileLookup for a directory prefix and an archive index for each asset kind.
 * They then fetch files from Workspace.Instance.RootArchives by concatenated path and pull entries
 * out of binders by numeric id. Texture headers (Bhd) are paired with their separate binary data
 * entry before they are stored. One lazily created instance serves all callers.
 */
using System.Collections.Generic;

public class EntryLookup {
    #region Mock singleton

    private static EntryLookup _instance;
    protected EntryLookup () { }

    /// <summary>
    /// Created on first read; the protected constructor stops other classes from making more,
    /// though subclasses still can.
    /// </summary>
    internal static EntryLookup Instance {
        get {
            return _instance ?? (_instance = new EntryLookup ());
        }
    }
    #endregion

    
    /// <summary>
    /// The last character of chrId is treated as a group digit: "c2300" gives headless id "c230",
    /// so "c2300.chrbnd" through "c2309.chrbnd" are probed. The character's own chrbnd, its anibnd
    /// and the TAE entry at id 3000000 must all exist, because their results are used without null
    /// checks.
    /// </summary>
    internal ChrFiles GetChrDS (string chrId) {
        int arcIndex;
        string chrDir = FileLookup.Lookup ("chr", out arcIndex);
        Bnd chrRoot = Workspace.Instance.RootArchives[arcIndex].GetFile<Bnd> (chrDir + chrId + ".chrbnd");

        int binderArcIndex;
        string binderDir = FileLookup.Lookup ("parts", out binderArcIndex);

        int chrTpfArcIndex;
        string chrTpfDir = FileLookup.Lookup ("chrtpf", out chrTpfArcIndex);

        var chrGroupBndDict = new Dictionary<int, Bnd> ();

        // Drops the last character; an empty chrId makes Substring throw.
        string headlessId = chrId.Substring (0, chrId.Length - 1);
        // When chrId ends in a digit, this loop also finds chrId's own chrbnd, so it can supply
        // group textures as well.
        for (int groupID = 0; groupID <= 9; groupID++) {
            var chrGroupBnd = Workspace.Instance.RootArchives[arcIndex].GetFile<Bnd> (chrDir + headlessId + groupID + ".chrbnd");
            // Missing groups come back null and are skipped; the key is the group digit, which is
            // reused below to name the matching chrtpfbdt.
            if (chrGroupBnd != null)
                chrGroupBndDict.Add (groupID, chrGroupBnd);
        }

        int anibndArcIndex;
        string anibndDir = FileLookup.Lookup ("chr", out anibndArcIndex);
        Bnd anibnd = Workspace.Instance.RootArchives[anibndArcIndex].GetFile<Bnd> (anibndDir + chrId + ".anibnd");

        ChrFiles contents = new ChrFiles ();

        // Binder entry ids used in this class: 200 is the mesh, 100 the texture pack, 800 the
        // texture header, 1000000 the skeleton and 3000000 the TAE.
        contents.Mesh = chrRoot.GetFile<Flver> (200);
        contents.CommonBodyTpf = Workspace.Instance.RootArchives[binderArcIndex].GetFile<Tpf> (binderDir + "Common_Body.tpf");
        contents.CommonGhostTpf = Workspace.Instance.RootArchives[binderArcIndex].GetFile<Tpf> (binderDir + "Common_Ghost.tpf");

        foreach (var kvp in chrGroupBndDict) {
            Tpf curChrGroupTpf = kvp.Value.GetFile<Tpf> (100);
            if (curChrGroupTpf != null)
                contents.ChrGroupTpfs.Add (curChrGroupTpf);

            Bhd curChrGroupBhd = kvp.Value.GetFile<Bhd> (800);
            if (curChrGroupBhd != null) {
                // The bdt lies outside the chrbnd, in the chrtpf directory. It is named from the
                // same headless id and group digit, so the header and its data stay matched.
                var curChrGroupBdt = Workspace.Instance.RootArchives[chrTpfArcIndex].GetEntry (chrTpfDir + headlessId + kvp.Key + ".chrtpfbdt");
                curChrGroupBhd.PairWithBinary (curChrGroupBdt);
                contents.ChrGroupBhds.Add (curChrGroupBhd);
            }
        }

        contents.Skeleton = anibnd.GetFile<Hkx> (1000000);

        Tae tae = anibnd.GetFile<Tae> (3000000);
        // Only animation ids that the TAE lists are tried, and ids with no entry in the anibnd are
        // left out of Anims.
        foreach (var kvp in tae.AnimIds2Filenames) {
            int animId = kvp.Key;
            Hkx curAnim = anibnd.GetFile<Hkx> (animId);
            if (curAnim != null)
                contents.Anims[animId] = curAnim;
        }
        return contents;
    }

    /// <summary>
    /// Mirrors GetChrDS but reads files from disk paths. ChrGroupBhdPaths and ChrGroupBdtPaths are
    /// paired by index, so the bdt list must be at least as long as the bhd list.
    /// </summary>
    internal ChrFiles GetChrUser (string customName) {
        ChrFiles contents = new ChrFiles ();

        UserChrPaths paths = TocService.Instance.GetUserChrPaths (customName);
        contents.Mesh = Flver.FromFile (paths.MeshPath);
        contents.CommonBodyTpf = Tpf.FromFile (paths.CommonBodyTPFPath);
        contents.CommonGhostTpf = Tpf.FromFile (paths.CommonGhostTPFPath);
        for (int i = 0; i < paths.ChrGroupTpfPaths.Count; i++) {
            contents.ChrGroupTpfs.Add (Tpf.FromFile (paths.ChrGroupTpfPaths[i]));
        }
        for (int i = 0; i < paths.ChrGroupBhdPaths.Count; i++) {
            Bhd tpf_bhd = Bhd.FromFile (paths.ChrGroupBhdPaths[i]);
            // The bdt is referenced by its file path and is not read here.
            var tpf_bdt = new Bhd5_FileStreamEntry () { SourceDataFile = paths.ChrGroupBdtPaths[i] };
            tpf_bhd.PairWithBinary (tpf_bdt);
            contents.ChrGroupBhds.Add (tpf_bhd);
        }
        contents.Skeleton = Hkx.FromFile (paths.SkeletonPath);
        foreach (var kvp in paths.AnimPaths) {
            int animId = kvp.Key;
            Hkx curAnim = Hkx.FromFile (kvp.Value);
            if (curAnim != null)
                contents.Anims[animId] = curAnim;
        }
        return contents;
    }

    /// <summary>
    /// The objbnd must exist; it uses the same entry ids as character binders, 200 for the mesh and
    /// 100 for textures.
    /// </summary>
    internal ObjFiles GetObjDS (string objId) {
        int arcIndex;
        string objDir = FileLookup.Lookup ("obj", out arcIndex);
        Bnd root = Workspace.Instance.RootArchives[arcIndex].GetFile<Bnd> (objDir + objId + ".objbnd");

        return new ObjFiles {
            Mesh = root.GetFile<Flver> (200),
            Textures = root.GetFile<Tpf> (100)
        };
    }

    internal ObjFiles GetObjUser (string customName) {
        ObjFiles contents = new ObjFiles ();

        UserObjPaths paths = TocService.Instance.GetUserObjPaths (customName);
        contents.Mesh = Flver.FromFile (paths.MeshPath);
        contents.Textures = Tpf.FromFile (paths.TexturesPath);
        return contents;
    }

    /// <summary>
    /// The first three characters of mapId name the block, and characters two and three give its
    /// number: "m10_01_00_00" gives block "m10" and blockID 10.
    /// </summary>
    internal MapFiles GetMapDS (string mapId) {
        string block = mapId.Substring (0, 3);
        int blockID = int.Parse (block.Substring (1, 2));

        int msbArcIndex;
        string mapDir = FileLookup.Lookup ("msb", out msbArcIndex);
        int flverBinderArcIndex;
        string flverBinderDir = FileLookup.Lookup ("mapflver", out flverBinderArcIndex);
        int tpfArcIndex;
        string tpfRoot = FileLookup.Lookup ("maptpf", out tpfArcIndex);
        string mapTpfDir = tpfRoot + block + "/";

        MapFiles contents = new MapFiles ();


        // ==== Load Map Layout ====
        contents.Layout = Workspace.Instance.RootArchives[msbArcIndex].GetFile<Msb> (string.Format ("{0}{1}.msb", mapDir, mapId));

        for (int i = 0; i < contents.Layout.Parts.Length; i++) {
            Msb_Parts part = contents.Layout.Parts[i];
            switch (part.Type) {
                case Msb_Parts.MsbPartType.MapPiece:
                    // Only map pieces load meshes, and each model name is loaded once even when
                    // many parts share it.
                    Msb_Model model = contents.Layout.Models[part.ModelIndex];

                    // For example, model "m1000B0" in map "m10_01_00_00" gives flverBinderDir +
                    // "m10_01_00_00/m1000B0A10.flver".
                    string meshFileName = string.Format ("{0}{1}/{2}A{3}.flver", flverBinderDir, mapId, model.Name, blockID);
                    if (!contents.PieceMeshes.ContainsKey (model.Name)) {
                        Flver mesh = Workspace.Instance.RootArchives[flverBinderArcIndex].GetFile<Flver> (meshFileName);
                        contents.PieceMeshes.Add (model.Name, mesh);
                    }
                    break;
            }
        }

        // ==== Load Textures ====
        contents.GenericTextures = Workspace.Instance.RootArchives[tpfArcIndex].GetFile<Tpf> (string.Format ("{0}{1}_9999.tpf", mapTpfDir, block));

        // Loads four block texture sets, suffixes _0000 to _0003, pairing each header with its
        // bdt. All four must exist, because bhd is used without a null check.
        for (int i = 0; i < 4; i++) {
            string tpfInnerPath = string.Format ("{0}{1}_000{2}", mapTpfDir, block, i);
            Bhd bhd = Workspace.Instance.RootArchives[tpfArcIndex].GetFile<Bhd> (tpfInnerPath + ".tpfbhd");
            Bhd5_FileStreamEntry bdt = Workspace.Instance.RootArchives[tpfArcIndex].GetEntry (tpfInnerPath + ".tpfbdt");
            bhd.PairWithBinary (bdt);
            contents.SpecificTextures.Add (bhd);
        }
        return contents;
    }

    internal MapFiles GetMapUser (string customName) {
        MapFiles contents = new MapFiles ();

        UserMapPaths paths = TocService.Instance.GetUserMapPaths (customName);


        return contents;
    }

}
