using System;
using UnityEngine;

/// <summary>
/// テスト用クラス
/// </summary>
public class CsScrollViewTest : CsScrollView
{
	// Use this for initialization
	protected override void Start ()
	{		
		// base.Start must run first so that Content is resolved before CreateContent.
		base.Start();

		Initialize();
	}
	
	// Update is called once per frame
	protected override void Update()
	{
		base.Update();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void Initialize()
    {
		for(int i = 0; i < 30; ++i)
        {
			var c = CreateContent();
			c.Size = new Vector2(200.0f, 20.0f);
			c.Text = String.Format("Text : {0}", i);

			// CreateContent does not register the entry, so it is added here for Layout and
			// ClearContents to see.
			Contents.Add(c);
        }

		// レイアウト
		Layout();
    }

	/// <summary>
	/// ボタン押下イベント
	/// </summary>
	/// <param name="sender">送信者</param>
	public override void OnButtonClick(CsContent sender)
    {
		Debug.Log(sender.Text);
    }
}
