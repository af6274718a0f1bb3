/*
 * A plain container for an Msb layout, a Tpf, Flver meshes keyed by string, and a Bhd list.
 */
using System.Collections.Generic;

internal class MapFiles
{
	internal Msb Layout;
	internal Tpf GenericTextures;
	internal Dictionary<string, Flver> PieceMeshes = new Dictionary<string, Flver>();
	internal List<Bhd> SpecificTextures = new List<Bhd>();
}
