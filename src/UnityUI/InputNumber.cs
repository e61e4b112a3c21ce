using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace DalraDor.UnityUI
{
    /// <summary>
    /// A uGUI input field that edits one number. A number typed in is sent to the nearest
    /// IParentInputNumber above it; other text is ignored.
    /// </summary>
    public class InputNumber : MonoBehaviour
    {
        void Awake()
        {
            GetComponent<InputField>()?.onEndEdit.AddListener(OnEndEdit);
        }

        //【入力終了】
        private void OnEndEdit(string text)
        {
            if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float value)) { return; }
            for (Transform t = transform.parent; t != null; t = t.parent)
            {
                IParentInputNumber parent = t.GetComponent<IParentInputNumber>();
                if (parent != null)
                {
                    parent.OnValueChanged(this, value);
                    return;
                }
            }
        }
    }
}
