/// <summary>
/// Resolves logical paths of the form prefix:/rest by replacing a known prefix with its mapped
/// value, and repeats this until it reaches a prefix that is not in the table. Each table value is
/// itself a prefixed path, so names chain: debug leads to game:/, then to system:/, then to the
/// configured data directory. The last step also reports which of the dvdbnd0 to dvdbnd3 root
/// archives the path belongs to, or -1. The table is filled once in the static constructor, so
/// every mapping is fixed from the first use of the class.
/// </summary>
internal static class FileLookup
{
    /// <summary>
    /// These are the table keys. Lookup matches them against the text before the first colon of a
    /// path.
    /// </summary>
    internal const string CONST_animation = "animation";
    internal const string CONST_breakobj = "breakobj";
    internal const string CONST_breakobj_dlc = "breakobj_dlc";
    internal const string CONST_cap_EnvLightMap = "cap_EnvLightMap";
    internal const string CONST_cap_breakobj = "cap_breakobj";
    internal const string CONST_cap_dbgrep = "cap_dbgrep";
    internal const string CONST_cap_event = "cap_event";
    internal const string CONST_cap_mapstudio = "cap_mapstudio";
    internal const string CONST_cap_param = "cap_param";
    internal const string CONST_cap_scrshot = "cap_scrshot";
    internal const string CONST_capture = "capture";
    internal const string CONST_chr = "chr";
    internal const string CONST_chranibnd = "chranibnd";
    internal const string CONST_chranibnd_dlc = "chranibnd_dlc";
    internal const string CONST_chresd = "chresd";
    internal const string CONST_chresdpatch = "chresdpatch";
    internal const string CONST_chrflver = "chrflver";
    internal const string CONST_chrhkx = "chrhkx";
    internal const string CONST_chrtpf = "chrtpf";
    internal const string CONST_config = "config";
    internal const string CONST_dbgai = "dbgai";
    internal const string CONST_dbgscript = "dbgscript";
    internal const string CONST_debug = "debug";
    internal const string CONST_dvdroot = "dvdroot";
    internal const string CONST_event = "event";
    internal const string CONST_eventpatch = "eventpatch";
    internal const string CONST_facegen = "facegen";
    internal const string CONST_ffx = "ffx";
    internal const string CONST_ffxbnd = "ffxbnd";
    internal const string CONST_ffxbndpatch = "ffxbndpatch";
    internal const string CONST_ffxdebug = "ffxdebug";
    internal const string CONST_ffxlua = "ffxlua";
    internal const string CONST_ffxmodel = "ffxmodel";
    internal const string CONST_ffxtex = "ffxtex";
    internal const string CONST_fmod = "fmod";
    internal const string CONST_fmod_dlc = "fmod_dlc";
    internal const string CONST_font = "font";
    internal const string CONST_game = "game";
    internal const string CONST_interroot = "interroot";
    internal const string CONST_item = "item";
    internal const string CONST_loadlist = "loadlist";
    internal const string CONST_luascript = "luascript";
    internal const string CONST_luascriptpatch = "luascriptpatch";
    internal const string CONST_map = "map";
    internal const string CONST_map_dlc = "map_dlc";
    internal const string CONST_mapflver = "mapflver";
    internal const string CONST_maphkx = "maphkx";
    internal const string CONST_mappatch = "mappatch";
    internal const string CONST_maptpf = "maptpf";
    internal const string CONST_maptpf_dlc = "maptpf_dlc";
    internal const string CONST_material = "material";
    internal const string CONST_menu = "menu";
    internal const string CONST_menuesd = "menuesd";
    internal const string CONST_menuesd_dlc = "menuesd_dlc";
    internal const string CONST_menutex_dlc = "menutex_dlc";
    internal const string CONST_menutexpatch = "menutexpatch";
    internal const string CONST_menutexture = "menutexture";
    internal const string CONST_model = "model";
    internal const string CONST_moveu = "moveu";
    internal const string CONST_movjp = "movjp";
    internal const string CONST_movna = "movna";
    internal const string CONST_movww = "movww";
    internal const string CONST_msb = "msb";
    internal const string CONST_msg = "msg";
    internal const string CONST_msgpatch = "msgpatch";
    internal const string CONST_mtd = "mtd";
    internal const string CONST_mtd_dlc = "mtd_dlc";
    internal const string CONST_navimesh = "navimesh";
    internal const string CONST_obj = "obj";
    internal const string CONST_objanibnd = "objanibnd";
    internal const string CONST_objflver = "objflver";
    internal const string CONST_objhkx = "objhkx";
    internal const string CONST_objtpf = "objtpf";
    internal const string CONST_other = "other";
    internal const string CONST_other_dlc = "other_dlc";
    internal const string CONST_param = "param";
    internal const string CONST_paramdef = "paramdef";
    internal const string CONST_parampatch = "parampatch";
    internal const string CONST_parts = "parts";
    internal const string CONST_remo = "remo";
    internal const string CONST_remobnd_dlc = "remobnd_dlc";
    internal const string CONST_replay = "replay";
    internal const string CONST_shader = "shader";
    internal const string CONST_sndchr = "sndchr";
    internal const string CONST_sndchr_dlc = "sndchr_dlc";
    internal const string CONST_sndmap = "sndmap";
    internal const string CONST_sndmap_dlc = "sndmap_dlc";
    internal const string CONST_sndremo = "sndremo";
    internal const string CONST_sndremo_dlc = "sndremo_dlc";
    internal const string CONST_sound = "sound";
    internal const string CONST_sound_dlc = "sound_dlc";
    internal const string CONST_talkscript = "talkscript";
    internal const string CONST_talkscriptpatch = "talkscriptpatch";
    internal const string CONST_texture = "texture";
    internal static readonly string CONST_system = string.Empty;

