using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// 単色の四角形: one quad of one colour.
	/// </summary>
	public class CsColorMesh : CsMeshRenderer
	{
		/// <summary>
		/// A quad from corner a to corner b.
		/// </summary>
		public void SetSquare(Vector3 a, Vector3 b, Color32 color)
		{
			SetMaterials(new[] { new Material(Shader.Find("Sprites/Default")) });
			SetVertices(new[] { new Vector3(a.x, a.y, 0), new Vector3(a.x, b.y, 0), new Vector3(b.x, b.y, 0), new Vector3(b.x, a.y, 0) });
			SetUVs(new[] { new Vector2(0, 1), new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1) });
			SetTriangles(new[] { 0, 1, 2, 2, 3, 0 }, 0);
			SetColor(color);
		}
	}
}
