using UnityEngine;
using TMPro;
using DalraDor.Text;

namespace DalraDor
{
	/// <summary>
	/// A character of novel text shown through its own GameObject with a TextMesh Pro text. The
	/// GameObject is active only while the text is in use, not held and on display.
	/// </summary>
	public class TextMeshProText : FontText
	{
		private readonly GameObject gameObject;
		private readonly TextMeshPro textMesh;
		private NovelLayer parentLayer;
		private Color32 color = new Color32(255, 255, 255, 255);
		private bool isHold;
		private bool isActive = true;
		private bool isDisplay = true;

		public TextMeshProText()
		{
			gameObject = new GameObject("TextMeshProText");
			textMesh = gameObject.AddComponent<TextMeshPro>();
		}

		/// <summary>
		/// The colour tints the layer's colour (the script's colour and alpha). Its own alpha is
		/// left to the hold and display state, because the layout keeps it at 0 both while a
		/// character waits and after it has appeared.
		/// </summary>
		public override Color32 Color
		{
			get { return color; }
			set
			{
				color = value;
				var layerColor = parentLayer != null ? parentLayer.Status.Color : new Color32(255, 255, 255, 255);
				textMesh.color = new Color32((byte)(color.r * layerColor.r / 255), (byte)(color.g * layerColor.g / 255), (byte)(color.b * layerColor.b / 255), layerColor.a);
			}
		}

		public override bool IsHold
		{
			get { return isHold; }
			set
			{
				isHold = value;
				UpdateActive();
			}
		}

		public override void SetText(string text)
		{
			textMesh.text = text;
		}

		public override void SetFontSize(int fontSize)
		{
			textMesh.fontSize = fontSize;
		}

		/// <summary>
		/// The layer's text area has its top-left corner at its position, with Y upward, so Y
		/// measured down in the area is subtracted from it.
		/// </summary>
		public override void SetPosition(Vector3 position)
		{
			var area = parentLayer != null ? parentLayer.TextArea : Rect.zero;
			gameObject.transform.localPosition = new Vector3(area.x + position.x, area.y - position.y, position.z);
		}

		public override void SetStatusDisplay(bool display)
		{
			isDisplay = display;
			UpdateActive();
		}

		/// <summary>
		/// The text manager hides a text it pools and shows it again when it hands it out.
		/// </summary>
		public void SetActive(bool active)
		{
			isActive = active;
			UpdateActive();
		}

		/// <summary>
		/// The text's object goes under the layer's object; null leaves it at the root.
		/// </summary>
		public void SetParentLayer(NovelLayer layer)
		{
			parentLayer = layer;
			gameObject.transform.SetParent(layer != null ? layer.BaseGameObject.transform : null, false);
		}

		public void Dispose()
		{
			Object.Destroy(gameObject);
		}

		private void UpdateActive()
		{
			gameObject.SetActive(isActive && isDisplay && !isHold);
		}
	}
}
