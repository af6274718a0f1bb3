/*
 * Parses a material-definition stream into named constants and parameters, then turns those
 * constants plus a set of textures into a Unity material. FromFile opens the file and passes the
 * stream to FromStream. FromStream walks the layout using fixed skips, length-prefixed ASCII
 * strings read by ReadString, and 4-byte realignment done by ReadPaddedMarker. GetMaterial works
 * only on a parsed instance, because it scans Constants to choose a shader name and set shader
 * properties. A missing file gives null with a logged error, while a signature mismatch throws
 * IOException out through FromFile.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

public class Mtd
{
    /// <summary>
    /// Compared against the four bytes found 44 bytes in: 4 skipped, 4 read as size, then 36
    /// skipped.
    /// </summary>
    private static readonly byte[] Signature = new ASCIIEncoding().GetBytes("MTD ");
    public string OriginalFilename;
    /// <summary>
    /// Typed entries from the first table; each one's ValueType says which Value_ field holds its
    /// data.
    /// </summary>
    public Mtd_Parameter[] Constants;
    /// <summary>
    /// Entries from the second table carry only a Name; their value fields keep their defaults.
    /// </summary>
    public Mtd_Parameter[] Parameters;
    /// <summary>
    /// Only FileNotFoundException is turned into null; any other I/O error, or a signature
    /// mismatch, reaches the caller.
    /// </summary>
    public static Mtd FromFile(string filename)
    {
        Debug.Log(string.Format("Parsing {0}", filename));
        try
        {
            using (var file = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                return FromStream(file);
            }
        }
        catch (FileNotFoundException)
        {
            Debug.LogError(string.Format("Mtd: File not found: \"{0}\"", filename));
        }
        return null;
    }

    public static Mtd FromStream(Stream stream)
    {
        using (var wrappedStream = new NonClosingStreamWrapper(stream))
        using (var reader = new BinaryReader(wrappedStream))
        {
            var ret = new Mtd();

            // All seeks are relative to the current position, so the material may begin partway
            // through a larger stream.
            reader.BaseStream.Seek(4, SeekOrigin.Current);
            uint size = reader.ReadUInt32();
            reader.BaseStream.Seek(36, SeekOrigin.Current);

            byte[] signature = reader.ReadBytes(Signature.Length);
            for (int i = 0; i < signature.Length; i++)
                if (signature[i] != Signature[i]) throw new IOException("Invalid Signature for MTD File");

            reader.BaseStream.Seek(32, SeekOrigin.Current);
            ret.OriginalFilename = ReadString(reader);

            uint unk1Size = reader.ReadUInt32();
            // The length-prefixed block is skipped whole, and the reader is then realigned before
            // the constant table.
            reader.BaseStream.Seek(unk1Size, SeekOrigin.Current);
            ReadPaddedMarker(reader);

            reader.BaseStream.Seek(32, SeekOrigin.Current);
            // A count of zero gives an empty array, and the loop does not run.
            uint constCount = reader.ReadUInt32();
            ret.Constants = new Mtd_Parameter[constCount];
            for (int i = 0; i < constCount; i++)
            {
                // Every entry of this first table is tagged External; entries in the second table
                // are not.
                var parameter = new Mtd_Parameter {ParameterType = Mtd_ParameterType.External};
                ret.Constants[i] = parameter;

                reader.BaseStream.Seek(16, SeekOrigin.Current);
                ReadPaddedMarker(reader);

                parameter.Name = ReadString(reader);
                // The type name decides what is read as the value: one boolean, one int, or one to
                // four floats. An unrecognised type reads nothing and leaves ValueType at its
                // default.
                string type = ReadString(reader);
                reader.BaseStream.Seek(28, SeekOrigin.Current);

                switch (type)
                {
                    case "bool":
                        parameter.ValueType = Mtd_ParameterValueType.Bool;
                        parameter.Value_Bool = reader.ReadBoolean();
                        break;
                    case "int":
                        parameter.ValueType = Mtd_ParameterValueType.Int;
                        parameter.Value_Int = reader.ReadInt32();
                        break;
                    case "float":
                        parameter.ValueType = Mtd_ParameterValueType.Float;
                        parameter.Value_Float = reader.ReadFloat();
                        break;
                    case "float2":
                        parameter.ValueType = Mtd_ParameterValueType.Float2;
                        parameter.Value_Float2 = new float[2];
                        parameter.Value_Float2[0] = reader.ReadFloat();
                        parameter.Value_Float2[1] = reader.ReadFloat();
                        break;
                    case "float3":
                        parameter.ValueType = Mtd_ParameterValueType.Float3;
                        parameter.Value_Float3 = new float[3];
                        parameter.Value_Float3[0] = reader.ReadFloat();
                        parameter.Value_Float3[1] = reader.ReadFloat();
                        parameter.Value_Float3[2] = reader.ReadFloat();
                        break;
                    case "float4":
                        parameter.ValueType = Mtd_ParameterValueType.Float4;
                        parameter.Value_Float4 = new float[4];
                        parameter.Value_Float4[0] = reader.ReadFloat();
                        parameter.Value_Float4[1] = reader.ReadFloat();
                        parameter.Value_Float4[2] = reader.ReadFloat();
                        parameter.Value_Float4[3] = reader.ReadFloat();
                        break;
                }

                // Realigns after the value. For example, a bool read at 100 leaves the reader at
                // 101; the marker skip moves it to 102, and padding takes it to 104.
                ReadPaddedMarker(reader);
                reader.BaseStream.Seek(4, SeekOrigin.Current);
            }

            reader.BaseStream.Seek(4, SeekOrigin.Current);
            // Second table. Its count is read after a 4-byte skip that follows the last constant.
            uint paramCount = reader.ReadUInt32();
            ret.Parameters = new Mtd_Parameter[paramCount];
            for (int i = 0; i < paramCount; i++)
            {
                var parameter = new Mtd_Parameter();
                ret.Parameters[i] = parameter;

                reader.BaseStream.Seek(16, SeekOrigin.Current);
                ReadPaddedMarker(reader);

                parameter.Name = ReadString(reader);
                reader.BaseStream.Seek(4, SeekOrigin.Current);

                ReadPaddedMarker(reader);
                reader.BaseStream.Seek(4, SeekOrigin.Current);
            }

            reader.BaseStream.Seek(24, SeekOrigin.Current);
            return ret;
        }
    }

    /// <summary>
    /// Reads a 32-bit length, that many ASCII bytes, then realigns. For example, length 5 at 100
    /// reads bytes 104 to 108, leaving 109; the marker moves to 110, then pads to 112.
    /// </summary>
    private static string ReadString(BinaryReader reader)
    {
        uint length = reader.ReadUInt32();
        byte[] bytes = reader.ReadBytes((int)length);
        ReadPaddedMarker(reader);
        return Encoding.ASCII.GetString(bytes);
    }

    //Align reader to the next 4 byte boundary
    private static void ReadPaddedMarker(BinaryReader reader)
    {
        // One byte is always skipped first, so an aligned position still moves a full 4: 12 goes
        // to 13, then 16. Position 15 goes to 16 and stops there.
        reader.BaseStream.Seek(1, SeekOrigin.Current);
        long remainder = reader.BaseStream.Position % 4;
        if (remainder != 0) 
            reader.BaseStream.Seek(4 - remainder, SeekOrigin.Current);
    }

    /// <summary>
    /// Throws InvalidOperationException when all five textures are null. Otherwise it names the
    /// shader from the blend mode and which textures exist; for example, blend mode 1 with only
    /// diffuse and normal gives DarkSouls/Cutout/Phn_Dif___Bmp______Csd.
    /// </summary>
    public Material GetMaterial(Texture2D diffuse, Texture2D normal, Texture2D normalDetail, Texture2D specular,
                                Texture2D light)
    {
        if (diffuse == null && normal == null && normalDetail == null && specular == null && light == null)
        {
            throw new InvalidOperationException("No textures provided to create a material from!");
        }

        var shaderNameBuilder = new StringBuilder();
        shaderNameBuilder.Append("DarkSouls/");

        bool waterFlag = false;
        bool snowFlag = false;

        Mtd_Parameter blendModeP = null, detailBumpUVScaleP = null, detailBumpPowerP = null, specPowerP = null;
        // If a name repeats, the later entry wins. The water and snow flags depend only on the
        // constant being present, not on its value.
        foreach (Mtd_Parameter p in Constants)
        {
            switch (p.Name)
            {
                case "g_BlendMode":
                    blendModeP = p;
                    break;
                case "g_DetailBump_UVScale":
                    detailBumpUVScaleP = p;
                    break;
                case "g_DetailBump_BumpPower":
                    detailBumpPowerP = p;
                    break;
                case "g_SpecularPower":
                    specPowerP = p;
                    break;
                case "g_WaterColor":
                    waterFlag = true;
                    break;
                case "g_SnowColor":
                    snowFlag = true;
                    break;
            }
        }
        // A missing g_BlendMode adds no folder, the same as value 0.
        if (blendModeP != null)
        {
            if (blendModeP.Value_Int == 1)
            {
                shaderNameBuilder.Append("Cutout/");
            }
            else if (blendModeP.Value_Int == 2)
            {
                shaderNameBuilder.Append("Alpha/");
            }
            else if (blendModeP.Value_Int == 3)
            {
                // Mode 3 adds a folder only for snow or water, and snow wins when both flags are
                // set.
                if (snowFlag)
                    shaderNameBuilder.Append("Snow/");
                else if (waterFlag)
                    shaderNameBuilder.Append("Water/");
            }
            else if (blendModeP.Value_Int == 32)
            {
                Debug.LogWarning("Unimplemented g_BlendMode \"32\" (SkyBoxes?)");
            }
            else if (blendModeP.Value_Int == 36)
            {
                Debug.LogWarning("Unimplemented g_BlendMode \"36\" (GodRays?)");
            }
            else if (blendModeP.Value_Int == 4)
            {
                shaderNameBuilder.Append("Ghost/");
            }
            else if (blendModeP.Value_Int != 0) //Don't need value 0 in our shader
            {
                Debug.LogWarning(string.Format("Unknown g_BlendMode \"{0}\" value in .MTD file", blendModeP.Value_Int));
            }
        }

        shaderNameBuilder.Append("Phn_");
        shaderNameBuilder.Append((diffuse == null ? "___" : "Dif"));
        shaderNameBuilder.Append((specular == null ? "___" : "Spc"));
        shaderNameBuilder.Append((normal == null ? "___" : "Bmp"));
        // The detail slot is always blank, so a normalDetail texture never changes which shader is
        // found; it only sets _BumpDetail below.
        shaderNameBuilder.Append("___"); //normalDetail
        shaderNameBuilder.Append((light == null ? "___" : "Lit"));
        shaderNameBuilder.Append("Csd");
        string shaderName = shaderNameBuilder.ToString();

        // Only two water names are accepted. A water flag with any blend mode other than 3 lacks
        // the Water/ folder and is logged here.
        if (waterFlag && shaderName != "DarkSouls/Water/Phn_______Bmp______Csd" &&
            shaderName != "DarkSouls/Water/Phn_Dif___Bmp___LitCsd")
        {
            Debug.LogError(string.Format("Unknown Water Shader Requested: {0}", shaderName));
        }
        if (snowFlag && shaderName != "DarkSouls/Snow/Phn_Dif___Bmp______Csd" &&
            shaderName != "DarkSouls/Snow/Phn_Dif___Bmp___LitCsd")
        {
            Debug.LogError(string.Format("Unknown Snow Shader Requested: {0}", shaderName));
        }

        var mat = new Material(Shader.Find(shaderName));
        // Water materials ignore every supplied texture and receive only the bump map loaded from
        // Resources.
        if (waterFlag)
        {
            mat.SetTexture("_BumpMap", (Texture2D)Resources.Load("Textures/smallWavesMap"));
        }
        else
        {
            if (diffuse != null) 
                mat.SetTexture("_MainTex", diffuse);

            if (normal != null)
                mat.SetTexture("_BumpMap", normal);

            if (normalDetail != null)
            {
                 mat.SetTexture("_BumpDetail", normalDetail);

                if (detailBumpUVScaleP != null)
                {
                    // Reads Value_Float2, so this constant must have been parsed as float2 for the
                    // array to exist.
                    var scale = new Vector2(detailBumpUVScaleP.Value_Float2[0], detailBumpUVScaleP.Value_Float2[1]);
                    mat.SetVector("_BumpDetail_UVScale", scale);
                }
                if (detailBumpPowerP != null)
                {
                     mat.SetFloat("_BumpDetail_Power", detailBumpPowerP.Value_Float);
                }
            }
            else if (normal != null) //Use the normal map, tiled, with a reduced power
            {
                // With no detail texture, the main normal map doubles as the detail map at unit
                // scale and power 1.
                mat.SetTexture("_BumpDetail", normal);
                mat.SetVector("_BumpDetail_UVScale", Vector4.one);
                mat.SetFloat("_BumpDetail_Power", 1);
            }

            if (specular != null)
            {
                mat.SetTexture("_SpecMap", specular);
                if (specPowerP != null)
                {
                    mat.SetFloat("_SpecPower", specPowerP.Value_Float);
                }
            }
            if (light != null)
            {
                mat.SetTexture("_LightMap", light);
            }
        }

        if (snowFlag && waterFlag)
        {
            Debug.LogWarning(string.Format("WaterFlag and SnowFlag in same material: {0}", shaderName));
        }

        return mat;
    }
}
