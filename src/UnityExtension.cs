using System;
using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// The engine's helpers on Unity types: child creation, position changes, rectangle
	/// arithmetic, Y flips (status coordinates grow downward, Unity's upward) and array forms
	/// for the save buffers.
	/// </summary>
	public static class UnityExtension
	{
		public static GameObject CreateChild(this GameObject parent, string name)
		{
			GameObject child = new GameObject(name ?? "GameObject");
			child.layer = parent.layer;
			child.transform.SetParent(parent.transform, false);
			return child;
		}

		public static T CreateChild<T>(this GameObject parent, string name) where T : Component
		{
			return parent.CreateChild(name ?? typeof(T).Name).AddComponent<T>();
		}

		/// <summary>Moves the transform; its children move with it.</summary>
		public static void ChangeLocalPositionWithChildren(this Transform transform, Vector3 position)
		{
			transform.localPosition = position;
		}

		/// <summary>The overlap of two rectangles (empty when they do not overlap).</summary>
		public static Rect And(this Rect rect, Rect other)
		{
			float xMin = Math.Max(rect.xMin, other.xMin);
			float yMin = Math.Max(rect.yMin, other.yMin);
			float xMax = Math.Max(xMin, Math.Min(rect.xMax, other.xMax));
			float yMax = Math.Max(yMin, Math.Min(rect.yMax, other.yMax));
			return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
		}

		/// <summary>The rectangle moved inside the area, keeping its size.</summary>
		public static Rect Inner(this Rect rect, Rect area)
		{
			float x = Math.Max(area.xMin, Math.Min(rect.x, area.xMax - rect.width));
			float y = Math.Max(area.yMin, Math.Min(rect.y, area.yMax - rect.height));
			return new Rect(x, y, rect.width, rect.height);
		}

		/// <summary>The smallest rectangle holding both.</summary>
		public static Rect Union(this Rect rect, Rect other)
		{
			float xMin = Math.Min(rect.xMin, other.xMin);
			float yMin = Math.Min(rect.yMin, other.yMin);
			return new Rect(xMin, yMin, Math.Max(rect.xMax, other.xMax) - xMin, Math.Max(rect.yMax, other.yMax) - yMin);
		}

		public static Vector2 FlipY(this Vector2 v)
		{
			return new Vector2(v.x, -v.y);
		}

		public static Vector2Int FlipY(this Vector2Int v)
		{
			return new Vector2Int(v.x, -v.y);
		}

		public static Vector3 FlipY(this Vector3 v)
		{
			return new Vector3(v.x, -v.y, v.z);
		}

		public static float[] ToArray(this Vector3 v)
		{
			return new float[] { v.x, v.y, v.z };
		}

		public static Vector3 FromArray(this Vector3 v, float[] array)
		{
			return new Vector3(array[0], array[1], array[2]);
		}

		public static byte[] ToArray(this Color32 c)
		{
			return new byte[] { c.r, c.g, c.b, c.a };
		}

		public static Color32 FromArray(this Color32 c, byte[] array)
		{
			return new Color32(array[0], array[1], array[2], array[3]);
		}

		/// <summary>Whether the character is an ASCII letter or digit.</summary>
		public static bool IsAsciiLetterOrDigit(this char c)
		{
			return char.IsAsciiLetterOrDigit(c);
		}

		/// <summary>A copy of the bytes; null stays null.</summary>
		public static byte[] Copy(this byte[] bytes)
		{
			return bytes == null ? null : (byte[])bytes.Clone();
		}
	}
}
