// Stand-in for Unity's rendering, audio and input types: nothing is drawn. Sprites and textures
// are blank (opaque white), AudioSource prints what it plays, ScreenCapture prints the file name,
// the camera maps screen points to world points unchanged, and Input.mousePosition is where the
// device stand-in's pointer is. Not Unity's code; only the members the game calls.
using System;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        public int width = 256;
        public int height = 256;

        public Texture2D() { }

        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        public Color GetPixel(int x, int y) { return Color.white; }
    }

    public class Sprite : Object
    {
        public Texture2D texture = new Texture2D();
        public Rect rect { get { return new Rect(0f, 0f, texture.width, texture.height); } }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            if (clip == null) return;
            isPlaying = true;
            PlayerLoop.Print((loop ? "loop " : "sound ") + clip.name);
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            if (oneShot != null) PlayerLoop.Print("sound " + oneShot.name);
        }

        public void Stop()
        {
            if (clip != null && isPlaying) PlayerLoop.Print("stop " + clip.name);
            isPlaying = false;
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public int sortingOrder;
    }

    public class Animator : Behaviour { }

    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        public void Play(bool withChildren = true) { }
        public void Stop(bool withChildren = true) { }
        public void Clear(bool withChildren = true) { }
        public void Simulate(float t, bool withChildren = true) { }
    }

    public class Camera : Behaviour
    {
        static Camera mainCamera;

        public static Camera main
        {
            get
            {
                // Unity returns null when no enabled camera is tagged MainCamera; this stub builds
                // an untagged camera on first use and keeps it across scene loads.
                if (mainCamera == null)
                {
                    var go = new GameObject("Main Camera");
                    DontDestroyOnLoad(go);
                    mainCamera = go.AddComponent<Camera>();
                }
                return mainCamera;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
    }

    public static class Input
    {
        public static Vector3 mousePosition { get { return Device.pointerPosition; } }
    }

    public static class ColorUtility
    {
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = Color.white;
            string hex = htmlString.TrimStart('#');
            // Only 6 or 8 hex digits are accepted, with or without '#', while Unity also takes 3
            // or 4 digits and some color names.
            if (hex.Length != 6 && hex.Length != 8) return false;
            try
            {
                float Part(int i) { return Convert.ToInt32(hex.Substring(i, 2), 16) / 255f; }
                color = new Color(Part(0), Part(2), Part(4), hex.Length == 8 ? Part(6) : 1f);
                return true;
            }
            catch (FormatException) { return false; }
        }
    }

    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename) { PlayerLoop.Print("screenshot " + filename); }
    }
}
