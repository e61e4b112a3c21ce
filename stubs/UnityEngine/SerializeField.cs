// Stand-in for UnityEngine.SerializeField and UnityEngine.ISerializationCallbackReceiver: what
// JsonUtility reads and writes besides public fields, and the hooks it calls.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();

        void OnAfterDeserialize();
    }
}
