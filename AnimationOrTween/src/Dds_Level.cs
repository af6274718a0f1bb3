using UnityEngine;

/// <summary>
/// One decoded mip level of a DDS texture.
/// </summary>
public class Dds_Level
{
	public int Width;
	public int Height;
	public Color32[] Pixels;
}
