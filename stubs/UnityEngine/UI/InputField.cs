// Stand-in for UnityEngine.UI.InputField: a text entry box; it keeps the text typed or set.
// Typing is the host's part: it sets the text and invokes onEndEdit, as leaving the box does.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : MonoBehaviour
    {
        public string text { get; set; } = "";
        public bool isFocused { get; set; }
        public UnityEvent<string> onEndEdit { get; } = new UnityEvent<string>();
    }
}
