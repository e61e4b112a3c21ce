/*
 * A scroll view that reads its own size and finds its Viewport and Content children by name in
 * Start. Layout then stacks its contents vertically inside Content.
 */
using UnityEngine;

/// <summary>
/// スクロールビュークラス
/// </summary>
public class CsScrollView : CsContentOwner
{
	protected GameObject ScrollView;
	protected GameObject Viewport;
	protected RectTransform Rect;

	// Use this for initialization
	protected override void Start ()
	{
		base.Start();

		Rect = gameObject.GetComponent<RectTransform>();
		if (Rect != null)
        {
			Size = Rect.rect.size;
		}

		ScrollView = gameObject;
		Viewport = FindGameObject("Viewport");
		Content = FindGameObject(Viewport, "Content");
		ContentRect = Content.gameObject.GetComponent<RectTransform>();
	}
	
	// Update is called once per frame
	protected override void Update()
	{
		base.Update();
	}

	/// <summary>
	/// レイアウト
	/// </summary>
	public void Layout()
    {
		var pos = Vector2.zero;

		foreach(var c in Contents)
        {
			var size = c.Size;

			var p = pos;
			p.x = 0;
			// Each entry is centred half its height below the running offset, so heights 20 and 30
			// give centres at -10 and -35 and a Content height of 50.
			p.y -= size.y / 2.0f;

			c.Position = p;

			pos.y -= size.y;
        }

		var tmp = ContentRect.sizeDelta;
		tmp.y = -pos.y;

		ContentRect.sizeDelta = tmp;
	}
}
