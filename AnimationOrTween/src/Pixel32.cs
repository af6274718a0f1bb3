using System;

/// <summary>
/// One RGBA pixel of 8 bits a channel, as the DXT compressor reads it.
/// </summary>
public struct Pixel32
{
    public byte R, G, B, A;

    /// <summary>
    /// Channels from 0..1 floats, clamped and rounded to bytes.
    /// </summary>
    public Pixel32(float r, float g, float b, float a)
    {
        R = ToByte(r);
        G = ToByte(g);
        B = ToByte(b);
        A = ToByte(a);
    }

    private static byte ToByte(float f)
    {
        return (byte)Math.Round(Math.Min(1f, Math.Max(0f, f)) * 255f);
    }

    /// <summary>
    /// 0 is R, 1 G, 2 B and 3 A.
    /// </summary>
    public byte this[int index]
    {
        get { return index == 0 ? R : index == 1 ? G : index == 2 ? B : A; }
    }

    public int AsInt()
    {
        return R | (G << 8) | (B << 16) | (A << 24);
    }
}
