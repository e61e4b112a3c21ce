/*
 * Routes graphic commands, each addressed by a string key, to graphics kept in a shared keyed
 * store taken from KeyManager's GraphicManager instance. Most per-key commands look the graphic
 * up, do nothing on a null result, and otherwise forward to a setter. Each array overload repeats
 * its single-key form for every key. Load, preload, color-box and create commands make sure an
 * atlas-texture graphic sits under the key, and removal takes out only that type. Update applies
 * status once for graphics flagged for manual update, clearing refreshes a linked plane, and the
 * attribute queries return zeros when nothing is found.
 */
using System.Collections.Generic;
using UnityEngine;
using DalraDor.Utility;
using DalraDor.Status;

namespace DalraDor.Controller
{
    /// <summary>
    /// グラフィックスのレイヤーコントローラ.
    /// </summary>
    public class GraphicController : SingletonClass<GraphicController>
    {
        /// <summary>
        /// 初期化.
        /// </summary>
        public void Initialize()
        {
        }

        #region Graphic 汎用

        /// <summary>
        /// グラフィックスを初期化させる.
        /// </summary>
        /// <param name="graphic">初期化を行うグラフィックス</param>
        private void ClearGraphic(CsGraphic graphic)
        {
            // The graphic is cleared before its linked plane is refreshed.
            graphic.ClearGraphic();
            // Only a link that casts to CsPlane is refreshed; no link, or a link of another type,
            // skips this step.
            CsPlane plane = graphic.GetLinkPlane() as CsPlane;
            if (plane != null)
            {
                // The plane first updates its linked graphic and is then invalidated, in that
                // order.
                plane.UpdateLinkGraphic();
                plane.Invalidate();
            }
        }

        /// <summary>
        /// 継続動作以外の動作を終了させる.
        /// </summary>
        public void TerminateOneshotMotion()
        {
            // Only graphics without a continuation motion that still hold motions are ended.
            foreach (CsGraphic plane in (this.graphicManager.Values))
            {
                if (plane.IsIncludeContinuation == false && plane.GetMotionList().Count > 0)
                {
                    // The order is zero-time update, terminate, zero-time update, clear, then
                    // status update. Status is therefore rebuilt after the motions are gone.
                    plane.UpdateMotion(0.0f);
                    plane.TerminateMotion();
                    plane.UpdateMotion(0.0f);
                    plane.ClearMotion();
                    plane.UpdateStatus();
                }
            }
        }

        /// <summary>
        /// 全てのグラフィックスの状態を更新する.
        /// </summary>
        public void UpdateStatus()
        {
            // Applies status on every graphic, whatever its manual-update flag; Update handles
            // only the flagged ones.
            foreach (CsGraphic plane in (this.graphicManager.Values))
            {
                plane.UpdateStatus();
            }
        }

        /// <summary>
        /// 全てのグラフィックスの更新保留状態を設定する.
        /// </summary>
        /// <param name="stay">更新を保留する場合はtrue</param>
        public void StayUpdateStatus(bool stay)
        {
            foreach (CsGraphic plane in (this.graphicManager.Values))
            {
                // Writes the same value straight to each graphic's public field, so graphics
                // created after this call are not affected.
                plane.stayUpdate = stay;
            }
        }

