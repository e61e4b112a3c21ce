/*
 * A clickable UI entry that can own a text child and passes its clicks to its owner. Initialize
 * stores the owner, and it must run before any click arrives. Size, Position and Text can all be
 * set before Start, because the setters only store their values until Start has added the
 * RectTransform, renderer, layout element and Button, and Start then applies them.
 */
using DalraDor;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// コンテンツクラス
/// </summary>
public class CsContent : MonoBehaviour
{	
	protected CsContentOwner Parent;
	protected RectTransform Rect;
	protected CanvasRenderer CanvasRenderer;
	protected Image Image;
	protected LayoutElement LayoutElement;
	protected Button Button;

	protected CsContentText ContentText;

	private Vector2 _Position = new Vector2();
	private Vector2 _Size = new Vector2();

	/// <summary>
	/// Returns null until a text has been set.
	/// </summary>
	public string Text { get { return ContentText?.Text; } set { SetText(value); } }
	public Vector2 Position { get { return _Position; } set { _Position = value; SetPosition(value); } }
	public Vector2 Size { get { return _Size; } set { _Size = value; SetSize(value); } }

	public void Dispose()
	{
		// 自身を削除する
		ContentText?.Dispose();
		Destroy(gameObject);
	}

	// Use this for initialization
	protected virtual void Start ()
	{		
		Rect = gameObject.AddComponent<RectTransform>();
		CanvasRenderer = gameObject.AddComponent<CanvasRenderer>();
		LayoutElement = gameObject.AddComponent<LayoutElement>();

		// RectTransformの調整
		// X軸＆Y軸が繋がっているので零で強制的にあっせいする必要がある
		Rect.transform.localPosition = Vector3.zero;
		Rect.transform.localScale    = Vector3.one;

		// Size must be applied before Position, because SetPosition reads Size.x to shift the rect
		// by half its width.
		SetSize(Size);
		SetPosition(Position);
		
		{
			Button = gameObject.AddComponent<Button>();

			Button.onClick.AddListener(OnClick);
		}
	}
	
	// Update is called once per frame
	protected virtual void Update ()
	{
		
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="parent"></param>
	public void Initialize(CsContentOwner parent)
	{
		Parent = parent;

		InitializeParam();
	}

	/// <summary>
	/// 初期化（＋パラメータ調整）
	/// </summary>
	protected virtual void InitializeParam()
	{
		
	}

	/// <summary>
	/// ボタン押下イベント
	/// </summary>
	private void OnClick()
    {
		// イベントを発信する
		Parent.OnButtonClick(this);
	}

	/// <summary>
	/// テキストを作る
	/// </summary>
	/// <param name="str">テキスト文</param>
	/// <returns>テキスト</returns>
	public CsContentText CreateText(string str)
	{
		var child = gameObject.CreateChild(str).AddComponent<CsContentText>();
		child.Initialize(this, str);
		return child;
	}

	/// <summary>
	/// テキスト文の設定
	/// </summary>
	/// <param name="str">テキスト文</param>
	private void SetText(string str)
    {
		// Only the first assignment creates the text child, with this string; later assignments
		// update that same child.
		if(ContentText == null)
        {
			// テキスト生成
			ContentText = CreateText(str);
			return;
        }

		ContentText.Text = str;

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

		// Keeps the text child the same size as this content, so a child made before Start is
		// resized here when Start calls SetSize.
		if(ContentText != null)
		{
			ContentText.Size = size;
		}

	}

	/// <summary>
	/// 位置の設定
	/// </summary>
	/// <param name="pos"></param>
	private void SetPosition(Vector2 pos)
    {
		// 左上固定に合わせる
		transform.localPosition = Vector3.zero;

		if (Rect != null)
		{
			// Shifts right by half the width, so Size (200, 20) with pos (0, -10) puts the rect
			// centre at (100, -10).
			pos.x += this.Size.x / 2.0f;
			Rect.localPosition = pos;
		}
	}
}
