/*
 * Stores loop points per audio file, filled by Unity serialization and looked up by name ignoring
 * case. After deserialization the list is copied into a lowercase-keyed map that Search uses;
 * before that, Search finds nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalraDor.Sound
{
	[System.Serializable]
	public class LoopPointList : UnityEngine.ISerializationCallbackReceiver
	{
		[SerializeField]
		public List<LoopPoint> loopPoint;

		[System.NonSerialized]
		public Dictionary<string, LoopPoint >loopPointMap;

		public void OnBeforeSerialize()
		{
		}

		public void OnAfterDeserialize()
		{
			loopPointMap = new Dictionary<string, LoopPoint >();
			foreach (var point in loopPoint)
			{
				// Names that match when case is ignored collide here, and Add throws on the second
				// one.
				loopPointMap.Add(point.name.ToLower(), point);
			}
		}

		//---------------------------------------
		public LoopPoint Search(string name)
		{
			if (loopPointMap == null)
			{
				return null;
			}
			string n = name.ToLower();
			if (loopPointMap.ContainsKey(n) == false)
			{
				return null;
			}
			return loopPointMap[n];
		}

		[System.Serializable]
		public class LoopPoint
		{
			[SerializeField]
			public string name;
			public float timeIntroBoundary;
			public float timeLoopingBoundary;
			public int sampleIntroBoundary;
			public int sampleLoopingBoundary;
		}
	}
}
