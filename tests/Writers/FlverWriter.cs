/*
 * Builds a model file for tests from plain bone and vertex records. Write lays out a header, one
 * material, the bones, one mesh with one faceset, one vertex buffer and its descriptor, and the
 * texture parameters. It then writes a 16-aligned data region that holds the index strip followed
 * by the packed vertices. The data region's offset and length go into the header last, once both
 * are known. The vertex element table and the vertex loop must agree on the offset and order of
 * every field.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Tests.Writers;

public class FlverBone
{
    public string Name;
    public int Parent = -1; // -1 writes 0xFFFF, no parent
    public Vector3 Translation, Euler;
    public Vector3 Scale = new Vector3(1, 1, 1);
}

public class FlverVertex
{
    public Vector3 Position, Normal;
    public Vector4 Tangent;
    public Vector2 Uv, Uv2;
    public Color32 Color = new Color32(255, 255, 255, 255);
    public byte[] Bones = { 0, 0, 0, 0 }; // indices into the mesh's used bones
    public float[] Weights = { 1, 0, 0, 0 };
}

/// <summary>
/// A model of bones and one mesh with one material (an MTD name and texture parameters such as
/// "g_Diffuse"), a triangle strip, and vertices of position, bone weights, bone indices, normal,
/// UV (one set, or two in a double element), tangent and colour.
/// </summary>
public static class FlverWriter
{
    public static byte[] Write(IList<FlverBone> bones, string mtd, IList<(string name, string value)> textures,
        IList<FlverVertex> vertices, IList<ushort> strip, IList<int> usedBones, bool twoUvs = false)
    {
        // Two UV sets widen the UV element from 4 to 8 bytes, which moves the tangent and colour 4
        // bytes later.
        int stride = twoUvs ? 44 : 40;
        int uvEnd = twoUvs ? 36 : 32;
        var b = new Blob();
        var w = b.W;
        w.Write(Blob.Ascii("FLVER\0L\0"));
        w.Write(0x2000C);
        w.Write(0); // data offset, patched
        w.Write(0); // data size, patched
        w.Write(0); // dummies
        w.Write(1); // materials
        w.Write(bones.Count);
        w.Write(0);
        w.Write(1); // meshes
        w.Write(new byte[44]);
        w.Write(1); // vertex descriptors
        w.Write(textures.Count); // material parameters
        // The header fields end at 0x5C, and zeros fill it out to 0x80.
        w.Write(new byte[0x80 - 0x5C]);

        b.Ptr(Blob.WStr("material"));
        b.Ptr(Blob.WStr(mtd));
        w.Write(textures.Count);
        w.Write(0);
        w.Write(new byte[16]);

        foreach (FlverBone bone in bones)
        {
            b.Vec(bone.Translation.x, bone.Translation.y, bone.Translation.z);
            b.Ptr(Blob.WStr(bone.Name));
            b.Vec(bone.Euler.x, bone.Euler.y, bone.Euler.z);
            w.Write((ushort)(bone.Parent < 0 ? 0xFFFF : bone.Parent));
            w.Write((ushort)0);
            b.Vec(bone.Scale.x, bone.Scale.y, bone.Scale.z);
            w.Write(new byte[84]);
        }

        // Mesh: material 0, its used bones, one faceset.
        w.Write(0);
        w.Write(0);
        w.Write(new byte[12]);
        w.Write(usedBones.Count);
        w.Write(0);
        b.Ptr(() => { foreach (int i in usedBones) w.Write(i); });
        w.Write(1);
        w.Write(new byte[12]);

        // The strip's byte size is rounded up to 16, matching the Align(16) after the strip: 5
        // indices are 10 bytes, which gives 16.
        int indexBytes = (strip.Count * 2 + 15) / 16 * 16;
        w.Write(0L);
        w.Write(strip.Count);
        w.Write(0); // indices at the start of the data
        w.Write(new byte[16]);

        w.Write(0);
        w.Write(0); // vertex descriptor 0
        w.Write(stride);
        w.Write(vertices.Count);
        w.Write(0L);
        w.Write(stride * vertices.Count);
        w.Write(indexBytes);

        // Each tuple is (offset, type, semantic). Offsets 0, 12, 20, 24 and 28 hold position,
        // weights (four shorts), bone indices, normal and UV, in the order the vertex loop below
        // writes them.
        var elements = new[] { (0, 0x02, 0), (12, 0x1A, 1), (20, 0x11, 2), (24, 0x13, 3),
            (28, twoUvs ? 0x16 : 0x15, 5), (uvEnd, 0x13, 6), (uvEnd + 4, 0x13, 0x0A) };
        w.Write(elements.Length);
        w.Write(0L);
        b.Ptr(() =>
        {
            foreach (var (offset, type, semantic) in elements)
            {
                w.Write(0); w.Write(offset); w.Write(type); w.Write(semantic); w.Write(0);
            }
        });

        foreach (var (name, value) in textures)
        {
            b.Ptr(Blob.WStr(value));
            b.Ptr(Blob.WStr(name));
            w.Write(new byte[0x18]);
        }

        b.Flush();
        b.Align(16);
        long data = b.Pos;
        foreach (ushort i in strip) w.Write(i);
        b.Align(16);
        foreach (FlverVertex v in vertices)
        {
            b.Vec(v.Position.x, v.Position.y, v.Position.z);
            // Weights become shorts scaled by 32767, so 1 gives 32767 and 0.5 gives 16384.
            foreach (float f in v.Weights) w.Write((short)System.Math.Round(f * 32767));
            w.Write(v.Bones);
            Snorm(w, v.Normal.x, v.Normal.y, v.Normal.z, 0);
            Uv(w, v.Uv);
            if (twoUvs) Uv(w, v.Uv2);
            Snorm(w, v.Tangent.x, v.Tangent.y, v.Tangent.z, v.Tangent.w);
            w.Write(new[] { v.Color.r, v.Color.g, v.Color.b, v.Color.a });
        }
        // Fills the zeros written at 12 and 16 with the data region's start and length.
        b.Patch(12, (int)data);
        b.Patch(16, (int)(b.Pos - data));
        return b.Bytes();
    }

    /// <summary>
    /// Maps -1..1 to a byte: -1 gives 0, 0 gives 127 and 1 gives 254. Normals pass 0 as the fourth
    /// component, which gives 127.
    /// </summary>
    static void Snorm(System.IO.BinaryWriter w, float x, float y, float z, float t)
    {
        foreach (float f in new[] { x, y, z, t })
            w.Write((byte)System.Math.Round(f * 127 + 127));
    }

    /// <summary>
    /// UVs are stored as shorts scaled by 1024, so 0.5 gives 512.
    /// </summary>
    static void Uv(System.IO.BinaryWriter w, Vector2 uv)
    {
        w.Write((short)System.Math.Round(uv.x * 1024));
        w.Write((short)System.Math.Round(uv.y * 1024));
    }
}
