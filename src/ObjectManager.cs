/*
 * ObjectManager is a singleton with no members. ObjectManagerBase pools instances of a class type
 * in two linked lists. AllocObject reuses the first free object, or creates a new one when none is
 * free. ReleaseObject moves a used object back to the free list. Reused objects are returned as
 * they were, without being reset.
 */
using System.Collections.Generic;

using UnityEngine;

using DalraDor.File;

namespace DalraDor
{
    /// <summary>
    /// オブジェクトをシーンごとに管理する機能を追加する
    /// </summary>
    public class ObjectManager : SingletonClass<ObjectManager>
    {

    }

    public class ObjectManagerBase<T> where T : class, new()
    {
        /// <summary>
        /// Tracking objects in use lets ReleaseObject reject objects it did not hand out.
        /// </summary>
        protected LinkedList<T> UsedObjects = new LinkedList<T>();
        protected LinkedList<T> FreeObjects = new LinkedList<T>();

        public T AllocObject()
        {
            T obj;

            obj = null;
            if (FreeObjects.Count > 0)
            {
                obj = FreeObjects.First.Value;
                FreeObjects.RemoveFirst();
            }
            else
            {
                obj = new T();
            }
            UsedObjects.AddFirst(obj);
            return obj;
        }

        public bool ReleaseObject(T obj)
        {
            // Find searches linearly using Equals. An object that was never allocated here, or was
            // already released, returns false and is left out of the free list.
            LinkedListNode<T> node = UsedObjects.Find(obj);
            if (node == null)
            {
                return false;
            }
            UsedObjects.Remove(node);
            FreeObjects.AddFirst(obj);
            return true;
        }
    }
}
