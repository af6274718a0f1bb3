/*
 * Parses a binary FLVER model into a Flver object graph of meshes, facesets, materials,
 * parameters, bones and vertex descriptors. FromStream checks the signature and the header counts,
 * creates the element arrays, and then runs the Parse steps in file order. Each step continues
 * from where the previous one left the reader. Steps that follow a stored offset jump there and
 * restore the position afterwards. The last steps resolve cross references: each material gets its
 * parameter dictionary, and each mesh gets its material, texture names and vertex descriptor.
 * Flver_VertexDescriptor finds the byte offset of each vertex attribute by its semantic code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public partial class Flver
{
    public Flver_Mesh[] Meshes { get; set; }
    public Flver_Material[] Materials;
    public Flver_VertexDescriptor[] VertexDescriptors;
    public Flver_MaterialParameter[] MaterialParameters;
    public Flver_Bone[] Bones { get; set; }

    private const float UvDiv = 1024.0f;
    private const float BoneWeightDiv = 32767.0f;
    /// <summary>
    /// Six bytes: the ASCII letters followed by a NUL. FromStream compares them one by one against
    /// the start of the stream.
    /// </summary>
    private static readonly byte[] Signature = new System.Text.ASCIIEncoding().GetBytes("FLVER\0");
    /// <summary>
    /// Fallback weight that binds a vertex fully to bone 0. weight0 is 1 and the other three are 0,
    /// so the weights sum to 1.
    /// </summary>
    private static readonly BoneWeight EmptyBoneWeight = new BoneWeight()
    {
        boneIndex0 = 0,
        boneIndex1 = 0,
        boneIndex2 = 0,
        boneIndex3 = 0,
        weight0 = 1.0f,
        weight1 = 0.0f,
        weight2 = 0.0f,
        weight3 = 0.0f,
    };
    /// <summary>
    /// Opens the file read-only and parses it from position 0. Only a missing file is caught,
    /// logged and turned into a null return. Format errors from FromStream and other I/O exceptions
    /// reach the caller, and the using block disposes the FileStream either way.
    /// </summary>
    public static Flver FromFile(string filename)
    {
        Debug.Log(string.Format("Parsing {0}", filename));
        try
        {
            using (FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                return Flver.FromStream(stream);
            }
        }
        catch (FileNotFoundException)
        {
            Debug.LogError(string.Format("Flver: File not found: \"{0}\"", filename));
        }
        return null;
    }
    public static Flver FromStream(Stream stream)
    {
        // Every stored offset in the format is added to this starting position, so a FLVER
        // embedded inside a larger stream parses the same as a standalone file.
        long rootPos = stream.Position;
        using (var wrapper = new NonClosingStreamWrapper(stream))
        using (BinaryReader reader = new BinaryReader(wrapper))
        {
            // Read header
            Flver ret = new Flver();
            byte[] signature = reader.ReadBytes(Flver.Signature.Length);
            for (int i = 0; i < signature.Length; ++i)
            {
                // Any mismatching byte aborts with an IOException before any header field is read.
                if (signature[i] != Flver.Signature[i])
                    throw new IOException("Invalid Signature for Flver File");
            }

            // After the 6-byte signature and these 6 skipped bytes, the reader sits 12 bytes past
            // rootPos, where the data offset is stored.
            reader.BaseStream.Seek(6, SeekOrigin.Current); // skip version + const char

            // Check if we have any data left to actually parse
            uint dataOffset = reader.ReadUInt32(); // Data offset in bytes from rootPos (FLVER Pos 0)
            if (dataOffset > reader.BaseStream.Length)
                throw new EndOfStreamException("Data offset out of bounds");

            uint dataSize = reader.ReadUInt32();
            // The sum is done in long because both values are uint. For example, 0xFFFFFFF0 + 0x20
            // would wrap to 0x10 in uint arithmetic and pass the check.
            if ((long)dataOffset + dataSize > reader.BaseStream.Length)
                throw new EndOfStreamException("Data size out of bounds");

            uint dummyCount = reader.ReadUInt32(); // Dummy count
            uint materialCount = reader.ReadUInt32(); // Material count
            uint boneCount = reader.ReadUInt32(); // Bone count

            reader.BaseStream.Seek(4, SeekOrigin.Current); // unk18
            uint meshCount = reader.ReadUInt32();

            reader.BaseStream.Seek(24, SeekOrigin.Current); // unk24/unk28/unk2C/unk30/unk34 (FLVER 0x16 only)

            reader.BaseStream.Seek(20, SeekOrigin.Current);  // skip some stuff
            uint vertexDescriptorCount = reader.ReadUInt32(); // Vertex Descriptor count
            uint materialParameterCount = reader.ReadUInt32(); // Material Parameters count

            // Each count times a minimum per-element size must not exceed the stream length, so a
            // corrupt count is rejected before an array of that length is allocated. Dummies use
            // their full 64-byte record size.
            CheckCount(reader, dummyCount, 64);
            CheckCount(reader, materialCount, 1);
            CheckCount(reader, boneCount, 1);
            CheckCount(reader, meshCount, 1);
            CheckCount(reader, vertexDescriptorCount, 1);
            CheckCount(reader, materialParameterCount, 1);

            // The Parse steps below fetch elements from these arrays by index and set their
            // fields. The arrays must therefore be filled before any of them runs.
            ret.Meshes = FillArrayWithEmpty(ret.Meshes, meshCount);
            ret.Materials = FillArrayWithEmpty(ret.Materials, materialCount);
            ret.Bones = FillArrayWithEmpty(ret.Bones, boneCount);
            ret.VertexDescriptors = FillArrayWithEmpty(ret.VertexDescriptors, vertexDescriptorCount);
            ret.MaterialParameters = FillArrayWithEmpty(ret.MaterialParameters, materialParameterCount);

            // Dummy records start 0x80 bytes after rootPos and take 64 bytes each. With 3 dummies,
            // the material table begins at rootPos + 0x80 + 192 = rootPos + 0x140.
            reader.BaseStream.Position = (int)(rootPos + 0x80); // skip to dummies offset
            reader.BaseStream.Seek(dummyCount * 64, SeekOrigin.Current); // skip dummies

            // These seven steps read consecutive tables, each starting where the previous left the
            // reader. Any jump elsewhere is undone inside the step, so the call order must match
            // the order of the tables in the file.
            ParseMaterials(ret, materialCount, reader, rootPos);
            ParseBones(ret, boneCount, reader, rootPos);
            ParseMeshInfo(ret, meshCount, reader, rootPos);
            ParseFaceInfo(ret, meshCount, reader, dataOffset);
            ParseVertexInfo(ret, meshCount, reader, dataOffset);
            ParseVertexDescriptors(ret, vertexDescriptorCount, reader, rootPos);
            ParseMaterialParameters(ret, materialParameterCount, reader, rootPos);

            // Runs after the header tables because it needs the IndexCount and IndexBufferOffset
            // values that ParseFaceInfo fills in.
            ParseFaces(ret, reader, rootPos);
            ParseVertices(ret, reader, rootPos);

            // Copy over material parameters for easier access
            UpdateMaterials(ret);
            // Runs after UpdateMaterials so the parameter dictionaries exist when texture names
            // are looked up.
            UpdateMeshes(ret);

            return ret;
        }
    }

    /// <summary>
    /// Rough bound on a count: for example, 1000 facesets at 32 bytes need a stream of at least
    /// 32000 bytes. Taking long parameters keeps the product of any uint count and size from
    /// overflowing.
    /// </summary>
    private static void CheckCount(BinaryReader reader, long count, long elementSize)
    {
        if (count * elementSize > reader.BaseStream.Length)
            throw new EndOfStreamException("Element count out of bounds");
    }

    /// <summary>
    /// Reads sixteen uint values (64 bytes) per bone into a local array. The only effect visible to
    /// callers is the reader moving forward.
    /// </summary>
    private static void ParseMatrices(Flver ret, uint boneCount, BinaryReader reader)
    {
        Debug.Log("ParseMatrices()");
        for (var i = 0; i < boneCount; i++)
        {
            uint[] boneTransform = new uint[16]; // 4x4 matrix
            for (int j = 0; j < 16; j++)
            {
                boneTransform[j] = reader.ReadUInt32();
            }
        }
    }
    /// <summary>
    /// Each material record holds two string references, the parameter count and the start index
    /// into MaterialParameters, followed by 16 skipped bytes. UpdateMaterials later uses the count
    /// and start index to collect the parameters.
    /// </summary>
    private static void ParseMaterials(Flver ret, uint materialCount, BinaryReader reader, long rootPos)
    {
        for (var i = 0; i < materialCount; i++)
        {
            Flver_Material mat = ret.Materials[i];
            mat.Name = reader.ReadWStrFromAddress(rootPos);
            mat.MtdName = reader.ReadWStrFromAddress(rootPos);
            mat.ParameterCount = reader.ReadUInt32();
            mat.ParameterStartIndex = reader.ReadUInt32();
            reader.BaseStream.Seek(0x10, SeekOrigin.Current);
        }
    }
    /// <summary>
    /// Bone records are read in order. Each ends with an 84-byte skip that leaves the reader at the
    /// next bone.
    /// </summary>
    private static void ParseBones(Flver ret, uint boneCount, BinaryReader reader, long rootPos)
    {
        for (int i = 0; i < boneCount; i++)
        {
            Flver_Bone bone = ret.Bones[i];
            float x = reader.ReadFloat();
            float y = reader.ReadFloat();
            float z = reader.ReadFloat();
            bone.Translation = new Vector3(x, y, z);
            bone.Name = reader.ReadWStrFromAddress(rootPos);
            bone.EulerRadians = reader.ReadVector3();
            // Read as unsigned 16-bit and widened to int, so the stored value lies in 0..65535.
            bone.ParentId = reader.ReadUInt16();
            reader.BaseStream.Seek(2, SeekOrigin.Current); // unk1A
            bone.Scale = reader.ReadVector3();
            reader.BaseStream.Seek(84, SeekOrigin.Current);
        }
    }
    /// <summary>
    /// Reads one mesh header per mesh. The bone index list is stored elsewhere, so the method jumps
    /// to it and then restores the position so the next header is read from the right place.
    /// </summary>
    private static void ParseMeshInfo(Flver ret, uint meshCount, BinaryReader reader, long rootPos)
    {
        for (var i = 0; i < meshCount; i++)
        {
            Flver_Mesh mesh = ret.Meshes[i];
            reader.BaseStream.Seek(4, SeekOrigin.Current); // dynamic

            mesh.MaterialIndex = reader.ReadUInt32();
            reader.BaseStream.Seek(12, SeekOrigin.Current); // unk10/unk14/unk18

            uint boneCount = reader.ReadUInt32();
            reader.BaseStream.Seek(4, SeekOrigin.Current); // unk20

            uint boneIndicesOffset = reader.ReadUInt32();

            // Four bytes per bone index, matching the ReadUInt32 loop below.
            CheckCount(reader, boneCount, 4);
            mesh.UsedBoneIndices = new int[boneCount];

            long back = reader.BaseStream.Position;
            reader.BaseStream.Position = (int)(rootPos + boneIndicesOffset);
            for (uint j = 0; j < boneCount; j++)
                mesh.UsedBoneIndices[j] = (int)reader.ReadUInt32();
            reader.BaseStream.Position = back;

            // Only the faceset count is known here. The faceset objects start empty, and
            // ParseFaceInfo fills them from the faceset headers that follow all mesh headers.
            uint facesetCount = reader.ReadUInt32();
            CheckCount(reader, facesetCount, 32);
            mesh.Facesets = FillArrayWithEmpty(mesh.Facesets, facesetCount);

            reader.BaseStream.Seek(12, SeekOrigin.Current); // unk30/unk34/unk38
        }
    }
    /// <summary>
    /// Faceset headers for all meshes follow one another, so looping over meshes and their facesets
    /// in order walks the table. Each header takes 32 bytes (4 + 4 + 4 + 4 + 16), matching the
    /// element size ParseMeshInfo passes to CheckCount.
    /// </summary>
    private static void ParseFaceInfo(Flver ret, uint meshCount, BinaryReader reader, uint dataOffset)
    {
        for (var i = 0; i < meshCount; i++)
        {
            Flver_Mesh mesh = ret.Meshes[i];

            for (int j = 0; j < mesh.Facesets.Length; j++)
            {
                Flver_Faceset faceset = mesh.Facesets[j];
                reader.BaseStream.Seek(4, SeekOrigin.Current); // flags
                reader.BaseStream.Seek(4, SeekOrigin.Current); // triangleStrip

                faceset.IndexCount = reader.ReadUInt32();
                // With dataOffset 0x1000 and a stored value of 0x200, the field becomes 0x1200,
                // and ParseFaces later reads at rootPos + 0x1200.
                faceset.IndexBufferOffset = dataOffset + reader.ReadUInt32();
                reader.BaseStream.Seek(16, SeekOrigin.Current);
            }
        }
    }
    /// <summary>
    /// Reads exactly one 32-byte vertex buffer record per mesh, in mesh order. VertexBufferOffset,
    /// like the faceset offset, already includes dataOffset.
    /// </summary>
    private static void ParseVertexInfo(Flver ret, uint meshCount, BinaryReader reader, uint dataOffset)
    {
        for (var i = 0; i < meshCount; i++)
        {
            Flver_Mesh mesh = ret.Meshes[i];
            reader.BaseStream.Seek(4, SeekOrigin.Current); // dynamic

            mesh.VertexDescriptorIndex = reader.ReadUInt32();
            mesh.VertexSize = reader.ReadUInt32();
            mesh.VertexCount = reader.ReadUInt32();
            reader.BaseStream.Seek(8, SeekOrigin.Current); // null[2]

            mesh.VertexBufferSize = reader.ReadUInt32();
            mesh.VertexBufferOffset = dataOffset + reader.ReadUInt32();
        }
    }
    /// <summary>
    /// Each descriptor header gives a stream descriptor count and the offset of their table. The
    /// table is read by jumping there and back, 20 bytes per entry, as checked by CheckCount.
    /// </summary>
    private static void ParseVertexDescriptors(Flver ret, uint vertexDescriptorCount, BinaryReader reader, long rootPos)
    {
        for (var i = 0; i < vertexDescriptorCount; i++)
        {
            Flver_VertexDescriptor vertexDescriptor = ret.VertexDescriptors[i];
            uint streamDescriptorCount = reader.ReadUInt32();
            CheckCount(reader, streamDescriptorCount, 20);
            vertexDescriptor.StreamDescriptors = FillArrayWithEmpty(vertexDescriptor.StreamDescriptors, streamDescriptorCount);

            reader.BaseStream.Seek(8, SeekOrigin.Current); // null1/null2
            uint streamDescriptorOffset = reader.ReadUInt32();

            // Parse Stream Descriptors
            long back = reader.BaseStream.Position;
            reader.BaseStream.Position = (int)(rootPos + streamDescriptorOffset);
            for (var j = 0; j < streamDescriptorCount; j++)
            {
                Flver_StreamDescriptor streamDescriptor = vertexDescriptor.StreamDescriptors[j];
                // Of each 20-byte entry, the leading and trailing 4 bytes are skipped and the
                // three middle uints are kept.
                reader.BaseStream.Seek(4, SeekOrigin.Current); // index
                streamDescriptor.Offset = reader.ReadUInt32();
                streamDescriptor.DataType = reader.ReadUInt32();
                streamDescriptor.Semantic = reader.ReadUInt32();
                reader.BaseStream.Seek(4, SeekOrigin.Current); // index
            }

            reader.BaseStream.Position = back;
        }
    }
    /// <summary>
    /// Each parameter record has two string references, value first and name second, followed by
    /// 0x18 skipped bytes. UpdateMaterials later keys parameters by Name.
    /// </summary>
    private static void ParseMaterialParameters(Flver ret, uint materialParameterCount, BinaryReader reader, long rootPos)
    {
        for (var i = 0; i < materialParameterCount; i++)
        {
            Flver_MaterialParameter matParam = ret.MaterialParameters[i];
            matParam.Value = reader.ReadWStrFromAddress(rootPos);
            matParam.Name = reader.ReadWStrFromAddress(rootPos);
            reader.BaseStream.Seek(0x18, SeekOrigin.Current); // null[3]
        }
    }
    /// <summary>
    /// Reads each faceset's indices as unsigned 16-bit values widened to int. The position saved on
    /// entry is restored at the end, so the next step starts where the parameter table ended.
    /// </summary>
    private static void ParseFaces(Flver ret, BinaryReader reader, long rootPos)
    {
        long back = reader.BaseStream.Position;
        foreach (Flver_Mesh mesh in ret.Meshes)
        {
            foreach (Flver_Faceset faceset in mesh.Facesets)
            {
                // Two bytes per index, matching ReadUInt16.
                CheckCount(reader, faceset.IndexCount, 2);
                faceset.Indices = new int[faceset.IndexCount];
                reader.BaseStream.Position = (int)(rootPos + faceset.IndexBufferOffset);
                for (int j = 0; j < faceset.IndexCount; j++)
                {
                    faceset.Indices[j] = reader.ReadUInt16();
                }
            }
        }
        reader.BaseStream.Position = back;
    }

    /// <summary>
    /// Copies each material's slice of MaterialParameters into its Parameters dictionary. For
    /// example, start 4 with count 3 takes entries 4, 5 and 6 and needs at least 7 entries. If a
    /// name appears twice in one slice, the later entry wins because the indexer overwrites.
    /// </summary>
    private static void UpdateMaterials(Flver ret)
    {
        foreach (Flver_Material mat in ret.Materials)
        {
            // long arithmetic keeps two large uints from wrapping around and passing the check.
            if ((long)mat.ParameterStartIndex + mat.ParameterCount > ret.MaterialParameters.Length)
                throw new IOException("Material parameter range out of bounds");
            for (var matParamI = 0; matParamI < mat.ParameterCount; matParamI++)
            {
                Flver_MaterialParameter param = ret.MaterialParameters[mat.ParameterStartIndex + matParamI];
                mat.Parameters[param.Name] = param;
            }
        }
    }

    /// <summary>
    /// Bounds-checks both indices and throws IOException if either is out of range. It then links
    /// the mesh to its material and vertex descriptor and caches texture names, which stay null
    /// when the parameter is missing or empty.
    /// </summary>
    private static void UpdateMeshes(Flver ret)
    {
        foreach (Flver_Mesh mesh in ret.Meshes)
        {
            if (mesh.MaterialIndex >= ret.Materials.Length)
                throw new IOException("Material index out of bounds");
            if (mesh.VertexDescriptorIndex >= ret.VertexDescriptors.Length)
                throw new IOException("Vertex descriptor index out of bounds");
            Flver_Material mat = ret.Materials[mesh.MaterialIndex];
            mesh.Material = mat;
            mesh.Diffuse1TexName = mat.GetTextureFilename("g_Diffuse");
            mesh.Diffuse2TexName = mat.GetTextureFilename("g_Diffuse_2");
            mesh.DiffuseDetailTexName = mat.GetTextureFilename("g_DetailDiffuse");
            mesh.Bumpmap1TexName = mat.GetTextureFilename("g_Bumpmap");
            mesh.Bumpmap2TexName = mat.GetTextureFilename("g_Bumpmap_2");
            mesh.BumpmapDetailTexName = mat.GetTextureFilename("g_DetailBumpmap");
            mesh.SpecularTexName = mat.GetTextureFilename("g_Specular");
            mesh.LightmapTexName = mat.GetTextureFilename("g_Lightmap");
            mesh.VertexDescriptor = ret.VertexDescriptors[mesh.VertexDescriptorIndex];
        }
    }
}

/// <summary>
/// Maps stream semantics to byte offsets within a vertex. Each getter returns the Offset of the
/// first stream descriptor with the matching Semantic (and DataType, for UVs), or -1 when none
/// matches.
/// </summary>
public class Flver_VertexDescriptor
{
    private const int SDT_Position = 0;
    private const int SDT_BoneWeight = 1;
    private const int SDT_BoneIndex = 2;
    private const int SDT_Normal = 3;
    private const int SDT_UVCoords = 5;
    private const int SDT_BiTangent = 6;
    private const int SDT_Color = 0x0A;

    private const int FUT_Single = 21;
    private const int FUT_Double = 22;

    public Flver_StreamDescriptor[] StreamDescriptors;

    /// <summary>
    /// Bit flags, so Single and Double combine with |, and Both equals Single | Double.
    /// </summary>
    [Flags]
    internal enum DescriptorType
    {
        None = 0,
        Single = 1, // bit0 -> FUT_Single
        Double = 2, // bit1 -> FUT_Double
        Both = 3    // bit0 + bit1 -> Single&&double
    };
    /// <summary>
    /// Scans once per UV data type, setting a bit if at least one match exists. A descriptor with
    /// UV streams of both types yields Both (3); one with neither yields None (0).
    /// </summary>
    internal DescriptorType GetUVDescriptorTypes()
    {
        DescriptorType ret = DescriptorType.None;
        for (int i = 0; i < StreamDescriptors.Length; i++)
        {
            Flver_StreamDescriptor sd = StreamDescriptors[i];
            if (sd.Semantic == SDT_UVCoords && sd.DataType == FUT_Single)
            {
                ret |= DescriptorType.Single;
                break;
            }
        }
        for (int i = 0; i < StreamDescriptors.Length; i++)
        {
            Flver_StreamDescriptor sd = StreamDescriptors[i];
            if (sd.Semantic == SDT_UVCoords && sd.DataType == FUT_Double)
            {
                ret |= DescriptorType.Double;
                break;
            }
        }
        return ret;
    }

    public int GetPositionOffset()
    {
        int ret = -1;
        foreach (Flver_StreamDescriptor sd in StreamDescriptors)
        {
            if (sd.Semantic == SDT_Position)
            {
                ret = (int)sd.Offset;
                break;
            }
        }
        return ret;
    }

    public int GetBoneIndexOffset()
    {
        int ret = -1;
        foreach (Flver_StreamDescriptor sd in StreamDescriptors)
        {
            if (sd.Semantic == SDT_BoneIndex)
            {
                ret = (int)sd.Offset;
                break;
            }
        }
        return ret;
    }

    public int GetBoneWeightOffset()
    {
        int ret = -1;
        foreach (Flver_StreamDescriptor sd in StreamDescriptors)
        {
            if (sd.Semantic == SDT_BoneWeight)
            {
                ret = (int)sd.Offset;
                break;
            }
        }
        return ret;
    }

    public int GetNormalOffset()
    {
        int ret = -1;
        foreach (Flver_StreamDescriptor sd in StreamDescriptors)
        {
            if (sd.Semantic == SDT_Normal)
            {
                ret = (int)sd.Offset;
                break;
            }
        }
        return ret;
    }

    /// <summary>
    /// The first UV stream of data type 21 is taken as the first UV set, and GetUv2Offset takes the
    /// first of type 22. Two UV streams of the same type therefore never produce two UV sets here.
    /// </summary>
    public int GetUv1Offset()
    {
        int ret = -1;
        foreach (Flver_StreamDescriptor sd in StreamDescriptors)
        {
            if (sd.Semantic == SDT_UVCoords && sd.DataType == FUT_Single)
            {
                ret = (int)sd.Offset;
                break;
            }
        }
        return ret;
    }

    public int GetUv2Offset()
    {
        int ret = -1;
        foreach (Flver_StreamDescriptor sd in StreamDescriptors)
        {
            if (sd.Semantic == SDT_UVCoords && sd.DataType == FUT_Double)
            {
                ret = (int)sd.Offset;
                break;
            }
        }
        return ret;
    }

    public int GetBiTangentOffset()
    {
        int ret = -1;
        foreach (Flver_StreamDescriptor sd in StreamDescriptors)
        {
            if (sd.Semantic == SDT_BiTangent)
            {
                ret = (int)sd.Offset;
                break;
            }
        }
        return ret;
    }

    public int GetColorOffset()
    {
        int ret = -1;
        foreach (Flver_StreamDescriptor sd in StreamDescriptors)
        {
            if (sd.Semantic == SDT_Color)
            {
                ret = (int)sd.Offset;
                break;
            }
        }
        return ret;
    }
}
public class Flver_StreamDescriptor
{
    public uint Offset;
    public uint DataType;
    public uint Semantic;
}
/// <summary>
/// The uint fields come from ParseMeshInfo and ParseVertexInfo. Material, VertexDescriptor and the
/// texture names are set by UpdateMeshes.
/// </summary>
public class Flver_Mesh
{
    public uint MaterialIndex;
    public Flver_Faceset[] Facesets;
    public uint VertexDescriptorIndex;
    public uint VertexSize;
    public uint VertexCount;
    public uint VertexBufferSize;
    public uint VertexBufferOffset;

    public Vector3[] VertexPositions;
    public Vector2[] VertexUV1s;
    public Vector2[] VertexUV2s;
    public Vector3[] VertexNormals;
    public Vector4[] VertexTangents;
    public Color32[] VertexColors;
    public BoneWeight[] VertexBoneWeights;
    public Flver_Material Material;

    public int[] UsedBoneIndices;
    public string Diffuse1TexName;
    public string Diffuse2TexName;
    public string DiffuseDetailTexName;
    public string Bumpmap1TexName;
    public string Bumpmap2TexName;
    public string BumpmapDetailTexName;
    public string SpecularTexName;
    public string LightmapTexName;
    public Flver_VertexDescriptor VertexDescriptor;
}
/// <summary>
/// IndexBufferOffset already includes the data offset and is added to the stream's root position
/// when Indices are read.
/// </summary>
public class Flver_Faceset
{
    public uint IndexCount;
    public uint IndexBufferOffset;

    public int[] Indices;
}
/// <summary>
/// Pairs a vertex's raw bytes with the descriptor whose offsets locate attributes in them. The
/// array reference is kept, not copied.
/// </summary>
public class Flver_Vertex
{
    private byte[] _data;
    private Flver_VertexDescriptor _descriptor;

    public Flver_Vertex(byte[] data, Flver_VertexDescriptor descriptor)
    {
        _data = data;
        _descriptor = descriptor;
    }
}
public class Flver_Material
{
    public string Name;
    public string MtdName;
    public uint ParameterCount;
    public uint ParameterStartIndex;
    public Dictionary<string, Flver_MaterialParameter> Parameters = new Dictionary<string, Flver_MaterialParameter>();

    /// <summary>
    /// Looks up a parameter by exact name and reduces its path to a bare file name. Backslashes
    /// become forward slashes first, so a value such as tex\rock.tga gives rock on any platform. A
    /// missing parameter and an empty value both return null.
    /// </summary>
    public string GetTextureFilename(string paramName)
    {
        Flver_MaterialParameter param;
        if (!Parameters.TryGetValue(paramName, out param))
            return null;
        return String.IsNullOrEmpty(param.Value) ? null : Path.GetFileNameWithoutExtension(param.Value.Replace('\\', '/'));
    }
}
public class Flver_MaterialParameter
{
    public string Value;
    public string Name;
}
public class Flver_Bone
{
    public string Name;
    public int ParentId;
    public Vector3 Translation;
    public Vector3 EulerRadians;
    public Vector3 Scale;
}
