// Stand-in for the Flash player control (the ActiveX renderer of SWF and FLV movies) that
// FlashCanvas hosts; the renderer is not rebuilt here. The control reads a movie's length from
// its file header (SWF: frame count and frame rate; FLV: the onMetaData duration), shows a blank
// frame, runs a real-time clock over that length with pause, resume and stop, and reports
// completion when the clock reaches the end.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Windows.Forms;

namespace FlashPlayer
{
    /// <summary>The kind of movie file, told by its signature.</summary>
    public enum MovieFormat { Swf, Flv }

    /// <summary>
    /// Plays one movie at a time: LoadMovie reads its header, Play starts the clock, and
    /// PlayComplete fires once the movie's length has elapsed in real time (paused time excluded).
    /// </summary>
    [System.ComponentModel.DesignerCategory("code")]
    public class FlashPlayerControl : Control
    {
        private readonly Timer _timer = new Timer();
        private readonly Stopwatch _clock = new Stopwatch();
        private bool _playing;
        private bool _paused;

        /// <summary>Raised on the control's thread when a playing movie reaches its end.</summary>
        public event EventHandler PlayComplete;

        public FlashPlayerControl()
        {
            DoubleBuffered = true;
            _timer.Tick += Timer_Tick;
            MetaData = new Dictionary<string, object>();
        }

        public MovieFormat Format { get; private set; }
        public string MoviePath { get; private set; }
        /// <summary>Frame count of a SWF (0 for an FLV).</summary>
        public int TotalFrames { get; private set; }
        /// <summary>Length of the movie in seconds.</summary>
        public double Duration { get; private set; }
        /// <summary>The FLV's onMetaData values by name; empty for a SWF.</summary>
        public IDictionary<string, object> MetaData { get; private set; }

        /// <summary>True from Play until the end or Stop; a paused movie is still playing.</summary>
        public bool IsPlaying { get { return _playing; } }

        public bool Paused
        {
            get { return _playing && _paused; }
            set
            {
                if (!_playing || value == _paused) return;
                _paused = value;
                if (value) { _timer.Stop(); _clock.Stop(); }
                else { _clock.Start(); _timer.Start(); }
            }
        }

        /// <summary>
        /// Stops the current movie and reads the header of the given file. Throws when the file
        /// cannot be read or is neither a SWF nor an FLV.
        /// </summary>
        public void LoadMovie(string path)
        {
            Stop();
            using (var fs = File.OpenRead(path))
            {
                var sig = ReadBytes(fs, 3);
                var text = Encoding.ASCII.GetString(sig);
                var meta = new Dictionary<string, object>();
                if (text == "FWS" || text == "CWS")
                {
                    double rate;
                    int frames;
                    ReadSwfHeader(fs, text == "CWS", out rate, out frames);
                    Format = MovieFormat.Swf;
                    TotalFrames = frames;
                    Duration = rate > 0 ? frames / rate : 0;
                }
                else if (text == "FLV")
                {
                    Format = MovieFormat.Flv;
                    Duration = ReadFlvDuration(fs, meta);
                    TotalFrames = 0;
                }
                else throw new InvalidDataException("Not a SWF or FLV movie: " + path);
                MetaData = meta;
            }
            MoviePath = path;
            Invalidate();
        }

        /// <summary>Starts the loaded movie from its beginning.</summary>
        public void Play()
        {
            if (MoviePath == null)
                throw new InvalidOperationException("No movie loaded.");
            _timer.Stop();
            // Mono ties a timer to the message queue of its thread, which a thread gets with its
            // first window: on a movie thread that has shown no window yet, the handle comes first.
            if (!IsHandleCreated) CreateHandle();
            // The clock measures the time played; the timer only looks at it every 20 ms.
            _timer.Interval = 20;
            _paused = false;
            _playing = true;
            _clock.Reset();
            _clock.Start();
            _timer.Start();
        }

        /// <summary>Ends playback without reporting completion.</summary>
        public void Stop()
        {
            _timer.Stop();
            _clock.Reset();
            _playing = false;
            _paused = false;
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            if (!_playing || _clock.Elapsed.TotalSeconds < Duration) return;
            _timer.Stop();
            _clock.Stop();
            _playing = false;
            _paused = false;
            if (PlayComplete != null) PlayComplete(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Stop();
                _timer.Dispose();
            }
            base.Dispose(disposing);
        }

        #region " Header reading "

        /// <summary>
        /// SWF: signature (3), version (1), file length (UI32); for CWS the rest is a zlib stream.
        /// Then the frame RECT (5-bit Nbits, four Nbits-bit fields, byte-aligned), the frame rate
        /// (UI16 8.8 fixed, little-endian) and the frame count (UI16, little-endian).
        /// </summary>
        private static void ReadSwfHeader(Stream fs, bool compressed, out double rate, out int frames)
        {
            ReadBytes(fs, 5);
            Stream body = fs;
            if (compressed)
            {
                ReadBytes(fs, 2); // zlib header (CMF, FLG)
                body = new DeflateStream(fs, CompressionMode.Decompress, true);
            }
            try
            {
                int nbits = ReadBytes(body, 1)[0] >> 3;
                int rectBytes = (5 + 4 * nbits + 7) / 8;
                ReadBytes(body, rectBytes - 1);
                var b = ReadBytes(body, 4);
                rate = b[1] + b[0] / 256.0;
                frames = b[2] | (b[3] << 8);
            }
            finally
            {
                if (body != fs) body.Dispose();
            }
        }

