// Stand-in for TMPro.TMP_InputValidator (TextMesh Pro): the base of custom input-field validators.
using UnityEngine;

namespace TMPro
{
    public abstract class TMP_InputValidator : ScriptableObject
    {
        /// <summary>Returns the character to insert at pos (advancing pos as it likes), or 0 to reject it.</summary>
        public abstract char Validate(ref string text, ref int pos, char ch);
    }
}
