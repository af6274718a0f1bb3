/*
 * Deflates a byte array into a zlib stream in memory and puts a fixed header in front that records
 * the original and compressed sizes.
 */
using System.IO;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace Tests.Writers;

/// <summary>DCX: a 0x4C-byte header (sizes big-endian at 0x1C and 0x20), then zlib data.</summary>
public static class DcxWriter
{
    public static byte[] Compress(byte[] data)
    {
        var z = new MemoryStream();
        // IsStreamOwner false lets disposal finish the deflate data without closing z, so z.Length
        // and z.ToArray still work afterwards.
        using (var d = new DeflaterOutputStream(z) { IsStreamOwner = false })
            d.Write(data, 0, data.Length);

        var b = new Blob();
        b.W.Write(Blob.Ascii("DCX\0"));
        b.W.Write(new byte[0x14]);
        b.W.Write(Blob.Ascii("DCS\0"));
        BigEndian(b, data.Length);
        BigEndian(b, (int)z.Length);
        b.W.Write(Blob.Ascii("DCP\0DFLT"));
        b.W.Write(new byte[0x18]);
        b.W.Write(Blob.Ascii("DCA\0"));
        BigEndian(b, 8);
        b.W.Write(z.ToArray());
        return b.Bytes();
    }

    /// <summary>
    /// Most significant byte first, so 0x12345678 writes 12 34 56 78.
    /// </summary>
    static void BigEndian(Blob b, int v)
    {
        b.W.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v });
    }
}
