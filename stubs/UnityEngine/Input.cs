// Stand-in for UnityEngine.Input: the input state that the host writes (keys and mouse
// buttons as KeyCode, mouse position, scroll delta, touches) and the project reads.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        private static Touch[] touches = new Touch[0];

        public static Vector3 mousePosition { get; set; }

        public static Vector2 mouseScrollDelta { get; set; }

        public static int touchCount => touches.Length;

        public static bool GetKey(KeyCode key) => keys.Contains(key);

        public static Touch GetTouch(int index) => touches[index];

        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                keys.Add(key);
            }
            else
            {
                keys.Remove(key);
            }
        }

        public static void SetTouches(Touch[] touches)
        {
            Input.touches = touches ?? new Touch[0];
        }
    }
}
