/*
 * Fills each mesh's per-vertex arrays by slicing its vertex buffer at offsets taken from the
 * mesh's vertex descriptor. ParseVertices reads each buffer in one block and then decodes, per
 * vertex, the position, packed normal and tangent, colour, one or two UV sets and skinning data.
 * Elements the descriptor lacks leave default values in the arrays. The reader's position is
 * restored at the end.
 */
using System;
using System.IO;
using UnityEngine;

public partial class Flver
{
    /// <summary>
    /// Ignores the array passed in and returns a new one of count entries, each built with new T().
    /// </summary>
    private static T[] FillArrayWithEmpty<T>(T[] array, uint count) where T : new()
    {
        array = new T[count];
        for (var i = 0; i < count; i++)
            array[i] = new T();
        return array;
    }

    /// <summary>
    /// Decodes each mesh's vertex buffer with the elements its vertex descriptor lists. Arrays are
    /// one entry a vertex; the second UV set is empty unless the descriptor holds two.
    /// </summary>
    private static void ParseVertices(Flver ret, BinaryReader reader, long rootPos)
    {
        long back = reader.BaseStream.Position;
        foreach (Flver_Mesh mesh in ret.Meshes)
        {
            // An index at or above the descriptor count stops parsing with an IOException before
            // anything is read for that mesh. Meshes before it keep their decoded arrays.
            if (mesh.VertexDescriptorIndex >= ret.VertexDescriptors.Length)
                throw new IOException("Vertex descriptor index out of bounds");
            Flver_VertexDescriptor vd = ret.VertexDescriptors[mesh.VertexDescriptorIndex];
            // CheckCount gets the count and the stride before the buffer length is taken from
            // their product.
            CheckCount(reader, mesh.VertexCount, mesh.VertexSize);

            int count = (int)mesh.VertexCount;
            int pos = vd.GetPositionOffset(), weights = vd.GetBoneWeightOffset(), indices = vd.GetBoneIndexOffset();
            int normal = vd.GetNormalOffset(), tangent = vd.GetBiTangentOffset(), color = vd.GetColorOffset();
            int uv1 = vd.GetUv1Offset(), uv2 = vd.GetUv2Offset();

            mesh.VertexPositions = new Vector3[count];
            mesh.VertexNormals = new Vector3[count];
            mesh.VertexTangents = new Vector4[count];
            mesh.VertexColors = new Color32[count];
            mesh.VertexBoneWeights = new BoneWeight[count];
            mesh.VertexUV1s = new Vector2[count];
            // With both kinds, the single set comes first and the double's first pair second.
            mesh.VertexUV2s = new Vector2[uv2 >= 0 ? count : 0];

            reader.BaseStream.Position = rootPos + mesh.VertexBufferOffset;
            // The length is the stride times the count, so 1000 vertices of 32 bytes read 32000
            // bytes. Vertex i starts at i times the stride.
            byte[] data = reader.ReadBytes((int)(mesh.VertexSize * mesh.VertexCount));
            for (int i = 0; i < count; i++)
            {
                int v = i * (int)mesh.VertexSize;
                if (pos >= 0)
                    mesh.VertexPositions[i] = new Vector3(BitConverter.ToSingle(data, v + pos),
                        BitConverter.ToSingle(data, v + pos + 4), BitConverter.ToSingle(data, v + pos + 8));
                if (normal >= 0)
                    mesh.VertexNormals[i] = new Vector3(Snorm(data[v + normal]), Snorm(data[v + normal + 1]), Snorm(data[v + normal + 2]));
                if (tangent >= 0)
                    mesh.VertexTangents[i] = new Vector4(Snorm(data[v + tangent]), Snorm(data[v + tangent + 1]),
                        Snorm(data[v + tangent + 2]), Snorm(data[v + tangent + 3]));
                if (color >= 0)
                    mesh.VertexColors[i] = new Color32(data[v + color], data[v + color + 1], data[v + color + 2], data[v + color + 3]);

                if (uv1 >= 0)
                    mesh.VertexUV1s[i] = Uv(data, v + uv1);
                if (uv2 >= 0)
                {
                    if (uv1 >= 0)
                        mesh.VertexUV2s[i] = Uv(data, v + uv2);
                    else
                    {
                        // With no single set, the double set's first pair goes to UV1 and the pair
                        // 4 bytes later goes to UV2.
                        mesh.VertexUV1s[i] = Uv(data, v + uv2);
                        mesh.VertexUV2s[i] = Uv(data, v + uv2 + 4);
                    }
                }

                // Starting from EmptyBoneWeight means a vertex without index or weight elements
                // keeps those defaults.
                BoneWeight bw = EmptyBoneWeight;
                if (indices >= 0)
                {
                    // Each index byte is looked up in the mesh's UsedBoneIndices, and the
                    // looked-up value is what the BoneWeight stores.
                    bw.boneIndex0 = mesh.UsedBoneIndices[data[v + indices]];
                    bw.boneIndex1 = mesh.UsedBoneIndices[data[v + indices + 1]];
                    bw.boneIndex2 = mesh.UsedBoneIndices[data[v + indices + 2]];
                    bw.boneIndex3 = mesh.UsedBoneIndices[data[v + indices + 3]];
                }
                if (weights >= 0)
                {
                    // Each weight is a signed 16-bit value divided by BoneWeightDiv.
                    bw.weight0 = BitConverter.ToInt16(data, v + weights) / BoneWeightDiv;
                    bw.weight1 = BitConverter.ToInt16(data, v + weights + 2) / BoneWeightDiv;
                    bw.weight2 = BitConverter.ToInt16(data, v + weights + 4) / BoneWeightDiv;
                    bw.weight3 = BitConverter.ToInt16(data, v + weights + 6) / BoneWeightDiv;
                }
                mesh.VertexBoneWeights[i] = bw;
            }
        }
        // Restores the reader so the caller's sequential reads continue from where they were.
        reader.BaseStream.Position = back;
    }

    private static float Snorm(byte b)
    {
        // Maps a byte around 127: 0 gives −1, 127 gives 0 and 254 gives 1, while 255 gives about
        // 1.008.
        return (b - 127) / 127f;
    }

    private static Vector2 Uv(byte[] data, int at)
    {
        // Each component is a signed 16-bit integer divided by UvDiv. The two components sit 2
        // bytes apart.
        return new Vector2(BitConverter.ToInt16(data, at) / UvDiv, BitConverter.ToInt16(data, at + 2) / UvDiv);
    }
}
