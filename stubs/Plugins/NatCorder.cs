// Stand-in for NatCorder's recorder and clock: no served package encodes video, so MP4Recorder
// writes an MP4 header giving the clip's length (mvhd) and size (tkhd), then an mdat holding the
// counts of committed frames and audio samples (the frames are blank). The engine stand-in's
// VideoPlayer reads that header back.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace NatCorder
{
    public sealed class MP4Recorder : IDisposable
    {
        readonly int width, height;
        readonly Action<string> recordingCallback;
        long first = long.MaxValue, last = long.MinValue;
        int frames, samples;
        bool disposed;

        public MP4Recorder(int width, int height, float framerate, int sampleRate, int channelCount, Action<string> recordingCallback, int bitrate)
        {
            this.width = width;
            this.height = height;
            this.recordingCallback = recordingCallback;
        }

        public void CommitFrame<T>(T[] pixelBuffer, long timestamp) where T : struct
        {
            frames++;
            Mark(timestamp);
        }

        public void CommitSamples(float[] sampleBuffer, long timestamp)
        {
            samples += sampleBuffer.Length;
            Mark(timestamp);
        }

        void Mark(long timestamp)
        {
            first = Math.Min(first, timestamp);
            last = Math.Max(last, timestamp);
        }

        // Writes recording_<n>.mp4 under Application.persistentDataPath, n the first number no file
        // name starts with (the app renames the file by appending to its name), and calls back.
        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            long ms = last < first ? 0 : (last - first) / 1000000; // timestamps are nanoseconds; timescale 1000
            byte[] matrix = U32(0x10000, 0, 0, 0, 0x10000, 0, 0, 0, 0x40000000);
            byte[] file = Box("ftyp", Encoding.ASCII.GetBytes("isom"), U32(0x200), Encoding.ASCII.GetBytes("isommp41"))
                .Concat(Box("moov",
                    Box("mvhd", U32(0, 0, 0, 1000, ms, 0x10000, 0x1000000, 0, 0), matrix, new byte[24], U32(2)),
                    Box("trak", Box("tkhd", U32(3, 0, 0, 1, 0, ms, 0, 0, 0, 0), matrix, U32((long)width << 16, (long)height << 16)))))
                .Concat(Box("mdat", U32(frames, samples))).ToArray();
            string dir = Application.persistentDataPath;
            Directory.CreateDirectory(dir);
            int n = 0;
            while (Directory.EnumerateFiles(dir, $"recording_{n}*").Any()) n++;
            string path = Path.Combine(dir, $"recording_{n}.mp4");
            File.WriteAllBytes(path, file);
            recordingCallback(path);
        }

        static byte[] Box(string type, params byte[][] body)
        {
            byte[] box = Encoding.ASCII.GetBytes("    " + type).Concat(body.SelectMany(b => b)).ToArray();
            BinaryPrimitives.WriteInt32BigEndian(box, box.Length);
            return box;
        }

        static byte[] U32(params long[] values)
        {
            var bytes = new byte[values.Length * 4];
            for (int i = 0; i < values.Length; i++) BinaryPrimitives.WriteUInt32BigEndian(bytes.AsSpan(i * 4), (uint)values[i]);
            return bytes;
        }
    }
}

namespace NatCorder.Clocks
{
    public interface IClock
    {
        long Timestamp { get; }
    }

    // Nanoseconds of game time since the clock was made, so runs are repeatable.
    public sealed class RealtimeClock : IClock
    {
        readonly float start = Time.time;

        public long Timestamp => (long)((Time.time - start) * 1e9);
    }
}
