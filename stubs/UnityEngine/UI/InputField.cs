// Stand-in for UnityEngine.UI.InputField: a text entry box; it keeps the text typed or set.
namespace UnityEngine.UI
{
    public class InputField : MonoBehaviour
    {
        public string text { get; set; } = "";
    }
}
