using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace DalraDor.UnityUI
{
    /// <summary>
    /// Three uGUI input fields (X, Y, Z) that edit one vector. Editing a field ends with the
    /// vector sent to the parent, which applies it and shows the result with SetValue.
    /// </summary>
    public class InputVector : MonoBehaviour
    {
        /// <summary>
        /// Which vector of the parent this edits, set in the scene (VisualStatusView: 0 anchor,
        /// 1 position, 2 scale, 3 rotate).
        /// </summary>
        public int InputID = 0;
        /// <summary>
        /// The X, Y and Z fields, set in the scene.
        /// </summary>
        public InputField[] Inputs = new InputField[3];

        private IParentInputVector parent = null;
        /// <summary>
        /// Shown and typed in percent: 1.0 reads "100".
        /// </summary>
        private bool isPercent = false;
        /// <summary>
        /// The vector last shown; a field that does not hold a number keeps its part of it.
        /// </summary>
        private Vector3 value = Vector3.zero;

        public bool isFocused
        {
            get
            {
                foreach (InputField input in Inputs)
                {
                    if (input != null && input.isFocused) { return true; }
                }
                return false;
            }
        }

        void Awake()
        {
            foreach (InputField input in Inputs)
            {
                input?.onEndEdit.AddListener(OnEndEdit);
            }
        }

        public void SetParent(IParentInputVector parent)
        {
            this.parent = parent;
        }

        public void SetPercent(bool isPercent)
        {
            this.isPercent = isPercent;
        }

        //【値の表示】
        public void SetValue(Vector3 value)
        {
            this.value = value;
            float[] parts = { value.x, value.y, value.z };
            for (int i = 0; i < Inputs.Length && i < parts.Length; i++)
            {
                if (Inputs[i] == null) { continue; }
                float shown = isPercent ? parts[i] * 100f : parts[i];
                Inputs[i].text = shown.ToString("0.##", CultureInfo.InvariantCulture);
            }
        }

        //【入力終了】
        private void OnEndEdit(string text)
        {
            float[] parts = { value.x, value.y, value.z };
            for (int i = 0; i < Inputs.Length && i < parts.Length; i++)
            {
                if (Inputs[i] != null && float.TryParse(Inputs[i].text, NumberStyles.Float, CultureInfo.InvariantCulture, out float number))
                {
                    parts[i] = isPercent ? number / 100f : number;
                }
            }
            parent?.OnValueChanged(this, new Vector3(parts[0], parts[1], parts[2]));
        }
    }
}
