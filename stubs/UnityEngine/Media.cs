// Stand-in for the Unity engine's textures, sprites, webcam, camera, canvas, animator, particles and
// audio: images decode for real, the webcam gives blank frames, audio and particles only log.
using System;
using System.Collections.Generic;
using System.Linq;
using StbImageSharp;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int w, h;
        internal Texture() { }
        public virtual int width => w;
        public virtual int height => h;

        internal static string Label(Texture t) => string.IsNullOrEmpty(t?.name) ? "texture" : t.name;
    }

    public sealed class Texture2D : Texture
    {
        internal byte[] Pixels; // RGBA32, rows top to bottom

        internal Texture2D(int width, int height)
        {
            w = width;
            h = height;
            Pixels = new byte[width * height * 4];
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        // PNG or JPEG; on failure the texture becomes an 8x8 placeholder, as in the engine.
        public bool LoadImage(byte[] data)
        {
            try
            {
                ImageResult image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
                (w, h, Pixels) = (image.Width, image.Height, image.Data);
                return true;
            }
            catch (Exception)
            {
                (w, h, Pixels) = (8, 8, new byte[8 * 8 * 4]);
                return false;
            }
        }

        internal static Texture2D Decode(byte[] data, string name)
        {
            var t = new Texture2D(2, 2) { name = name };
            t.LoadImage(data);
            return t;
        }

        // There is no screen to grab: the pixels read are opaque black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int i = 3; i < Pixels.Length; i += 4) Pixels[i] = 255;
        }

        public void Apply() { }
    }

    public sealed class Sprite : Object
    {
        Sprite() { }
        public Texture2D texture { get; internal set; }
        internal Rect rect;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, name = texture.name };
    }

    public struct WebCamDevice
    {
        public string name { get; internal set; }
        public bool isFrontFacing { get; internal set; }
    }

    // One front camera; 16x16 until the frame after Play, then blank 640x480 frames.
    public sealed class WebCamTexture : Texture
    {
        int playFrame = -1;

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight) { }
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS) { }

        public static WebCamDevice[] devices => new[] { new WebCamDevice { name = "Front Camera", isFrontFacing = true } };

        bool isPlaying;
        /// <summary>
        /// Always 0 here, whereas Unity reports the rotation the device's camera frames need.
        /// </summary>
        public int videoRotationAngle => 0;
        public bool videoVerticallyMirrored => false;
        bool delivering => playFrame >= 0 && EngineHost.frame > playFrame;
        public override int width => delivering ? 640 : 16;
        public override int height => delivering ? 480 : 16;
        public bool didUpdateThisFrame => isPlaying && delivering;

        public void Play()
        {
            if (playFrame < 0) playFrame = EngineHost.frame;
            isPlaying = true;
        }

        public void Stop() => isPlaying = false;

        public Color32[] GetPixels32(Color32[] colors = null)
        {
            if (colors == null || colors.Length < width * height) colors = new Color32[width * height];
            Array.Fill(colors, new Color32(0, 0, 0, 255));
            return colors;
        }
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// Returns the screen position unchanged, whereas Unity converts it through the camera's
        /// projection into world space.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public sealed class Canvas : Behaviour { }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool blocksRaycasts { get; set; } = true;
        public bool interactable { get; set; } = true;
    }

    public struct AnimatorStateInfo
    {
        /// <summary>
        /// Fixed at one second, whereas Unity gives the length of the state's current clip.
        /// </summary>
        public float length => 1;
    }

    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    // An int parameter set to non-zero plays a one-second state, then OnStateExit is called on the
    // behaviours the host attached (EngineHost.AttachBehaviour).
    public sealed class Animator : Behaviour
    {
        internal List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        double remaining;

        public void SetInteger(string name, int value)
        {
            if (value != 0) remaining = 1;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo();

        public T GetBehaviour<T>() where T : StateMachineBehaviour => behaviours.OfType<T>().FirstOrDefault();

        internal override void Tick()
        {
            if (remaining <= 0) return;
            remaining -= Time.deltaTime;
            if (remaining > 1e-6) return;
            remaining = 0;
            foreach (StateMachineBehaviour b in behaviours.ToArray())
            {
                try { b.OnStateExit(this, new AnimatorStateInfo(), 0); }
                catch (Exception e) { EngineHost.Report(e); }
            }
        }
    }

    public sealed class ParticleSystem : Component
    {
        public void Play() => Debug.Log("Particles play: " + name);
    }

    public sealed class AudioClip : Object { }

    public sealed class AudioSource : Behaviour
    {
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) => Debug.Log("Audio plays: " + clip?.name);
    }
}
