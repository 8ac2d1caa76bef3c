// Stand-in for Unity's camera, audio, particles, renderers, input and device info: real orthographic camera maths, the rest keeps state only.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main
        {
            get
            {
                Camera any = null;
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                {
                    if (!c.enabled) continue;
                    if (c.CompareTag("MainCamera")) return c;
                    // When no enabled camera is tagged MainCamera, this stub falls back to the
                    // first enabled camera found, whereas Unity's Camera.main returns null.
                    any ??= c;
                }
                return any;
            }
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + (v.x - 0.5f) * 2f * orthographicSize * aspect, p.y + (v.y - 0.5f) * 2f * orthographicSize, p.z + v.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            Vector3 p = transform.position;
            return new Vector3((w.x - p.x) / (2f * orthographicSize * aspect) + 0.5f, (w.y - p.y) / (2f * orthographicSize) + 0.5f, w.z - p.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float pitch { get; set; } = 1f;
        public float volume { get; set; } = 1f;
        // Blank clips have no length, so a played clip counts as playing until Stop.
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = clip != null;
        public void PlayOneShot(AudioClip c, float volumeScale) { }
        public void Stop() => isPlaying = false;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop(bool withChildren = true) => isPlaying = false;
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public enum FullScreenMovieControlMode { Hidden }
    public enum FullScreenMovieScalingMode { Fill }

    public static class Handheld
    {
        /// <summary>
        /// Nothing is played and true comes back at once, unlike Unity, which shows the movie full
        /// screen.
        /// </summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) => true;
    }

    public enum KeyCode { None = 0, Escape = 27 }
    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
    }

    // The host feeds one pointer (mouse and first touch alike) and key presses; a change shows for the next frame only.
    public static class Input
    {
        static Vector3 s_Pos, s_PrevPos;
        static bool s_Held, s_WasHeld;
        static int s_MouseFrame = -1, s_KeyFrame = -1;
        static KeyCode s_Key;

        public static void SetMouse(Vector3 position, bool down)
        {
            s_PrevPos = s_Pos; s_Pos = position;
            s_WasHeld = s_Held; s_Held = down;
            s_MouseFrame = Time.frameCount;
        }
        public static void SetKeyDown(KeyCode key) { s_Key = key; s_KeyFrame = Time.frameCount; }

        static bool Fresh => s_MouseFrame == Time.frameCount;
        public static Vector3 mousePosition => s_Pos;
        /// <summary>
        /// Only button 0 is fed by the host, so any other button index is always false here, unlike
        /// Unity, which reports the right and middle buttons too.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && s_Held;
        public static bool GetMouseButtonDown(int button) => button == 0 && Fresh && s_Held && !s_WasHeld;
        public static bool GetMouseButtonUp(int button) => button == 0 && Fresh && !s_Held && s_WasHeld;
        public static bool GetKeyDown(KeyCode key) => s_KeyFrame == Time.frameCount && s_Key == key;

        public static Touch[] touches
        {
            get
            {
                TouchPhase phase;
                if (s_Held) phase = Fresh && !s_WasHeld ? TouchPhase.Began : Fresh && s_Pos != s_PrevPos ? TouchPhase.Moved : TouchPhase.Stationary;
                else if (Fresh && s_WasHeld) phase = TouchPhase.Ended;
                else return new Touch[0];
                return new[] { new Touch { phase = phase } };
            }
        }
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 720;
        public static int height { get; private set; } = 1280;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        /// <summary>
        /// The new size applies at once and no window changes, while Unity applies a resolution
        /// switch at the end of the frame.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    public static class SystemInfo
    {
        public static string deviceModel => "stub";
        public static string deviceUniqueIdentifier => Environment.GetEnvironmentVariable("STUB_DEVICE_ID") ?? "stub-device-0001";
        public static string operatingSystem => "Stub OS";
    }
}