        /// <summary>
        /// FLV: 'FLV', version, flags, header size (UI32 BE), then tags each preceded by the size
        /// of the previous one (UI32 BE): type (UI8), data size (UI24 BE), timestamp (UI24 BE plus
        /// an upper byte), stream id (UI24). The first script-data tag (type 18) holding
        /// "onMetaData" gives the values; the duration is its "duration", or else the last tag's
        /// timestamp.
        /// </summary>
        private static double ReadFlvDuration(Stream fs, Dictionary<string, object> meta)
        {
            var head = ReadBytes(fs, 6);
            long offset = BigEndian(head, 2, 4);
            long lastTime = 0;
            bool haveMeta = false;
            fs.Position = offset + 4;
            while (fs.Position + 11 <= fs.Length)
            {
                var tag = ReadBytes(fs, 11);
                int type = tag[0] & 0x1F;
                int size = (int)BigEndian(tag, 1, 3);
                long time = BigEndian(tag, 4, 3) | ((long)tag[7] << 24);
                long next = fs.Position + size + 4;
                if (next - 4 > fs.Length) break;
                lastTime = Math.Max(lastTime, time);
                if (type == 18 && !haveMeta)
                {
                    var data = new BinaryReader(new MemoryStream(ReadBytes(fs, size)));
                    try
                    {
                        if (ReadAmf(data) as string == "onMetaData")
                        {
                            haveMeta = true;
                            int marker = data.ReadByte();
                            if (marker == 8) data.ReadBytes(4); // ECMA array's approximate count
                            if (marker == 3 || marker == 8) AmfProperties(data, meta);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A damaged script tag keeps the values read before the damage.
                        if (!(ex is EndOfStreamException || ex is InvalidDataException || ex is ArgumentException))
                            throw;
                    }
                }
                // With the duration known, the remaining tags need not be walked.
                if (meta.ContainsKey("duration")) break;
                fs.Position = next;
            }
            object duration;
            if (meta.TryGetValue("duration", out duration) && duration is double)
                return (double)duration;
            if (lastTime == 0)
                throw new InvalidDataException("FLV movie has no duration.");
            meta["duration"] = lastTime / 1000.0;
            return lastTime / 1000.0;
        }

        /// <summary>Reads one AMF0 value: numbers, booleans, strings, objects, arrays, dates.</summary>
        private static object ReadAmf(BinaryReader r)
        {
            int marker = r.ReadByte();
            switch (marker)
            {
                case 0: return BitConverter.ToDouble(Reverse(r.ReadBytes(8)), 0);
                case 1: return r.ReadByte() != 0;
                case 2: return AmfString(r, 2);
                case 12: return AmfString(r, 4);
                case 5:
                case 6: return null;
                case 3: return AmfProperties(r, new Dictionary<string, object>());
                case 8:
                    r.ReadBytes(4); // approximate count; the list ends with the object-end marker
                    return AmfProperties(r, new Dictionary<string, object>());
                case 10:
                    long count = BigEndian(r.ReadBytes(4), 0, 4);
                    if (count > r.BaseStream.Length - r.BaseStream.Position)
                        throw new InvalidDataException("AMF0 array is longer than its data.");
                    var list = new object[count];
                    for (int i = 0; i < list.Length; i++) list[i] = ReadAmf(r);
                    return list;
                case 11:
                    var ms = BitConverter.ToDouble(Reverse(r.ReadBytes(8)), 0);
                    r.ReadBytes(2); // time zone, unused
                    return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(ms);
                default:
                    throw new InvalidDataException("Unsupported AMF0 type " + marker + ".");
            }
        }

        private static Dictionary<string, object> AmfProperties(BinaryReader r, Dictionary<string, object> props)
        {
            while (true)
            {
                var name = AmfString(r, 2);
                if (name.Length == 0 && r.PeekChar() == 9) { r.ReadByte(); return props; }
                props[name] = ReadAmf(r);
            }
        }

        private static string AmfString(BinaryReader r, int lengthBytes)
        {
            int len = (int)BigEndian(r.ReadBytes(lengthBytes), 0, lengthBytes);
            var bytes = r.ReadBytes(len);
            if (bytes.Length < len) throw new EndOfStreamException();
            return Encoding.UTF8.GetString(bytes);
        }

        private static byte[] ReadBytes(Stream s, int count)
        {
            var buf = new byte[count];
            int got = 0;
            while (got < count)
            {
                int n = s.Read(buf, got, count - got);
                if (n <= 0) throw new EndOfStreamException("Movie header is truncated.");
                got += n;
            }
            return buf;
        }

        private static long BigEndian(byte[] b, int start, int count)
        {
            if (b.Length < start + count) throw new EndOfStreamException();
            long v = 0;
            for (int i = 0; i < count; i++) v = (v << 8) | b[start + i];
            return v;
        }

        private static byte[] Reverse(byte[] b)
        {
            if (BitConverter.IsLittleEndian) Array.Reverse(b);
            return b;
        }

        #endregion
    }
}
