/*
 * A plain container grouping a Flver, two Tpfs, lists of Tpfs and Bhds, an Hkx skeleton and Hkx
 * animations keyed by int.
 */
using System.Collections.Generic;

internal class ChrFiles
{
    internal Flver Mesh;
    internal Tpf CommonBodyTpf;
    internal Tpf CommonGhostTpf;

    internal List<Tpf> ChrGroupTpfs = new List<Tpf>();
    internal List<Bhd> ChrGroupBhds = new List<Bhd>();
    internal Hkx Skeleton;
    internal Dictionary<int, Hkx> Anims = new Dictionary<int, Hkx>();
}
