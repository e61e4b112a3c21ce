using UnityEngine;
using UnityEngine.UI;

namespace DalraDor.UnityUI
{
    /// <summary>
    /// A uGUI button that reports a press to the nearest IParentButton above it, passing itself.
    /// </summary>
    public class SelectButton : MonoBehaviour
    {
        void Awake()
        {
            GetComponent<Button>()?.onClick.AddListener(OnClick);
        }

        //【ボタン押下】
        private void OnClick()
        {
            for (Transform t = transform.parent; t != null; t = t.parent)
            {
                IParentButton parent = t.GetComponent<IParentButton>();
                if (parent != null)
                {
                    parent.OnButtonDown(this);
                    return;
                }
            }
        }
    }
}
