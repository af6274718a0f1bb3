using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Tests.Writers;

/// <summary>
/// Little-endian bytes under construction. Ptr writes an int offset now and the data it points
/// at later, at the end, on Flush (data written there may add pointers of its own).
/// </summary>
public class Blob
{
    static Blob() => Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

    public readonly MemoryStream S = new MemoryStream();
    public readonly BinaryWriter W;
    readonly List<(long at, long rel, Action body)> _late = new();

    public Blob() => W = new BinaryWriter(S);

    public long Pos => S.Position;

    public void Ptr(byte[] data, long rel = 0) => Ptr(() => W.Write(data), rel);

    /// <summary>An int at Pos holding (where body will be written) - rel.</summary>
    public void Ptr(Action body, long rel = 0)
    {
        _late.Add((Pos, rel, body));
        W.Write(0);
    }

    public void Flush()
    {
        for (int i = 0; i < _late.Count; i++)
        {
            var (at, rel, body) = _late[i];
            long here = S.Length;
            Patch(at, (int)(here - rel));
            body();
        }
        _late.Clear();
    }

    public void Patch(long at, int value)
    {
        long back = S.Length;
        S.Position = at;
        W.Write(value);
        S.Position = back;
    }

    public void Align(int n)
    {
        while (S.Length % n != 0) W.Write((byte)0);
    }

    public void Vec(float x, float y, float z)
    {
        W.Write(x); W.Write(y); W.Write(z);
    }

    public byte[] Bytes()
    {
        Flush();
        return S.ToArray();
    }

    public static byte[] Ascii(string s) => Encoding.ASCII.GetBytes(s);
    public static byte[] Str(string s) => Encoding.ASCII.GetBytes(s + "\0");
    public static byte[] WStr(string s) => Encoding.Unicode.GetBytes(s + "\0");
    public static byte[] SjStr(string s) => Encoding.GetEncoding("shift_jis").GetBytes(s + "\0");
}
