/*
 * Copies up to length bytes from src to dest in buffer-sized chunks.
 */
using System;
using System.IO;

internal static class StreamExtensions
{
    public static void CopyStreamTo(this Stream src, Stream dest, long length, int bufferSize = 40000)
    {
        var lengthLeft = length;
        // Enforce C#'s defined behavior for exact portion returned from Stream.Read/Write
        var buf = new byte[bufferSize];
        while (lengthLeft > 0)
        {
            var readIn = (int) Math.Min(lengthLeft, buf.Length);
            var actualRead = src.Read(buf, 0, readIn);
            // A zero read ends the copy, so fewer than length bytes are written when src runs out,
            // and the final Write then writes nothing.
            if (actualRead > 0)
                lengthLeft -= actualRead;
            else
                lengthLeft = 0;
            dest.Write(buf, 0, actualRead);
        }
    }
}
