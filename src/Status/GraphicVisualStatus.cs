using System.Collections.Generic;
using UnityEngine;

namespace DalraDor.Status
{
	/// <summary>
	/// グラフィックの表示状態: adds the rectangles the picture covers on its plane's VRAM.
	/// </summary>
	public class GraphicVisualStatus : CommonVisualStatus
	{
		public List<RectInt> RectangleList = new List<RectInt>();
		public bool isUpdateVram;

		public override void Copy(CommonVisualStatus src)
		{
			base.Copy(src);
			if (src is GraphicVisualStatus graphic)
			{
				RectangleList = new List<RectInt>(graphic.RectangleList);
			}
		}
	}
}
