using System.Collections.Generic;
using DalraDor;
using UnityEngine;

/// <summary>
/// コンテンツのオーナー
/// </summary>
public class CsContentOwner : MonoBehaviour
{
    public string Name { get; protected set; }
    public GameObject Content { get; protected set; }
    public RectTransform ContentRect { get; protected set; }
    public Vector2 Size { get; protected set; } = new Vector2();

    public List<CsContent> Contents { get; protected set; } = new List<CsContent>();

    // Use this for initialization
    protected virtual void Start()
    {

    }

    // Update is called once per frame
    protected virtual void Update()
    {

    }

    /// <summary>
    /// 指定した名前のゲームオブジェクトを検索
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    protected GameObject FindGameObject(string name)
    {
        // Searches children by name or path and returns null when nothing matches.
        return transform.Find(name)?.gameObject;
    }

    /// <summary>
    /// 指定した名前のゲームオブジェクトを検索（指定オブジェクト配下を検索）
    /// </summary>
    /// <param name="go"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    protected GameObject FindGameObject(GameObject go, string name)
    {
        return go.transform.Find(name)?.gameObject;
    }

    /// <summary>
    /// コンテンツを作る
    /// </summary>
    /// <returns></returns>
    protected CsContent CreateContent()
    {
        var name = "Contents";

        // Content must already be assigned, which CsScrollView does in Start. The new entry is not
        // added to Contents, so the caller must add it.
        var child = Content.CreateChild(name).AddComponent<CsContent>();
        child.Initialize(this);

        return child;
    }

    /// <summary>
    /// コンテンツを消去
    /// </summary>
    public void ClearContents()
    {
        // 子を消去する
		foreach(var c in Contents)
        {
			// Each entry destroys its text child and itself. The list is emptied afterwards so
			// that no destroyed entry stays referenced.
			c.Dispose();
        }

		Contents.Clear();
    }

	/// <summary>
	/// ボタン押下イベント
	/// </summary>
	/// <param name="sender">送信者</param>
	public virtual void OnButtonClick(CsContent sender)
    {

    }
}
