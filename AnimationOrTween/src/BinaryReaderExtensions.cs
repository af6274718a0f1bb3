/*
 * Reads little-endian values from a BinaryReader. The string reads take an int offset from the
 * current position, jump to basePos plus that offset, read up to a zero unit, and return the
 * stream to just after the offset. The same helper serves ASCII, UTF-16 and Shift-JIS.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public static class BinaryReaderExtensions
{
    /// <summary>
    /// Registers the code-page provider before any method here runs, so Encoding.GetEncoding can
    /// find shift_jis on runtimes that don't include it by default.
    /// </summary>
    static BinaryReaderExtensions()
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
    }

    public static string ReadStrFromAddress(this BinaryReader reader, long basePos)
    {
        return ReadFromAddress(reader, basePos, Encoding.ASCII, 1);
    }

    public static string ReadWStrFromAddress(this BinaryReader reader, long basePos)
    {
        return ReadFromAddress(reader, basePos, Encoding.Unicode, 2);
    }

    public static string ReadShiftJisStrFromAddress(this BinaryReader reader, long basePos)
    {
        return ReadFromAddress(reader, basePos, Encoding.GetEncoding("shift_jis"), 1);
    }

    // Reads an int offset, then the zero-ended string at basePos + offset; the reader is left after the int.
    private static string ReadFromAddress(BinaryReader reader, long basePos, Encoding encoding, int charSize)
    {
        int offset = reader.ReadInt32();
        long back = reader.BaseStream.Position;
        reader.BaseStream.Position = basePos + offset;

        var bytes = new List<byte>();
        while (true)
        {
            byte[] c = reader.ReadBytes(charSize);
            // Reading stops on a short read at the end of the stream or on an all-zero unit. For
            // UTF-16 a unit ends the string only when its first and last bytes are both zero.
            if (c.Length < charSize || (c[0] == 0 && c[charSize - 1] == 0))
                break;
            bytes.AddRange(c);
        }

        reader.BaseStream.Position = back;
        return encoding.GetString(bytes.ToArray());
    }

    public static Vector3 ReadVector3(this BinaryReader reader)
    {
        float x = reader.ReadSingle();
        float y = reader.ReadSingle();
        float z = reader.ReadSingle();
        return new Vector3(x, y, z);
    }

    public static float ReadFloat(this BinaryReader reader)
    {
        return reader.ReadSingle();
    }
}
