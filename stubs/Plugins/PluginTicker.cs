// Stand-in helper, not a plugin: the hidden per-frame behaviour of the DOTween replacement and the
// NatMic stand-in. It advances their tweens and microphone each frame and clears their state when
// the engine host resets.
using UnityEngine;

internal sealed class PluginTicker : MonoBehaviour
{
    static PluginTicker live;

    static PluginTicker() => EngineHost.Resetting += () =>
    {
        DG.Tweening.DOTween.tweens.Clear();
        NatMic.AudioDevice.microphone.StopRecording();
    };

    // Makes the hidden object on first use, and again once it was destroyed (EngineHost.Reset
    // destroys every object).
    internal static void Ensure()
    {
        if (live is { IsDestroyed: false }) return;
        var go = new GameObject("[Plugins]");
        DontDestroyOnLoad(go);
        live = go.AddComponent<PluginTicker>();
    }

    void Update()
    {
        DG.Tweening.DOTween.Tick();
        NatMic.AudioDevice.microphone.Tick();
    }
}
