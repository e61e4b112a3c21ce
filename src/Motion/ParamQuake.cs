/*
 * Stores a time and a vector, saved either through the ProtoBuf members or through
 * SerializeBuffer. Deserialize must read fields in the same order Serialize writes them, and
 * arrays carry an int length prefix before their elements.
 */
using UnityEngine;

namespace DalraDor.Motion
{
	[ProtoBuf.ProtoContract]
	public struct ParamQuake
	{
		[ProtoBuf.ProtoMember(1)]
		public float time;
		[ProtoBuf.ProtoMember(2)]
		public Vector3 vec;

		public void Serialize(File.SerializeBuffer buffer)
		{
			buffer.Write<float>(time);
			buffer.Write<float[]>(vec.ToArray());
		}

		public void Deserialize(File.SerializeBuffer buffer)
		{
			time = buffer.Read<float>();
			vec = new Vector3().FromArray(buffer.Read<float[]>());
		}

		public static void SerializeArray(File.SerializeBuffer buffer, ParamQuake[] array)
		{
			var len = array.Length;
			buffer.Write<int>(len);

			foreach (var a in array)
			{
				a.Serialize(buffer);
			}
		}

		public static ParamQuake[] DeserializeArray(File.SerializeBuffer buffer)
		{
			var len = buffer.Read<int>();
			var array = new ParamQuake[len];

			for (var i = 0; i < len; i++)
			{
				// The call acts on the array element itself, not a copy, so each struct is filled
				// in place.
				array[i].Deserialize(buffer);
			}

			return array;
		}
	}
}
