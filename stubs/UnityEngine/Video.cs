// Stand-in for the Unity engine's VideoPlayer and VideoClip: preparing reads the clip's length and
// size from the MP4 header (or the VideoClip); playing advances on game time and ends once.
using System;
using System.Buffers.Binary;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }

    public enum VideoAspectRatio { NoScaling }

    public sealed class VideoClip : Object
    {
        // For the host: a clip of the given length and size (in the engine, an imported asset).
        public VideoClip(double length, uint width, uint height)
        {
            this.length = length;
            this.width = width;
            this.height = height;
        }

        public double length { get; }
        public uint width { get; }
        public uint height { get; }
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler loopPointReached;

        string videoUrl;
        VideoClip videoClip;

        public string url { get => videoUrl; set { videoUrl = value; source = VideoSource.Url; Stop(); } }
        public VideoClip clip { get => videoClip; set { videoClip = value; source = VideoSource.VideoClip; Stop(); } }
        public VideoSource source { get; private set; } = VideoSource.Url;
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public double time { get; private set; }
        public double length { get; private set; }
        /// <summary>
        /// Unity fills this with a texture that holds the decoded frames; here it only records the
        /// video's width, height and name.
        /// </summary>
        public Texture texture { get; private set; }
        public VideoAspectRatio aspectRatio { get; set; }
        public float targetCameraAlpha { get; set; } = 1;

        /// <summary>
        /// Preparing completes within this call and raises no prepareCompleted event, whereas Unity
        /// prepares in the background and sets isPrepared later.
        /// </summary>
        public void Prepare()
        {
            if (isPrepared) return;
            double seconds = 0;
            int w = 0, h = 0;
            string label = null;
            if (source == VideoSource.VideoClip && videoClip != null)
                (seconds, w, h, label) = (videoClip.length, (int)videoClip.width, (int)videoClip.height, videoClip.name);
            else if (source == VideoSource.Url && !string.IsNullOrEmpty(videoUrl))
            {
                Http.Reply reply = Http.Fetch(videoUrl);
                if (reply.error != null || !ReadHeader(reply.data, out seconds, out w, out h))
                {
                    Debug.LogWarning("VideoPlayer cannot read " + videoUrl + (reply.error != null ? ": " + reply.error : ""));
                    return;
                }
                label = Http.FileName(videoUrl);
            }
            else return;
            length = seconds;
            texture = new Texture { w = w, h = h, name = label };
            isPrepared = true;
        }

        public void Play()
        {
            Prepare();
            // A clip that played to its end starts over.
            if (time >= length) time = 0;
            isPlaying = isPrepared;
        }

        public void Pause() => isPlaying = false;

        public void Stop()
        {
            isPlaying = false;
            isPrepared = false;
            time = 0;
        }

        internal override void Tick()
        {
            if (!isPlaying) return;
            time = Math.Min(length, time + Time.deltaTime);
            if (time < length) return;
            // There is no isLooping setting here, so playback always stops at the end and
            // loopPointReached fires once per play; Unity can loop instead, raising the event at
            // each pass.
            isPlaying = false;
            try { loopPointReached?.Invoke(this); }
            catch (Exception e) { EngineHost.Report(e); }
        }

        // ISO BMFF boxes: moov/mvhd gives timescale and duration, the first moov/trak/tkhd with a
        // size gives width and height (16.16 fixed point).
        static bool ReadHeader(byte[] data, out double seconds, out int width, out int height)
        {
            long timescale = 0, duration = 0;
            int w = 0, h = 0;
            try { Boxes(0, data.Length); }
            catch (Exception e) when (e is IndexOutOfRangeException || e is ArgumentOutOfRangeException) { }
            seconds = timescale > 0 ? (double)duration / timescale : 0;
            (width, height) = (w, h);
            return timescale > 0;

            void Boxes(int from, int to)
            {
                for (int p = from; p + 8 <= to;)
                {
                    long size = BinaryPrimitives.ReadUInt32BigEndian(data.AsSpan(p));
                    string type = Encoding.ASCII.GetString(data, p + 4, 4);
                    int head = 8;
                    if (size == 1) { size = (long)BinaryPrimitives.ReadUInt64BigEndian(data.AsSpan(p + 8)); head = 16; }
                    else if (size == 0) size = to - p;
                    if (size < head || p + size > to) return;
                    int body = p + head, end = (int)(p + size);
                    if (type == "moov" || type == "trak") Boxes(body, end);
                    else if (type == "mvhd")
                    {
                        bool v1 = data[body] == 1;
                        int q = body + (v1 ? 20 : 12);
                        timescale = BinaryPrimitives.ReadUInt32BigEndian(data.AsSpan(q));
                        duration = v1 ? (long)BinaryPrimitives.ReadUInt64BigEndian(data.AsSpan(q + 4)) : BinaryPrimitives.ReadUInt32BigEndian(data.AsSpan(q + 4));
                    }
                    else if (type == "tkhd" && w == 0)
                    {
                        bool v1 = data[body] == 1;
                        int q = body + (v1 ? 36 : 24) + 52;
                        w = (int)(BinaryPrimitives.ReadUInt32BigEndian(data.AsSpan(q)) >> 16);
                        h = (int)(BinaryPrimitives.ReadUInt32BigEndian(data.AsSpan(q + 4)) >> 16);
                    }
                    p = end;
                }
            }
        }
    }
}
