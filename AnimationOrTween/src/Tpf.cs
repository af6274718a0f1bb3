/*
 * Indexes a texture pack by name from a stream and decodes each texture from its DDS bytes only
 * when it is first asked for. FromStream checks the signature, reads the count and passes control
 * to ParseTextures. ParseTextures reads each record, jumps to its data using an offset from the
 * pack's first byte, copies the bytes, and returns to the record table. TryGetTexture looks
 * textures up by name, and Tpf_Entry keeps the decoded Texture2D.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class Tpf //'TexturePackFile'
{
    /// <summary>
    /// Four bytes, the last one a zero byte.
    /// </summary>
    private static readonly byte[] Signature = new ASCIIEncoding().GetBytes("TPF\x0");

    private readonly Dictionary<string, Tpf_Entry> Textures = new Dictionary<string, Tpf_Entry>();

    public int TextureCount
    {
        get { return Textures.Count; }
    }

    /// <summary>
    /// An exact key match wins. Failing that, a linear scan returns the first key that is equal
    /// ignoring case, in enumeration order, and logs a warning.
    /// </summary>
    public bool TryGetTexture(string textureName, out Texture2D texture)
    {
        if (Textures.ContainsKey(textureName))
        {
            texture = Textures[textureName].Texture;
            return true;
        }
        else
        {
            string lowerName = textureName.ToLower();
            foreach (var pair in Textures)
            {
                if (pair.Key.ToLower() == lowerName)
                {
                    Debug.LogWarning(string.Format("Texture {0} requested, but case is different from found texture {1}", textureName, pair.Key));
                    texture = pair.Value.Texture;
                    return true;
                }
            }
            texture = null;
            return false;
        }
    }
    public static Tpf FromFile(string filename)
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
            Debug.LogError(string.Format("Tpf: File not found: \"{0}\"", filename));
        }
        return null;
    }
    public static Tpf FromStream(Stream stream)
    {
        using (var wrappedStream = new NonClosingStreamWrapper(stream))
        using (var reader = new BinaryReader(wrappedStream))
        {
            // Read before the signature, so it marks the pack's first byte, which is the base for
            // every data offset.
            long startPos = stream.Position;

            var ret = new Tpf();
            byte[] signature = reader.ReadBytes(Signature.Length);
            for (int i = 0; i < signature.Length; i++)
                if (signature[i] != Signature[i]) throw new IOException("Invalid Signature for TPF File");

            int dataSize = reader.ReadInt32();
            int textureCount = reader.ReadInt32();
            reader.BaseStream.Seek(4, SeekOrigin.Current);

            ParseTextures(ret, textureCount, reader, startPos);
            return ret;
        }
    }

    private static void ParseTextures(Tpf ret, int textureCount, BinaryReader reader, long startPos)
    {
        for (int i = 0; i < textureCount; i++)
        {
            uint dataOffset = reader.ReadUInt32();
            int dataSize = reader.ReadInt32();
            ushort directXId = reader.ReadUInt16();

            // The DDS fourcc picks the decoder; RGBA keeps the texture's true colours.
            var pixelFormat = Dds.PixelFormat.RGBA;

            reader.BaseStream.Seek(2, SeekOrigin.Current);

            string name = reader.ReadStrFromAddress(startPos);
            reader.BaseStream.Seek(4, SeekOrigin.Current);

            // The record cursor is saved and restored around the data read, so the next record
            // follows directly.
            long position = reader.BaseStream.Position;
            reader.BaseStream.Position = startPos + dataOffset;

            byte[] DdsData = reader.ReadBytes(dataSize);

            reader.BaseStream.Position = position;

            var entry = new Tpf_Entry(name, DdsData, pixelFormat);
            // Dictionary.Add throws ArgumentException when two textures share a name, which ends
            // the whole parse.
            ret.Textures.Add(name, entry);
        }
    }
}

public class Tpf_Entry
{
    public string Name;
    private byte[] _bytes;
    private Texture2D _texture;
    internal Tpf_Entry(string name, byte[] bytes, Dds.PixelFormat pixelFormat)
    {
        Name = name;
        _bytes = bytes;
        PixelFormat = pixelFormat;
    }

    /// <summary>
    /// The first access decodes the stored bytes and then drops them; later accesses return the
    /// cached texture.
    /// </summary>
    public Texture2D Texture
    {
        get
        {
            if (_texture == null)
            {
                using (var stream = new System.IO.MemoryStream(_bytes))
                {
                    _texture = Dds.ParseStream(stream, PixelFormat).Texture;
                    _bytes = null;
                }
            }
            return _texture;
        }
    }

    public Dds.PixelFormat PixelFormat { get; private set; }
}
