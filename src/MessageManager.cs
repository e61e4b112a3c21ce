using UnityEngine;



namespace DalraDor
{
    /// <summary>
    /// Singleton MonoBehaviour with no behaviour of its own.
    /// </summary>
    public class MessageManager : SingletonMonoBehaviour<MessageManager>
    {

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
