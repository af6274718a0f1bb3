/// <summary>
/// A plain container pairing one Flver mesh with one Tpf.
/// </summary>
internal class ObjFiles
{
	internal Flver Mesh;
	internal Tpf Textures;
}
