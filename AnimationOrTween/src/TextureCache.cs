/*
 * Keeps an ordered, lock-guarded list of unique texture packs and resolves texture names by
 * scanning them in insertion order. The bulk overloads feed single packs, arrays, or every file of
 * a header archive through CacheTpf. The region methods find character, object or map archives
 * through FileLookup and the Workspace root archives, and cache their packs. Each header archive
 * is paired with its binary data before its files are read.
 */
using System.Collections.Generic;
using UnityEngine;

public class TextureCache : UnitySingleton<TextureCache> {
  private object _padlock = new object();
  private List<Tpf> _cachedTpfs = new List<Tpf>();

  public TextureCache() : base() {}

  /// <summary>
  /// Null is rejected with an exception. A pack already in the list, by Contains equality, is not
  /// added twice, so caching the same object again has no effect.
  /// </summary>
  internal void CacheTpf(Tpf tpf) {
    if (tpf == null) {
      throw new System.InvalidOperationException();
    }

    lock (_padlock) {
      if (!_cachedTpfs.Contains(tpf)) {
        _cachedTpfs.Add(tpf);
      }
    }
  }

  internal void CacheTpfs(Tpf[] tpfs) {
    if (tpfs == null) {
      throw new System.InvalidOperationException();
    }

    for (int i = 0; i < tpfs.Length; ++i) {
      this.CacheTpf(tpfs[i]);
    }
  }

  /// <summary>
  /// Each entry is read back by name as a Tpf, so the archive must already be paired with its
  /// binary data, as the region methods do first.
  /// </summary>
  internal void CacheTpfs(Bhd tpfArchive) {
    for (int i = 0; i < tpfArchive.Files.Count; ++i) {
      var entry = tpfArchive.Files[i];
      var tpf = tpfArchive.GetFile<Tpf>(entry.Name);
      this.CacheTpf(tpf);
    }
  }

  internal void CacheTpfs(Bhd[] tpfArchives) {
    for (int i = 0; i < tpfArchives.Length; ++i) {
      var tpfArchive = tpfArchives[i];
      this.CacheTpfs(tpfArchive);
    }
  }

  internal void ClearCache() {
    lock (_padlock) {
      _cachedTpfs.Clear();
    }
  }

  /// <summary>
  /// The first pack that has the name wins, so earlier-cached packs shadow later ones with the same
  /// texture name. A null name returns null without logging, while a miss logs an error and returns
  /// null.
  /// </summary>
  internal Texture2D GetTexture(string textureName) {
    if (textureName == null) {
      return null;
    }

    lock (_padlock) {
      for (int i = 0; i < _cachedTpfs.Count; ++i) {
        Tpf tpf = _cachedTpfs[i];
        Texture2D textureInstance;
        if (tpf.TryGetTexture(textureName, out textureInstance)) {
          return textureInstance;
        }
      }
    }

    Debug.LogError(string.Format("Unable to find texture: \"{0}\", mesh may not render correctly", textureName));
    return null;
  }

  #region Specific Asset Cache Methods

  internal void CacheTexturesForChrId(string chrId) {
    int rootNumber;
    var chrDir = FileLookup.Lookup("chr", out rootNumber);

    // Entry 100 of the character archive holds its own pack, and entry 800 a header whose data
    // lives in a separate chrtpfbdt file under the chrtpf root.
    var chrBnd = Workspace.Instance.RootArchives[rootNumber].GetFile<Bnd>(chrDir + chrId + ".chrbnd");
    if (chrBnd == null) return;

    var tpf = chrBnd.GetFile<Tpf>(100);
    if (tpf != null) {
      TextureCache.Instance.CacheTpf(tpf);
    }

    int rootNumberTpf;
    var chrTpfDir = FileLookup.Lookup("chrtpf", out rootNumberTpf);
    var chrBhd = chrBnd.GetFile<Bhd>(800);
    if (chrBhd != null) {
      var chrTpfBdt = Workspace.Instance.RootArchives[rootNumberTpf].GetEntry(chrTpfDir + chrId + ".chrtpfbdt");
      chrBhd.PairWithBinary(chrTpfBdt);
      TextureCache.Instance.CacheTpfs(chrBhd);
    }
  }

  internal void CacheTexturesForObjId(string objId) {
    int rootNumber;
    var objDir = FileLookup.Lookup("obj", out rootNumber);

    var objBnd = Workspace.Instance.RootArchives[rootNumber].GetFile<Bnd>(objDir + objId + ".objbnd");
    if (objBnd == null) return;

    var tpf = objBnd.GetFile<Tpf>(100);
    if (tpf != null) {
      TextureCache.Instance.CacheTpf(tpf);
    }
  }

  internal void CacheTexturesForMap(string zoneId) {
    int rootNumber;
    var mapTpfRoot = FileLookup.Lookup("maptpf", out rootNumber);

    // For a zone id Z this reads root+"Z/Z_9999.tpf", then the four pairs Z_0000 to Z_0003 as
    // .tpfbhd/.tpfbdt.
    var mapTpf = Workspace.Instance.RootArchives[rootNumber].GetFile<Tpf>(string.Format("{0}{1}/{1}_9999.tpf", mapTpfRoot, zoneId));
    TextureCache.Instance.CacheTpf(mapTpf);

    for (int i = 0; i < 4; i++) {
      var bhd = Workspace.Instance.RootArchives[rootNumber].GetFile<Bhd>(string.Format("{0}{1}/{1}_000{2}.tpfbhd", mapTpfRoot, zoneId, i));
      var bdt = Workspace.Instance.RootArchives[rootNumber].GetEntry(string.Format("{0}{1}/{1}_000{2}.tpfbdt", mapTpfRoot, zoneId, i));
      // Pairing must come before CacheTpfs, which reads each header entry as a pack.
      bhd.PairWithBinary(bdt);
      TextureCache.Instance.CacheTpfs(bhd);
    }
  }

  /// <summary>
  /// Only the named textures are pulled from the pair, each cached as its own pack.
  /// </summary>
  internal void MapCacheExceptionTexture(int rootArchive, string archivePath, params string[] textureNames) {
    var exceptionTpf = Workspace.Instance.RootArchives[rootArchive].GetFile<Bhd>(archivePath + ".tpfbhd");
    var exceptionBdt = Workspace.Instance.RootArchives[rootArchive].GetEntry(archivePath + ".tpfbdt");
    exceptionTpf.PairWithBinary(exceptionBdt);

    for (int i = 0; i < textureNames.Length; ++i) {
      TextureCache.Instance.CacheTpf(exceptionTpf.GetFile<Tpf>(textureNames[i]));
    }
  }

  #endregion
}