    #region Lookup dictionaries
    /// <summary>
    /// Maps each prefix to its replacement, which is usually another prefixed path. Dictionary.Add
    /// throws on a repeated key, so each constant must be unique; otherwise the static constructor
    /// fails and the type cannot be used.
    /// </summary>
    private static System.Collections.Generic.Dictionary<string, string> _lookupTable = new System.Collections.Generic.Dictionary<string, string>();
    #endregion
    
    #region Init
    /// <summary>
    /// Runs once, on first use of FileLookup. Static field initializers run before it, so
    /// _lookupTable already exists when the entries are added.
    /// </summary>
    static FileLookup()
    {
        // This is assigned before the Add calls below, so the data directory entry's key is
        // system, which matches the system:/ value that game maps to.
        CONST_system = "system";
        
        #region Initialize lookup tables

        // Copies the data directory string as it is at this moment. Setting
        // Environment.Instance.DarkSoulsDataDir later does not change this entry, so it must be
        // set before FileLookup is first touched.
        _lookupTable.Add(CONST_system, Environment.Instance.DarkSoulsDataDir);
        _lookupTable.Add(CONST_animation, "dvdroot:/testdata/");
        _lookupTable.Add(CONST_breakobj, "dvdbnd0:/map/breakobj/");
        _lookupTable.Add(CONST_breakobj_dlc, "breakobj:/");
        _lookupTable.Add(CONST_cap_EnvLightMap, "capture:/EnvLightmap/");
        _lookupTable.Add(CONST_cap_breakobj, "capture:/breakobj/");
        _lookupTable.Add(CONST_cap_dbgrep, "capture:/dbgreport/");
        _lookupTable.Add(CONST_cap_event, "capture:/event/");
        _lookupTable.Add(CONST_cap_mapstudio, "capture:/mapstudio/");
        _lookupTable.Add(CONST_cap_param, "capture:/param/");
        _lookupTable.Add(CONST_cap_scrshot, "capture:/screenshot/");
        // A value whose prefix is a single letter, such as N, reaches the default branch of
        // Lookup. That branch strips everything through the colon, giving /FRPG/data/CAPTURE/.
        _lookupTable.Add(CONST_capture, "N:/FRPG/data/CAPTURE/");
        _lookupTable.Add(CONST_chr, "dvdbnd0:/chr/");
        _lookupTable.Add(CONST_chranibnd, "dvdbnd0:/chr/");
        _lookupTable.Add(CONST_chranibnd_dlc, "chranibnd:/");
        _lookupTable.Add(CONST_chresd, "dvdbnd0:/chr/");
        _lookupTable.Add(CONST_chresdpatch, "dvdbnd0:/chr/");
        _lookupTable.Add(CONST_chrflver, "dvdbnd0:/chr/");
        _lookupTable.Add(CONST_chrhkx, "dvdbnd0:/chr/");
        _lookupTable.Add(CONST_chrtpf, "dvdbnd0:/chr/");
        _lookupTable.Add(CONST_config, "dvdroot:/");
        _lookupTable.Add(CONST_dbgai, "interroot:/script/ai/");
        _lookupTable.Add(CONST_dbgscript, "interroot:/script/");
        _lookupTable.Add(CONST_debug, "game:/");
        _lookupTable.Add(CONST_dvdroot, "game:/");
        _lookupTable.Add(CONST_event, "dvdbnd2:/event/");
        _lookupTable.Add(CONST_eventpatch, "dvdbnd2:/event/");
        _lookupTable.Add(CONST_facegen, "dvdbnd1:/facegen/");
        _lookupTable.Add(CONST_ffx, "interroot:/sfx/effects/");
        _lookupTable.Add(CONST_ffxbnd, "dvdbnd0:/sfx/");
        _lookupTable.Add(CONST_ffxbndpatch, "dvdbnd0:/sfx/");
        _lookupTable.Add(CONST_ffxdebug, "interroot:/sfx/debug/");
        _lookupTable.Add(CONST_ffxlua, "interroot:/sfx/lua/");
        _lookupTable.Add(CONST_ffxmodel, "interroot:/sfx/model/");
        _lookupTable.Add(CONST_ffxtex, "interroot:/sfx/tex/");
        _lookupTable.Add(CONST_fmod, "dvdbnd1:/sound/");
        _lookupTable.Add(CONST_fmod_dlc, "fmod:/");
        _lookupTable.Add(CONST_font, "dvdbnd1:/font/");
        // This entry links to the real data directory: dvdroot, debug and every dvdroot-based
        // entry resolve through game:/ to system:/ and then to the directory stored above.
        _lookupTable.Add(CONST_game, "system:/");
        _lookupTable.Add(CONST_interroot, "N:/FRPG/data/INTERROOT_win32/");
        _lookupTable.Add(CONST_item, "dvdbnd0:/item/");
        _lookupTable.Add(CONST_loadlist, "dvdroot:/testdata/");
        _lookupTable.Add(CONST_luascript, "dvdbnd2:/script/");
        _lookupTable.Add(CONST_luascriptpatch, "dvdbnd2:/script/");
        _lookupTable.Add(CONST_map, "dvdbnd0:/map/");
        _lookupTable.Add(CONST_map_dlc, "map:/");
        _lookupTable.Add(CONST_mapflver, "dvdbnd0:/map/");
        _lookupTable.Add(CONST_maphkx, "dvdbnd0:/map/");
        _lookupTable.Add(CONST_mappatch, "dvdbnd0:/map/");
        _lookupTable.Add(CONST_maptpf, "dvdbnd0:/map/");
        _lookupTable.Add(CONST_maptpf_dlc, "maptpf:/");
        _lookupTable.Add(CONST_material, "dvdroot:/testdata/");
        _lookupTable.Add(CONST_menu, "dvdbnd1:/menu/");
        _lookupTable.Add(CONST_menuesd, "dvdbnd1:/menu/");
        _lookupTable.Add(CONST_menuesd_dlc, "menuesd:/");
        _lookupTable.Add(CONST_menutex_dlc, "menutexture:/");
        _lookupTable.Add(CONST_menutexpatch, "dvdbnd1:/menu/");
        _lookupTable.Add(CONST_menutexture, "dvdbnd1:/menu/");
        _lookupTable.Add(CONST_model, "dvdroot:/testdata/");
        _lookupTable.Add(CONST_moveu, "dvdroot:/moveu/");
        _lookupTable.Add(CONST_movjp, "dvdroot:/movjp/");
        _lookupTable.Add(CONST_movna, "dvdroot:/movna/");
        _lookupTable.Add(CONST_movww, "dvdroot:/movww/");
        _lookupTable.Add(CONST_msb, "dvdbnd0:/map/mapstudio/");
        _lookupTable.Add(CONST_msg, "dvdbnd3:/msg/");
        _lookupTable.Add(CONST_msgpatch, "dvdbnd3:/msg/");
        _lookupTable.Add(CONST_mtd, "dvdbnd1:/mtd/");
        _lookupTable.Add(CONST_mtd_dlc, "mtd:/");
        _lookupTable.Add(CONST_navimesh, "dvdbnd0:/map/");
        _lookupTable.Add(CONST_obj, "dvdbnd1:/obj/");
        _lookupTable.Add(CONST_objanibnd, "dvdbnd1:/obj/");
        _lookupTable.Add(CONST_objflver, "dvdbnd1:/obj/");
        _lookupTable.Add(CONST_objhkx, "dvdbnd1:/obj/");
        _lookupTable.Add(CONST_objtpf, "dvdbnd1:/obj/");
        _lookupTable.Add(CONST_other, "dvdbnd1:/other/");
        _lookupTable.Add(CONST_other_dlc, "other:/");
        _lookupTable.Add(CONST_param, "dvdbnd3:/param/");
        _lookupTable.Add(CONST_paramdef, "dvdbnd3:/paramdef/");
        _lookupTable.Add(CONST_parampatch, "dvdbnd3:/param/");
        _lookupTable.Add(CONST_parts, "dvdbnd1:/parts/");
        _lookupTable.Add(CONST_remo, "dvdbnd0:/remo/");
        _lookupTable.Add(CONST_remobnd_dlc, "remo:/");
        _lookupTable.Add(CONST_replay, "capture:/Replay/");
        _lookupTable.Add(CONST_shader, "dvdbnd1:/shader/");
        _lookupTable.Add(CONST_sndchr, "dvdbnd1:/sound/");
        _lookupTable.Add(CONST_sndchr_dlc, "sndchr:/");
        _lookupTable.Add(CONST_sndmap, "dvdbnd1:/sound/");
        _lookupTable.Add(CONST_sndmap_dlc, "sndmap:/");
        _lookupTable.Add(CONST_sndremo, "dvdbnd1:/sound/");
        _lookupTable.Add(CONST_sndremo_dlc, "sndremo:/");
        _lookupTable.Add(CONST_sound, "dvdbnd1:/sound/");
        _lookupTable.Add(CONST_sound_dlc, "sound:/");
        _lookupTable.Add(CONST_talkscript, "dvdbnd2:/script/talk/");
        _lookupTable.Add(CONST_talkscriptpatch, "dvdbnd2:/script/talk/");
        _lookupTable.Add(CONST_texture, "dvdroot:/testdata/");

        #endregion
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Returns the resolved path and sets rootArchiveNumber from the innermost call, which is the
    /// one that meets a prefix absent from the table. Example: in chrflver:/c0000.flver the prefix
    /// chrflver maps to dvdbnd0:/chr/. The recursive call finds dvdbnd0 unmapped, sets 0 and
    /// returns /chr/. Replacing chrflver:/ with that gives /chr/c0000.flver with archive 0. A cycle
    /// in the table would recurse until the stack overflows.
    /// </summary>
    public static string Lookup(string path, out int rootArchiveNumber)
    {
        int colonIndex = path.IndexOf(':');
        // With no colon the whole string is treated as the prefix, so a bare name like chr
        // resolves to its mapped value, /chr/.
        string lookup = colonIndex == -1 ? path : path.Substring(0, colonIndex);
        if (_lookupTable.ContainsKey(lookup))
        {
            // Given the colon test above, this is false only when the path has no colon at all; in
            // that case the bare prefix text is replaced.
            if (path.Contains(":"))
            {
                // string.Replace swaps every occurrence of prefix:/, not only the leading one. A
                // path like map:x, whose colon is not followed by a slash, matches nothing and
                // comes back unchanged. rootArchiveNumber is still set by the recursive call.
                return path.Replace(lookup + ":/", Lookup(_lookupTable[lookup], out rootArchiveNumber));
            }
            else
            {
                // This also replaces every occurrence of the bare name anywhere in the path.
                return path.Replace(lookup, Lookup(_lookupTable[lookup], out rootArchiveNumber));
            }
        }
        else
        {
            // The prefix is unmapped, so this is the end of the chain. Only the four dvdbnd names
            // carry an archive number.
            switch (lookup)
            {
                case "dvdbnd0":
                {
                    rootArchiveNumber = 0;
                    break;
                }
                case "dvdbnd1":
                {
                    rootArchiveNumber = 1;
                    break;
                }
                case "dvdbnd2":
                {
                    rootArchiveNumber = 2;
                    break;
                }
                case "dvdbnd3":
                {
                    rootArchiveNumber = 3;
                    break;
                }
                // Any other prefix, including a drive letter or a string without a colon, gives
                // -1.
                default:
                {
                    rootArchiveNumber = -1;
                    break;
                }
            }
            // Drops everything up to and including the first colon, so dvdbnd1:/menu/ becomes
            // /menu/. With no colon, IndexOf gives -1, the count is 0 and the path is returned as
            // it is.
            return path.Remove(0, path.IndexOf(':') + 1);
        }
    }

    #endregion
}
