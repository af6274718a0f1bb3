/*
 * A Stream that passes every read, write, seek, flush and length call to an inner stream. It does
 * not override Dispose or Close, so disposing it, or a reader built on it, leaves the inner stream
 * open for further use.
 */
using System.IO;

/// <summary>
/// Passes every call to the wrapped stream, but leaves it open when the wrapper is disposed.
/// </summary>
public class NonClosingStreamWrapper : Stream
{
    private readonly Stream _stream;

    public NonClosingStreamWrapper(Stream stream)
    {
        // The wrapper does not own the stream it is given.
        _stream = stream;
    }

    public override bool CanRead { get { return _stream.CanRead; } }
    public override bool CanSeek { get { return _stream.CanSeek; } }
    public override bool CanWrite { get { return _stream.CanWrite; } }
    public override long Length { get { return _stream.Length; } }

    public override long Position
    {
        get { return _stream.Position; }
        set { _stream.Position = value; }
    }

    public override void Flush()
    {
        _stream.Flush();
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        return _stream.Read(buffer, offset, count);
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
        return _stream.Seek(offset, origin);
    }

    public override void SetLength(long value)
    {
        _stream.SetLength(value);
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        _stream.Write(buffer, offset, count);
    }
}