        /// <summary>
        /// 継続動作以外の動作が終了しているかを判定する.
        /// </summary>
        /// <returns>全ての動作中グラフィックスが継続動作の場合はtrueを返す</returns>
        public bool IsTerminateOneshotMotion()
        {
            // Returns false at the first graphic without a continuation motion that has not
            // terminated. An empty store gives true.
            foreach (CsGraphic plane in (this.graphicManager.Values))
            {
                if (plane.IsIncludeContinuation == false && plane.IsTerminateMotion == false)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 全てのグラフィックスを一時的に非表示にする.
        /// </summary>
        /// <param name="hide">非表示にする場合はtrue</param>
        public void TemporaryHideAll(bool hide)
        {
            // The flag goes to every graphic, and false undoes an earlier hide.
            foreach (CsGraphic plane in (this.graphicManager.Values))
            {
                plane.TemporaryHide(hide);
            }
        }

        /// <summary>
        /// 既定値を登録する.
        /// </summary>
        /// <param name="key">登録を行うグラフィックスのキー</param>
        /// <param name="anchor">アンカーポイント</param>
        /// <param name="position">座標値</param>
        public void InsertDefaultParam(string key, Vector3 anchor, Vector3 position)
        {
            // Queues the same three entries as the plane controller: base with the anchor's x and
            // y, pri with the anchor's z, and pos with the position's x and y.
            CsGraphic gr = this.graphicManager[key];
            if (gr != null)
            {
                string[] values = new string[3];
                values[0] = "base";
                // Each value is truncated toward zero before formatting, so 7.9 becomes 7 and -7.9
                // becomes -7.
                values[1] = ((int)anchor.x).ToString();
                values[2] = ((int)anchor.y).ToString();
                gr.InsertTopMotion(values);

                values[0] = "pri";
                values[1] = ((int)anchor.z).ToString();
                // The pri entry has one value, so the third slot is emptied instead of keeping the
                // base y.
                values[2] = string.Empty;
                gr.InsertTopMotion(values);

                values[0] = "pos";
                values[1] = ((int)position.x).ToString();
                values[2] = ((int)position.y).ToString();
                gr.InsertTopMotion(values);
            }
        }

        /// <summary>
        /// グラフィックスの更新処理.
        /// </summary>
        public void Update()
        {
            //マニュアル更新を行うグラフィックスに対して、更新を行う。
            foreach (CsGraphic plane in (this.graphicManager.Values))
            {
                // Graphics whose visual status set is not a GraphicVisualStatusSet are skipped.
                GraphicVisualStatusSet vss = plane.VisualStatusSet as GraphicVisualStatusSet;
                if (vss != null && vss.IsManualUpdate)
                {
                    plane.UpdateStatus();
                    // The flag is reset after the update, so one request produces exactly one
                    // status update on the next call.
                    vss.IsManualUpdate = false;
                }
            }
        }
        #endregion

        #region Graphic Command

        /// <summary>
        /// 全てのグラフィックスを削除する.
        /// </summary>
        public void CommandRemoveAll()
        {
            // Keys are copied to an array first, so the loop does not enumerate the key collection
            // while CommandRemove deletes entries from it.
            string[] keys = new string[this.graphicManager.Keys.Count];
            this.graphicManager.Keys.CopyTo(keys, 0);
            foreach (string key in keys)
            {
                // Entries that are not atlas textures stay in place, because CommandRemove removes
                // only that type.
                this.CommandRemove(key);
            }
        }

        /// <summary>
        /// グラフィックスを削除する.
        /// </summary>
        /// <param name="key">削除を行うグラフィックスのキー</param>
        public void CommandRemove(string key)
        {
            // Only a CsGraphicAtrasTexture is disposed and removed; a key holding another graphic
            // type, or nothing, is ignored.
            CsGraphicAtrasTexture plane = this.graphicManager[key] as CsGraphicAtrasTexture;
            if (plane != null)
            {
                // The graphic is disposed first and then removed under the same key.
                plane.Dispose();

                this.graphicManager.Remove(key);
            }
        }

        /// <summary>
        /// グラフィックスを作成する.
        /// </summary>
        /// <param name="key">作成を行うグラフィックスのキー</param>
        public void CommandCreate(string key)
        {
            // An existing atlas texture is kept as it is.
            if (this.graphicManager[key] as CsGraphicAtrasTexture != null)
            {
                return;
            }

            // Any other entry under the key is replaced by a new, empty atlas texture.
            CsGraphicAtrasTexture temp = new CsGraphicAtrasTexture();
            this.graphicManager[key] = temp;
        }

        /// <summary>
        /// 全てのグラフィックスを初期化する.
        /// </summary>
        public void CommandClearAll(GraphicType type)
        {
            // Only the keys the manager lists for the given type are cleared, and each one goes
            // through the null-checked single-key path.
            IReadOnlyList<string> keys = this.graphicManager.GetTypeKeys(type);
            foreach (string key in keys)
            {
                this.CommandClear(key);
            }
        }

        /// <summary>
        /// グラフィックスを初期化する.
        /// </summary>
        /// <param name="key">初期化を行うグラフィックスのキー</param>
        public void CommandClear(string key)
        {
            // ClearGraphic dereferences its argument without checking, so it is called only when
            // the key refers to a graphic.
            CsGraphic plane = this.graphicManager[key];
            if (plane != null)
            {
                this.ClearGraphic(plane);
            }
        }

        /// <summary>
        /// グラフィックスにアンカーを設定する.
        /// </summary>
        /// <param name="key">設定を行うグラフィックスのキー</param>
        /// <param name="position">アンカー座標</param>
        public void CommandBase(string key, Vector3 position)
        {
            // As with the other per-key setters, a null lookup result makes this a no-op.
            CsGraphic plane = this.graphicManager[key];
            if (plane != null)
            {
                plane.SetStatusAnchor(position);
            }
        }

        /// <summary>
        /// グラフィックスにアンカーを設定する.
        /// </summary>
        /// <param name="key">設定を行うグラフィックスのキー</param>
        /// <param name="position">アンカー座標</param>
        public void CommandBase(string key, VectorMask position)
        {
            // The VectorMask overloads forward to the VectorMask setters; the array overloads take
            // only Vector3.
            CsGraphic plane = this.graphicManager[key];
            if (plane != null)
            {
                plane.SetStatusAnchor(position);
            }
        }

        /// <summary>
        /// グラフィックスの座標を設定する.
        /// </summary>
        /// <param name="key">設定を行うグラフィックスのキー</param>
        /// <param name="position">設定を行う座標</param>
        public void CommandPosition(string key, Vector3 position)
        {
            // Sets the position outright, whereas CommandShift passes an offset instead.
            CsGraphic plane = this.graphicManager[key];
            if (plane != null)
            {
                plane.SetStatusPosition(position);
            }
        }

        /// <summary>
        /// グラフィックスの座標を設定する.
        /// </summary>
        /// <param name="key">設定を行うグラフィックスのキー</param>
        /// <param name="position">設定を行う座標</param>
        public void CommandPosition(string key, VectorMask position)
        {
            CsGraphic plane = this.graphicManager[key];
            if (plane != null)
            {
                plane.SetStatusPosition(position);
            }
        }

        /// <summary>
        /// グラフィックスの拡大率を設定する.
        /// </summary>
        /// <param name="key">設定を行うグラフィックスのキー</param>
        /// <param name="scale">設定を行う拡大率</param>
        public void CommandScale(string key, Vector3 scale)
        {
            // The scale vector is forwarded unchanged.
            CsGraphic plane = this.graphicManager[key];
            if (plane != null)
            {
                plane.SetStatusScale(scale);
            }
        }

        /// <summary>
        /// グラフィックスの拡大率を設定する.
        /// </summary>
        /// <param name="key">設定を行うグラフィックスのキー</param>
        /// <param name="scale">設定を行う拡大率</param>
        public void CommandScale(string key, VectorMask scale)
        {
            CsGraphic plane = this.graphicManager[key];
            if (plane != null)
            {
                plane.SetStatusScale(scale);
            }
        }

        /// <summary>
        /// グラフィックスのアルファ値を設定する.
        /// </summary>
        /// <param name="key">設定を行うグラフィックスのキー</param>
        /// <param name="blendRatio">設定を行うアルファ値</param>
        public void CommandBlend(string key, float blendRatio)
        {
            CsGraphic plane = this.graphicManager[key];
            if (plane != null)
            {
                // Keeps the current RGB and sets only the alpha.
                Color32 color = plane.Status.Color;
                // Mathf.Lerp clamps the ratio to 0..1, and the byte cast truncates, so 0.25 gives
                // 63 and 2 gives 255.
                color.a = (byte)Mathf.Lerp(0.0f, 255.0f, blendRatio);
                plane.SetStatusColor(color);
            }
        }

        /// <summary>
        /// グラフィックスの表示状態を設定する.
        /// </summary>
        /// <param name="key">設定を行うグラフィックスのキー</param>
        /// <param name="isDisplay">表示する場合はtrue</param>
        public void CommandDisp(string key, bool isDisplay)
        {
            CsGraphic plane = this.graphicManager[key];
            if (plane != null)
            {
                // The display flag is forwarded as given.
                plane.SetStatusDisplay(isDisplay);
            }
        }

        /// <summary>
        /// グラフィックスの遅延設定.
        /// 現在は未使用
        /// </summary>
        /// <param name="key">設定を行うグラフィックスのキー</param>
        /// <param name="second">遅延設定をする際の秒数</param>
        public void CommandDelay(string key, float second)
        {
        }

        /// <summary>
        /// グラフィックスのデータをキャプチャーする.
        /// 現在は未使用
        /// </summary>
        /// <param name="key">キャプチャーを行うグラフィックスのキー</param>
        /// <param name="param">キャプチャー用引数</param>
        public void CommandGet(string key, string param)
        {
        }

        /// <summary>
        /// グラフィックスのクローンを行う.
        /// 現在は未使用
        /// </summary>
        /// <param name="destinationKey">コピー先のキー</param>
        /// <param name="sourceKey">コピー元のキー</param>
        public void CommandClone(string destinationKey, string sourceKey)
        {
        }

        /// <summary>
        /// グラフィックスの座標に加算する.
        /// </summary>
        /// <param name="key">加算を行うグラフィックスのキー</param>
        /// <param name="offsetPosition">加算する座標</param>
        public void CommandShift(string key, Vector3 offsetPosition)
        {
            CsGraphic plane = this.graphicManager[key];
            if (plane != null)
            {
                // The offset goes to SetStatusShift, whereas CommandPosition sets the coordinate
                // outright.
                plane.SetStatusShift(offsetPosition);
            }
        }

        /// <summary>
        /// グラフィックスの座標に加算する.
        /// </summary>
        /// <param name="key">加算を行うグラフィックスのキー</param>
        /// <param name="offsetPosition">加算する座標</param>
        public void CommandShift(string key, VectorMask offsetPosition)
        {
            CsGraphic plane = this.graphicManager[key];
            if (plane != null)
            {
                plane.SetStatusShift(offsetPosition);
            }
        }

        /// <summary>
        /// グラフィックスに動作を予約する.
        /// </summary>
        /// <param name="key">設定を行うグラフィックスのキー</param>
        /// <param name="motionParam">動作用のパラメータ</param>
        public void CommandMotion(string key, string motionParam)
        {
            CsGraphic plane = this.graphicManager[key];
            if (plane != null)
            {
                // The motion string is passed to the graphic without being parsed here.
                plane.SetMotion(motionParam);
            }
        }

        /// <summary>
        /// グラフィックスの描画対象を3D背景レイヤーに変更する.
        /// </summary>
        /// <param name="key">描画対象を変更するグラフィックスのキー</param>
        public void CommandTargetLayer3D(string key)
        {
            CsGraphic plane = this.graphicManager[key];
            if (plane != null)
            {
                // Switches the draw target to the 3D layer, and CommandTargetLayer2D switches it
                // to the 2D layer.
                plane.SetTargetLayer3D();
            }
        }

        /// <summary>
        /// グラフィックスの描画対象を2Dレイヤーに変更する.
        /// </summary>
        /// <param name="key">描画対象を変更するグラフィックスのキー</param>
        public void CommandTargetLayer2D(string key)
        {
            CsGraphic plane = this.graphicManager[key];
            if (plane != null)
            {
                plane.SetTargetLayer2D();
            }
        }

        /// <summary>
        /// グラフィックスにプレーンを紐づける.
        /// </summary>
        /// <param name="key">紐づけを行うグラフィックスのキー</param>
        /// <param name="plkey">紐づけを行うプレーンのキー</param>
        public void CommandPl(string key, string plkey)
        {
            CsGraphic plane = this.graphicManager[key];
            if (plane != null)
            {
                // A null plane key clears the link.
                if (plkey == null)
                {
                    plane.ResetLinkPlane();
                }
                else
                {
                    // When SetLinkPlane reports failure, the same ResetLinkPlane call as for a
                    // null key runs.
                    if (plane.SetLinkPlane(plkey) == false)
                    {
                        plane.ResetLinkPlane();
                    }
                }
            }
        }

        /// <summary>
        /// グラフィックスの動作を停止する.
        /// </summary>
        /// <param name="key">動作停止させるグラフィックスのキー</param>
        public void CommandStop(string key)
        {
            CsGraphic plane = this.graphicManager[key];
            if (plane != null)
            {
                // The sequence is terminate, zero-time update, then clear. Unlike
                // TerminateOneshotMotion, no status update follows, and continuation motions are
                // stopped too.
                plane.TerminateMotion();
                plane.UpdateMotion(0.0f);
                plane.ClearMotion();
            }
        }
        #endregion

        #region CsGraphicAtrasTexture Command

        /// <summary>
        /// グラフィックスに画像を読み込ませる.
        /// </summary>
        /// <param name="key">読み込みを行うグラフィックスのキー</param>
        /// <param name="fileName">読み込ませる画像</param>
        /// <param name="attribute">読み込みを行うグラフィックスの反転情報</param>
        public void CommandLoad(string key, string fileName, ImageFlipAttribute attribute = null)
        {
            // Reuses the atlas texture under the key, or builds one that replaces any other
            // graphic type.
            CsGraphicAtrasTexture temp = this.graphicManager[key] as CsGraphicAtrasTexture;
            if (temp == null)
            {
                temp = new CsGraphicAtrasTexture();
            }

            // A missing flip attribute becomes a default ImageFlipAttribute, so SetStatusFileName
            // always receives one.
            if (attribute == null)
            {
                attribute = new ImageFlipAttribute();
            }
            temp.SetStatusFileName(fileName, attribute);
            // Status is applied right away here; CommandPreLoad stores the same file name without
            // this update.
            temp.UpdateStatus();
            // The graphic is stored after setup, replacing the previous entry under the key.
            this.graphicManager[key] = (temp);
        }

        /// <summary>
        /// グラフィックスに画像を読み込ませる.
        /// </summary>
        /// <param name="key">読み込みを行うグラフィックスのキー</param>
        /// <param name="fileName">読み込ませる画像</param>
        /// <param name="attribute">読み込みを行うグラフィックスの反転情報</param>
        public void CommandPreLoad(string key, string fileName, ImageFlipAttribute attribute = null)
        {
            CsGraphicAtrasTexture temp = this.graphicManager[key] as CsGraphicAtrasTexture;
            if (temp == null)
            {
                temp = new CsGraphicAtrasTexture();
            }

            if (attribute == null)
            {
                attribute = new ImageFlipAttribute();
            }
            // Works like CommandLoad, except that no status update runs.
            temp.SetStatusFileName(fileName, attribute);
            this.graphicManager[key] = (temp);
        }

        /// <summary>
        /// グラフィックスに矩形の画像を読み込ませる.
        /// </summary>
        /// <param name="key">読み込みを行うグラフィックスのキー</param>
        /// <param name="color">矩形の色</param>
        /// <param name="size">矩形の幅と高さ</param>
        public void CommandColorBox(string key, Color32 color, Vector2 size)
        {
            CsGraphicAtrasTexture temp = this.graphicManager[key] as CsGraphicAtrasTexture;
            if (temp == null)
            {
                temp = new CsGraphicAtrasTexture();
            }

            // Sets a solid box of the given color and width and height in place of an image, and
            // no status update runs here.
            temp.SetStatusColorBox(color, size);
            this.graphicManager[key] = (temp);
        }

        /// <summary>
        /// グラフィックスに色調を設定する.
        /// </summary>
        /// <param name="key">色調を設定するグラフィックスのキー</param>
        /// <param name="tone">設定する色調</param>
        /// <param name="reset">コマンド実行後に色調をリセットする場合はtrue、継続する場合はfalse</param>
        public void CommandTone(string key, Color tone, bool reset)
        {
            CsGraphic plane = this.graphicManager[key];
            if (plane != null)
            {
                // The tone is applied first.
                plane.SetStatusTone(tone);
                // The reset flag is stored as the graphic's enableAutoTone.
                plane.enableAutoTone = reset;
            }
        }

        /// <summary>
        /// グラフィックスに色調を事前に設定する.
        /// </summary>
        /// <param name="key">色調を設定するグラフィックスのキー</param>
        /// <param name="tone">設定する色調</param>
        public void CommandPreTone(string key, Color tone)
        {
            // Only atlas textures take a pre-tone, and any other type under the key is ignored.
            CsGraphicAtrasTexture plane = this.graphicManager[key] as CsGraphicAtrasTexture;
            if (plane != null)
            {
                // The same tone is set both as the current status tone and as the pre-tone.
                plane.SetStatusTone(tone);
                plane.SetPreTone(tone);
            }
        }

        /// <summary>
        /// グラフィックスの透過処理を設定する.
        /// </summary>
        /// <param name="key">設定を行うグラフィックスのキー</param>
        /// <param name="mode">透過処理</param>
        public void CommandMode(string key, CsGraphic.ColorMode mode)
        {
            CsGraphic plane = this.graphicManager[key];
            if (plane != null)
            {
                // The graphic's file is reloaded after the mode is set.
                plane.SetColorMode(mode);
                plane.ReloadFile();
            }
        }

        /// <summary>
        /// グラフィックスのぼかし処理を設定する.
        /// </summary>
        /// <param name="key">設定を行うグラフィックスのキー</param>
        /// <param name="level">設定するぼかし度合い</param>
        public void CommandBlur(string key, float level)
        {
            CsGraphic plane = this.graphicManager[key];
            if (plane != null)
            {
                // The blur level is forwarded unchanged.
                plane.SetBlurLevel(level);
            }
        }

        /// <summary>
        /// グラフィックスの属性情報を取得する.
        /// </summary>
        /// <param name="key">情報を取得するグラフィックスのキー</param>
        /// <param name="id">情報を取得する属性情報のID</param>
        /// <param name="x">X軸位置</param>
        /// <param name="y">Y軸位置</param>
        /// <param name="width">reserved</param>
        /// <param name="height">reserved</param>
        /// <param name="color">reserved</param>
        public void CommandAttr(string key, int id, out int x, out int y, out int width, out int height, out int color)
        {
            // All out values start at zero because C# requires them to be set on every path. A
            // missing graphic or attribute id therefore returns all zeros.
            x = 0;
            y = 0;
            width = 0;
            height = 0;
            color = 0;
            CsGraphic plane = this.graphicManager[key];
            if (plane != null)
            {
                // The attribute's values are copied as stored, with no anchor or position
                // adjustment; CommandAttpos applies those.
                CsGraphic.AttributeInfo attribute = plane.GetAttribute(id);
                if (attribute != null)
                {
                    x = attribute.x;
                    y = attribute.y;
                    width = attribute.width;
                    height = attribute.height;
                    color = attribute.color;
                }
            }
        }

        /// <summary>
        /// グラフィックスの属性情報を取得する.
        /// </summary>
        /// <param name="key">情報を取得するグラフィックスのキー</param>
        /// <param name="id">情報を取得する属性情報のID</param>
        /// <param name="x">X軸位置</param>
        /// <param name="y">Y軸位置</param>
        public void CommandAttpos(string key, int id, out int x, out int y)
        {
            // Both outputs start at zero and stay zero when the graphic or the attribute is
            // missing.
            x = 0;
            y = 0;
            CsGraphic plane = this.graphicManager[key];
            if (plane != null)
            {
                CsGraphic.AttributeInfo attribute = plane.GetAttribute(id);
                if (attribute != null)
                {
                    Vector2 anchorPoint;

                    // Atlas textures measure from their image anchor, while other graphics use the
                    // status anchor with its z dropped by the Vector2 cast.
                    CsGraphicAtrasTexture ga = plane as CsGraphicAtrasTexture;
                    if (ga != null)
                    {
                        anchorPoint = ga.GetImageAnchor();
                    }
                    else
                    {
                        anchorPoint = (Vector2)plane.Status.Anchor;
                    }
                    Vector3 tmpPos = plane.Status.Position;
                    // Converts the attribute point from anchor-relative to placed coordinates. An
                    // attribute at (40, 30), anchor (20, 10) and position (100, 200) give x = 40 -
                    // 20 + 100 = 120 and y = 30 - 10 + 200 = 220. The int cast truncates toward
                    // zero.
                    x = (int)((attribute.x - anchorPoint.x) + tmpPos.x);
                    y = (int)((attribute.y - anchorPoint.y) + tmpPos.y);
                }
            }
        }
        #endregion

        #region CsGraphic Command Overload

        /// <summary>
        /// グラフィックスを削除する.
        /// </summary>
        /// <param name="key">削除を行うグラフィックスのキー</param>
        public void CommandRemove(string[] keys)
        {
            // Each key is handled independently. An empty array does nothing, and a null array
            // throws when enumerated.
            foreach (string key in keys)
            {
                this.CommandRemove(key);
            }
        }

        /// <summary>
        /// グラフィックスを初期化する.
        /// </summary>
        /// <param name="key">初期化を行うグラフィックスのキー</param>
        public void CommandClear(string[] keys)
        {
            foreach (string key in keys)
            {
                this.CommandClear(key);
            }
        }

        /// <summary>
        /// グラフィックスにアンカーを設定する.
        /// </summary>
        /// <param name="key">設定を行うグラフィックスのキー</param>
        /// <param name="position">アンカー座標</param>
        public void CommandBase(string[] keys, Vector3 position)
        {
            // Takes only a Vector3; VectorMask values have no array form here.
            foreach (string key in keys)
            {
                this.CommandBase(key, position);
            }
        }

        /// <summary>
        /// グラフィックスの座標を設定する.
        /// </summary>
        /// <param name="key">設定を行うグラフィックスのキー</param>
        /// <param name="position">設定を行う座標</param>
        public void CommandPosition(string[] keys, Vector3 position)
        {
            foreach (string key in keys)
            {
                this.CommandPosition(key, position);
            }
        }

        /// <summary>
        /// グラフィックスの拡大率を設定する.
        /// </summary>
        /// <param name="key">設定を行うグラフィックスのキー</param>
        /// <param name="scale">設定を行う拡大率</param>
        public void CommandScale(string[] keys, Vector3 scale)
        {
            foreach (string key in keys)
            {
                this.CommandScale(key, scale);
            }
        }

        /// <summary>
        /// グラフィックスのアルファ値を設定する.
        /// </summary>
        /// <param name="key">設定を行うグラフィックスのキー</param>
        /// <param name="blendRatio">設定を行うアルファ値</param>
        public void CommandBlend(string[] keys, float blendRatio)
        {
            // The alpha is computed per key from that graphic's own current color.
            foreach (string key in keys)
            {
                this.CommandBlend(key, blendRatio);
            }
        }

        /// <summary>
        /// グラフィックスの表示状態を設定する.
        /// </summary>
        /// <param name="key">設定を行うグラフィックスのキー</param>
        /// <param name="isDisplay">表示する場合はtrue</param>
        public void CommandDisp(string[] keys, bool isDisplay)
        {
            foreach (string key in keys)
            {
                this.CommandDisp(key, isDisplay);
            }
        }

        /// <summary>
        /// グラフィックスの遅延設定.
        /// 現在は未使用
        /// </summary>
        /// <param name="key">設定を行うグラフィックスのキー</param>
        /// <param name="second">遅延設定をする際の秒数</param>
        public void CommandDelay(string[] keys, float second)
        {
            // Each call reaches the single-key CommandDelay, whose body is empty, so this loop has
            // no effect.
            foreach (string key in keys)
            {
                this.CommandDelay(key, second);
            }
        }

        /// <summary>
        /// グラフィックスの座標に加算する.
        /// </summary>
        /// <param name="key">加算を行うグラフィックスのキー</param>
        /// <param name="offsetPosition">加算する座標</param>
        public void CommandShift(string[] keys, Vector3 offsetPosition)
        {
            foreach (string key in keys)
            {
                this.CommandShift(key, offsetPosition);
            }
        }

        /// <summary>
        /// グラフィックスに動作を予約する.
        /// </summary>
        /// <param name="key">設定を行うグラフィックスのキー</param>
        /// <param name="motionParam">動作用のパラメータ</param>
        public void CommandMotion(string[] keys, string motionParam)
        {
            foreach (string key in keys)
            {
                // Every listed graphic receives the same motion string.
                this.CommandMotion(key, motionParam);
            }
        }

        /// <summary>
        /// グラフィックスにプレーンを紐づける.
        /// </summary>
        /// <param name="key">紐づけを行うグラフィックスのキー</param>
        /// <param name="plkey">紐づけを行うプレーンのキー</param>
        public void CommandPl(string[] keys, string plkey)
        {
            foreach (string key in keys)
            {
                // Every listed graphic links to the same plane key, and a null key clears all of
                // their links.
                this.CommandPl(key, plkey);
            }
        }

        /// <summary>
        /// グラフィックスの動作を停止する.
        /// </summary>
        /// <param name="key">動作停止させるグラフィックスのキー</param>
        public void CommandStop(string[] keys)
        {
            foreach (string key in keys)
            {
                // Each listed graphic is stopped with the same terminate, update and clear
                // sequence.
                this.CommandStop(key);
            }
        }

        /// <summary>
        /// グラフィックスに色調を設定する.
        /// </summary>
        /// <param name="key">色調を設定するグラフィックスのキー</param>
        /// <param name="tone">設定する色調</param>
        /// <param name="reset">コマンド実行後に色調をリセットする場合はtrue、継続する場合はfalse</param>
        public void CommandTone(string[] keys, Color32 tone, bool reset)
        {
            foreach (string key in keys)
            {
                // The Color32 tone converts implicitly to Color when passed to the single-key
                // form, which scales each channel from 0..255 to 0..1.
                this.CommandTone(key, tone, reset);
            }
        }

        /// <summary>
        /// グラフィックスの透過処理を設定する.
        /// </summary>
        /// <param name="key">設定を行うグラフィックスのキー</param>
        /// <param name="mode">透過処理</param>
        public void CommandMode(string[] keys, CsGraphic.ColorMode mode)
        {
            foreach (string key in keys)
            {
                // Each graphic's file is reloaded once under the new mode.
                this.CommandMode(key, mode);
            }
        }
        #endregion

        #region Field
        /// <summary>
        /// Taken once from KeyManager's shared instance, so every user of that instance sees the
        /// graphics this controller adds and removes.
        /// </summary>
        private GraphicManager graphicManager = KeyManager<GraphicManager, CsGraphic>.Instance;
        #endregion
    }
}
