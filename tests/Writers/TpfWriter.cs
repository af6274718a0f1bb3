using System.Collections.Generic;

namespace Tests.Writers;

/// <summary>A texture pack of (name, DDS bytes); DdsWriter makes the DDS.</summary>
public static class TpfWriter
{
    public static byte[] Write(IEnumerable<(string name, byte[] dds)> textures)
    {
        var list = new List<(string name, byte[] dds)>(textures);
        var b = new Blob();
        b.W.Write(Blob.Ascii("TPF\0"));
        b.W.Write(0); // data size, unread
        b.W.Write(list.Count);
        b.W.Write(0x20300);
        foreach (var (name, dds) in list)
        {
            b.Ptr(dds);
            b.W.Write(dds.Length);
            b.W.Write(0); // format id, padding
            b.Ptr(Blob.Str(name));
            b.W.Write(0);
        }
        return b.Bytes();
    }
}

/// <summary>A DDS of "DXT1" (8-byte blocks), "DXT3" or "DXT5" (16-byte blocks), or with no fourcc of pixels
/// bits wide whose channels the R, G, B, A masks pick; blocks hold every level, the largest first.</summary>
public static class DdsWriter
{
    public static byte[] Write(string fourcc, int width, int height, byte[] blocks, int mips = 1, int bits = 0, params uint[] masks)
    {
        var b = new Blob();
        b.W.Write(Blob.Ascii("DDS "));
        b.W.Write(124);
        b.W.Write(0x81007); // caps, height, width, pixel format, linear size
        b.W.Write(height);
        b.W.Write(width);
        b.W.Write(blocks.Length);
        b.W.Write(0); // depth
        b.W.Write(mips); // mip levels
        b.W.Write(new byte[44]);
        b.W.Write(32);
        b.W.Write(fourcc != null ? 4 : 0x40); // fourcc flag, or RGB
        b.W.Write(fourcc != null ? Blob.Ascii(fourcc) : new byte[4]);
        b.W.Write(bits);
        for (int i = 0; i < 4; i++)
            b.W.Write(i < masks.Length ? masks[i] : 0u);
        b.W.Write(0x1000); // caps
        b.W.Write(new byte[16]);
        b.W.Write(blocks);
        return b.Bytes();
    }

    /// <summary>One RGB565 colour all over (DXT5 with alpha 255).</summary>
    public static byte[] Solid(string fourcc, int width, int height, ushort rgb565)
    {
        var block = new Blob();
        if (fourcc == "DXT5")
            block.W.Write(new byte[] { 255, 255, 0, 0, 0, 0, 0, 0 });
        block.W.Write(rgb565);
        block.W.Write(rgb565);
        block.W.Write(0);
        byte[] one = block.Bytes();
        var all = new Blob();
        for (int i = 0; i < ((width + 3) / 4) * ((height + 3) / 4); i++)
            all.W.Write(one);
        return Write(fourcc, width, height, all.Bytes());
    }
}
