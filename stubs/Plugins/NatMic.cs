// Stand-in for NatMic, the microphone: one device that, while recording, hands its processor a
// buffer of silence each frame (as many samples as the frame's game time holds), ticked by PluginTicker.
using UnityEngine;

namespace NatMic
{
    public interface IAudioProcessor
    {
        void OnSampleBuffer(float[] sampleBuffer, int sampleRate, int channelCount, long timestamp);
    }

    public interface IAudioDevice
    {
        bool IsRecording { get; }
        void StartRecording(int sampleRate, int channelCount, IAudioProcessor processor);
        void StopRecording();
    }

    public sealed class AudioDevice : IAudioDevice
    {
        internal static readonly AudioDevice microphone = new AudioDevice();
        IAudioProcessor processor;
        int sampleRate, channelCount;
        float start, last;

        public static AudioDevice[] GetDevices() => new[] { microphone };

        public bool IsRecording => processor != null;

        public void StartRecording(int sampleRate, int channelCount, IAudioProcessor processor)
        {
            PluginTicker.Ensure();
            this.sampleRate = sampleRate;
            this.channelCount = channelCount;
            this.processor = processor;
            start = last = Time.time;
        }

        public void StopRecording() => processor = null;

        internal void Tick()
        {
            int count = (int)((Time.time - last) * sampleRate + 0.5f);
            if (processor == null || count == 0) return;
            last = Time.time;
            processor.OnSampleBuffer(new float[count * channelCount], sampleRate, channelCount, (long)((last - start) * 1e9));
        }
    }
}
