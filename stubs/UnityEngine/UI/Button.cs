// Stand-in for UnityEngine.UI.Button: a clickable UI element; onClick.Invoke calls its listeners.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
        public UnityEvent onClick { get; } = new UnityEvent();
    }
}
