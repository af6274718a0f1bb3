/*
 * Gives one lazily created shared object for the user.toc file. Through it, callers record a user
 * character and get path sets for characters, objects and maps. Recording a character always runs
 * TouchToc and then Flush.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// Wraps all dealings with the 'user.toc' file, which is meant to hold the
/// paths of user generated content outside of Unity's Application.dataPath.
/// </summary>
internal class TocService
{
  private const string SourceFile = "user.toc";

  // Singleton instance of the TocService.
  private static TocService _instance;

  /// <summary>
  /// Being protected, the constructor blocks outside code from calling new, so other callers go
  /// through Instance.
  /// </summary>
  protected TocService()
  {
  }

  /// <summary>
  /// Global singleton instance reference.
  /// </summary>
  /// <value>The instance.</value>
  internal static TocService Instance
  {
    get
    {
      // The object is built on the first read and the same one is returned on every read after
      // that.
      return _instance ?? (_instance = new TocService());
    }
  }

  // Lines from the Toc.
  private List<string> _userChrs = new List<string>();

  /// <summary>
  /// Touches the toc for the specified user chr (character) and flushes it.
  /// </summary>
  /// <param name="customName">The custom name associated to the chr.</param>
  internal void TouchUserChr(string customName)
  {
    this.TouchToc();
    if (!_userChrs.Contains(customName)) _userChrs.Add(customName);
    this.Flush();
  }

  internal UserChrPaths GetUserChrPaths(string customName)
  {
    // A new UserChrPaths is built on every call, so no two callers share one result.
    var paths = new UserChrPaths();

    return paths;
  }  

  #region object meta processing
  internal UserObjPaths GetUserObjPaths(string customName)
  {    
    // Each call builds a new UserObjPaths.
    var paths = new UserObjPaths();
    
    return paths;
  }
  #endregion

  #region map meta processing    
  internal UserMapPaths GetUserMapPaths(string customName)
  {
    // Each call builds a new UserMapPaths.
    var paths = new UserMapPaths();
    
    return paths;
  }
  #endregion

  #region operations
  private void TouchToc()
  {      
    _userChrs = System.IO.File.Exists(SourceFile) ? System.IO.File.ReadAllLines(SourceFile).Where(l => l.Length > 0).ToList() : new List<string>();
  }

  private void Flush()
  {      
    System.IO.File.WriteAllLines(SourceFile, _userChrs);
  }
  #endregion
  }
