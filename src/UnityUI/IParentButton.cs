/*
 * Declares three callback interfaces; each passes the sending SelectButton, InputNumber or
 * InputVector, and the two value callbacks also pass the new value.
 */
namespace DalraDor.UnityUI
{
    public interface IParentButton
    {
        void OnButtonDown(SelectButton obj);
    }

    public interface IParentInputNumber
    {
        void OnValueChanged(InputNumber obj, float value);
    }

    public interface IParentInputVector
    {
        void OnValueChanged(InputVector obj, UnityEngine.Vector3 value);
    }
}
