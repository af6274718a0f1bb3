using System.Collections.Generic;

namespace Tests.Writers;

/// <summary>
/// A texture archive split in two: the BHF3 header (names and offsets) and the BDF3 data it
/// points into. Give a file a ".dcx" name and DcxWriter.Compress bytes to store it compressed.
/// </summary>
public static class Bhf3Writer
{
    public static (byte[] bhd, byte[] bdt) Write(IEnumerable<(string name, byte[] bytes)> files)
    {
        var bdt = new Blob();
        bdt.W.Write(Blob.Ascii("BDF307D7R6\0\0"));
        bdt.W.Write(0);

        var bhd = new Blob();
        var list = new List<(string name, byte[] bytes)>(files);
        bhd.W.Write(Blob.Ascii("BHF307D7R6\0\0"));
        bhd.W.Write(0x54);
        bhd.W.Write(list.Count);
        bhd.W.Write(new byte[12]);
        foreach (var (name, bytes) in list)
        {
            bhd.W.Write(0x40);
            bhd.W.Write(bytes.Length);
            bhd.W.Write((int)bdt.Pos);
            bhd.W.Write(bytes.Length);
            bhd.Ptr(Blob.Str(name));
            bhd.W.Write(0);
            bdt.W.Write(bytes);
            bdt.Align(16);
        }
        return (bhd.Bytes(), bdt.Bytes());
    }
}
