// Stand-in for the NAudio.Lame package (LAME MP3 encoder): no served package encodes MP3 here, so
// this writer keeps the audio it is given uncompressed, in a WAV container, through NAudio's
// WaveFileWriter. Only the members the project calls exist.
using System.IO;
using NAudio.Wave;

namespace NAudio.Lame
{
    /// <summary>Encoder presets; the stand-in writes the same uncompressed audio for each.</summary>
    public enum LAMEPreset
    {
        ABR_96,
        STANDARD
    }

    /// <summary>ID3 tag data for the file header; the stand-in writes no tags.</summary>
    public class ID3TagData
    {
    }

    public class LameMP3FileWriter : Stream
    {
        readonly WaveFileWriter writer;

        public LameMP3FileWriter(Stream outStream, WaveFormat format, LAMEPreset preset, ID3TagData id3 = null)
        {
            // The caller keeps its stream: disposing the writer finishes the header but leaves it open.
            writer = new WaveFileWriter(new NAudio.Utils.IgnoreDisposeStream(outStream), format);
        }

        public LameMP3FileWriter(string outFileName, WaveFormat format, LAMEPreset preset, ID3TagData id3 = null)
        {
            writer = new WaveFileWriter(outFileName, format);
        }

        public override void Write(byte[] buffer, int offset, int count) => writer.Write(buffer, offset, count);
        public override void Flush() => writer.Flush();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                writer.Dispose();
            base.Dispose(disposing);
        }

        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => writer.Length;
        public override long Position { get => writer.Position; set => throw new System.NotSupportedException(); }
        public override int Read(byte[] buffer, int offset, int count) => throw new System.NotSupportedException();
        public override long Seek(long offset, SeekOrigin origin) => throw new System.NotSupportedException();
        public override void SetLength(long value) => throw new System.NotSupportedException();
    }
}
