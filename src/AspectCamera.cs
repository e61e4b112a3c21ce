using UnityEngine;

namespace DalraDor
{
    /// <summary>
    /// Marks the main camera of the scene and gives the window the game is shown in.
    /// </summary>
    public class AspectCamera : MonoBehaviour
    {
        public Camera GetCamera()
        {
            return GetComponent<Camera>();
        }

        public Vector2Int GetWindowSize()
        {
            return new Vector2Int(Screen.width, Screen.height);
        }
    }
}
