using UnityEngine;

public class AudioManager : MonoSingleton<AudioManager>
{
    /// <summary>
    /// Plays the clip at Resources/clipPath at the given position and volume.
    /// </summary>
    public void play_sfx(string clipPath, Vector3 position, float volume)
    {
        AudioSource.PlayClipAtPoint(Resources.Load<AudioClip>(clipPath), position, volume);
    }
}
