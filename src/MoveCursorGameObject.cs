using UnityEngine;

/// <summary>
/// フロー内容:カーソルを指定した位置に移動させる
/// このゲームオブジェクトを生成するだけ
/// 移動完了後はゲームオブジェクトは自壊
/// </summary>
public class MoveCursorGameObject : MonoBehaviour
{
    // カーソルを移動させる座標
    private Vector2 cursorPosition;
    // 残りの移動回数
    private int remain;

    /// <summary>
    /// 指定した座標にカーソルを移動させる
    /// </summary>
    /// <param name="pos">移動先座標</param>
    public void ToPosition(Vector2 pos)
    {
        // 移動先の座標
        cursorPosition = pos;
        // 残り回数を10回に設定する
        remain = 10;
    }

    // 現在のカーソル位置（常に零を返す）
    public static Vector2 GetCurrentPosition()
    {
        // No state is read here, so the result does not depend on ToPosition or on any instance,
        // and callers always receive the origin.
        return Vector2.zero;
    }

    // Use this for initialization
    void Start()
    {
        // 生成直後に自壊する
        Destroy(gameObject);
    }

    // Update is called once per frame
    void Update()
    {
       
    }
}
