using System.Collections.Generic;

/// <summary>
/// File paths of a user's custom character, read by EntryLookup.GetChrUser.
/// </summary>
internal class UserChrPaths
{
    internal string MeshPath;
    internal string CommonBodyTPFPath;
    internal string CommonGhostTPFPath;
    internal List<string> ChrGroupTpfPaths = new List<string>();
    internal List<string> ChrGroupBhdPaths = new List<string>();
    internal List<string> ChrGroupBdtPaths = new List<string>();
    internal string SkeletonPath;
    internal Dictionary<int, string> AnimPaths = new Dictionary<int, string>();
}

/// <summary>
/// File paths of a user's custom object.
/// </summary>
internal class UserObjPaths
{
    internal string MeshPath;
    internal string TexturesPath;
}

/// <summary>
/// A user's custom map; no paths are read from it yet.
/// </summary>
internal class UserMapPaths
{
}
