// Plain stand-in for the Unity engine: only the types and members that src/ calls, plus what
// host/ needs to drive them (the clock, the screen, one frame's input, LoadLevel and Quit).
using System;

namespace UnityEngine {
    public class MonoBehaviour {
    }

    public class GameObject {
    }

    public struct Vector2 {
        public float x;
        public float y;

        public Vector2(float x, float y) {
            this.x = x;
            this.y = y;
        }
    }

    public struct Color {
        public float r;
        public float g;
        public float b;

        public Color(float r, float g, float b) {
            this.r = r;
            this.g = g;
            this.b = b;
        }
    }

    public static class Debug {
        public static void Log(object message) {
            Console.WriteLine(message);
        }
    }

    public static class Random {
        static System.Random rnd = new System.Random();

        public static int seed {
            set { rnd = new System.Random(value); }
        }

        public static float value {
            get { return (float)rnd.NextDouble(); }
        }

        public static int Range(int min, int max) {
            return rnd.Next(min, max);
        }
    }

    /// <summary>
    /// The host's simulated clock: each frame adds a fixed step.
    /// </summary>
    public static class Time {
        public static float time;
    }

    public static class Screen {
        public static int width = 480;
        public static int height = 800;
        public static int sleepTimeout;
    }

    public static class SleepTimeout {
        public const int NeverSleep = -1;
    }

    public enum KeyCode {
        None,
        Escape
    }

    /// <summary>
    /// The host sets mouseDown and keyDown for one frame.
    /// </summary>
    public static class Input {
        public static bool mouseDown;
        public static KeyCode keyDown;

        public static bool GetMouseButtonDown(int button) {
            return button == 0 && mouseDown;
        }

        public static bool GetKeyDown(KeyCode key) {
            return key == keyDown;
        }
    }

    /// <summary>
    /// The host builds levelToLoad after the frame that asked for it, and ends once quitting is set.
    /// </summary>
    public static class Application {
        public static string levelToLoad;
        public static bool quitting;

        public static void LoadLevel(string name) {
            levelToLoad = name;
        }

        public static void Quit() {
            quitting = true;
        }
    }

    public static class Mathf {
        public static float Abs(float f) {
            return Math.Abs(f);
        }
    }
}
