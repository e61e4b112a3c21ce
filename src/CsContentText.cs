/*
 * A UI text child of a content entry. Text and Size store their values and apply them only once
 * Start has added the RectTransform and Text components. Values set earlier through Initialize
 * therefore take effect in Start, which also sets white, 16-point, centred Arial styling.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// コンテンツクラス
/// </summary>
public class CsContentText : MonoBehaviour
{	
	protected CsContent Parent;
	protected RectTransform Rect;
	protected Text TextComponent;
	
	/// <summary>
	/// This default size holds until the owning content pushes its own Size.
	/// </summary>
	private Vector2 _Size = new Vector2(200.0f, 100.0f);
	private string _Text;

	public string Text { get { return _Text; } set { _Text = value; SetText(value); } }
	public Vector2 Size { get { return _Size; } set { _Size = value; SetSize(value); } }

	public void Dispose()
    {
		// 自身を削除する
		Destroy(gameObject);
	}

	// Use this for initialization
	void Start ()
	{		
		Rect = gameObject.AddComponent<RectTransform>();
		TextComponent = gameObject.AddComponent<Text>();

		// RectTransformの調整
		// X軸＆Y軸が繋がっているので零で強制的にあっせいする必要がある
		Rect.transform.localPosition = Vector3.zero;
		Rect.transform.localScale    = Vector3.one;

		SetText(Text);
		SetSize(Size);

		var t = TextComponent;
		t.color = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 1.0f);
		t.fontSize = 16;
		t.alignment = TextAnchor.MiddleCenter;
		t.font = (Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font);
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="parent"></param>
	public void Initialize(CsContent parent, string str = null)
	{
		Parent = parent;

		Text = str;
	}
	
	/// <summary>
	/// テキスト文の設定
	/// </summary>
	/// <param name="str">テキスト文</param>
	private void SetText(string str)
    {
		// Null is shown as an empty string, while _Text itself still holds the null.
		if(str == null)
        {
			str = "";
        }

		var t = TextComponent;
		// Before Start there is no Text component yet, so the stored _Text is applied later from
		// Start.
		if (t != null)
        {
			t.text = str;
        }
	}
	
	/// <summary>
	/// サイズの設定
	/// </summary>
	/// <param name="size"></param>
	private void SetSize(Vector2 size)
    {
		if (Rect != null)
        {
			Rect.sizeDelta = size;
        }
	}
}
