/*
 * Routes effect commands, each addressed by a string key, to effect planes kept in a shared keyed
 * store taken from KeyManager's EplPlaneManager instance. Most per-key commands look the plane up,
 * do nothing when the lookup yields null, and otherwise forward the value to a setter on it. Each
 * array overload repeats its single-key version for every key. CommandLoad and CommandPreLoad
 * choose a 2D or 3D effect plane type from the file path. When the stored object is not that type,
 * they build one and store it under the same key. The bulk methods walk every stored plane to end
 * one-shot motions, test whether they ended, hide them or clear them.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using DalraDor.Utility;
using DalraDor.Script;

namespace DalraDor.Controller
{
    /// <summary>
    /// EffekseerのPlaneレイヤーコントローラ.
    /// </summary>
    public class EplPlaneController : SingletonClass<EplPlaneController>
    {
        /// <summary>
        /// 初期化.
        /// </summary>
        public void Initialize()
        {
        }

        #region EplPlane Get
        /// <summary>
        /// キーからCsEplPlaneを取得する.
        /// </summary>
        /// <returns>キーのCsEplPlane</returns>
        /// <param name="key">取得したいレイヤーのキー</param>
        public CsEplPlane GetPlaneFromKey(string key)
        {
            // Returns the store's indexer result unchanged. The other per-key methods test this
            // same result for null before using it, and callers of this method get no such guard.
            return this.planeManager[key];
        }
        #endregion

        #region EplPlane 汎用

        /// <summary>
        /// プレーンを初期化させる.
        /// </summary>
        /// <param name="plane">初期化を行うプレーン</param>
        private void ClearPlane(CsEplPlane plane)
        {
            // The null guard lets CommandClear and CommandClearAll pass a lookup result straight
            // in without testing it first.
            if (plane != null)
            {
                plane.ClearPlane();
            }
        }

        /// <summary>
        /// 継続動作以外の動作を終了させる.
        /// </summary>
        public void TerminateOneshotMotion()
        {
            // Walks every stored plane, but only those that have no continuation motion and still
            // hold at least one motion are acted on. Continuation planes and planes with an empty
            // motion list are left as they are.
            foreach (CsEplPlane plane in (this.planeManager.Values))
            {
                if (plane.IsIncludeContinuation == false && plane.GetMotionList().Count > 0)
                {
                    // The order is a zero-time motion update, termination, a second zero-time
                    // update, clearing the motion list, and then a status update. The plane's
                    // status is therefore rebuilt only after its motions are gone.
                    plane.UpdateMotion(0.0f);
                    plane.TerminateMotion();
                    // The second zero-time update runs between termination and clearing, so the
                    // terminated motions are processed once before the list is emptied.
                    plane.UpdateMotion(0.0f);
                    plane.ClearMotion();
                    // CommandStop uses a shorter form of this sequence, with no first update and
                    // no final status update.
                    plane.UpdateStatus();
                }
            }
        }

        /// <summary>
        /// 継続動作以外の動作が終了しているかを判定する.
        /// </summary>
        /// <returns>全ての動作中プレーンが継続動作の場合はtrueを返す</returns>
        public bool IsTerminateOneshotMotion()
        {
            // Returns false at the first plane that has no continuation motion and is not yet
            // terminated. A plane with a continuation motion never causes false.
            foreach (CsEplPlane plane in (this.planeManager.Values))
            {
                if (plane.IsIncludeContinuation == false && plane.IsTerminateMotion == false)
                {
                    return false;
                }
            }
            // Also reached when the store is empty, so an empty store counts as terminated.
            return true;
        }

        /// <summary>
        /// 全てのプレーンを一時的に非表示にする.
        /// </summary>
        /// <param name="hide">非表示にする場合はtrue</param>
        public void TemporaryHideAll(bool hide)
        {
            // Every stored plane gets the same flag, and passing false is how an earlier hide is
            // undone.
            foreach (CsEplPlane plane in (this.planeManager.Values))
            {
                plane.TemporaryHide(hide);
            }
        }

        /// <summary>
        /// 既定値を登録する.
        /// </summary>
        /// <param name="key">登録を行うプレーンのキー</param>
        /// <param name="anchor">アンカーポイント</param>
        /// <param name="position">座標値</param>
        public void InsertDefaultParam(string key, Vector3 anchor, Vector3 position)
        {
            // Queues three motion entries on the plane, each a three-slot string array. The base
            // entry carries the anchor's x and y, pri carries the anchor's z, and pos carries the
            // position's x and y.
            CsEplPlane plane = this.planeManager[key];
            if (plane != null)
            {
                string[] values = new string[3];
                values[0] = "base";
                // The int casts truncate toward zero before formatting. An anchor of (12.7, -3.5,
                // 4) therefore gives base values 12 and -3 and a pri value of 4.
                values[1] = ((int)anchor.x).ToString();
                values[2] = ((int)anchor.y).ToString();
                plane.InsertTopMotion(values);

                values[0] = "pri";
                values[1] = ((int)anchor.z).ToString();
                // The pri entry carries one value, so the third slot is set empty instead of
                // keeping the y left over from the base entry.
                values[2] = string.Empty;
                plane.InsertTopMotion(values);

                values[0] = "pos";
                // The position's z is not used; only x and y are formatted, with the same
                // truncation.
                values[1] = ((int)position.x).ToString();
                values[2] = ((int)position.y).ToString();
                plane.InsertTopMotion(values);
            }
        }
        #endregion

        #region EplPlane Command

        /// <summary>
        /// プレーンに画像を読み込ませる.
        /// </summary>
        /// <param name="key">読み込みを行うプレーンのキー</param>
        /// <param name="fileName">読み込ませる画像</param>
        /// <param name="loop">ループ再生を行う場合はtrue、1回のみ再生を行う場合はfalse</param>
        /// <param name="layer">読み込みを行うプレーンのレイヤー</param>
        public void CommandLoad(string key, string fileName, bool loop, int layer)
        {
            // Looks up whatever object is under the key, of any plane type. Its parent layer and
            // status can then be carried into a replacement.
            CsEplPlane plane = this.planeManager[key];
            // When there is no existing plane, any replacement gets a null parent layer.
            CsLayerBase parentLayer = null;
            if (plane != null)
            {
                parentLayer = plane.ParentLayer;
            }
            // The type comes from the whole path, while the name handed to Load is only its
            // file-name part. For efk/3d_spark this gives EfkPlane3D and 3d_spark.
            LayerType type = this.GetEffectType(fileName);
            string name = this.GetEffectName(fileName);
            // With the shown code, GetEffectType yields only EfkPlane or EfkPlane3D, so one of
            // these two cases runs.
            switch (type)
            {
                case LayerType.EfkPlane:
                    // The as cast gives null when the stored object is of another type, so a new
                    // 2D plane is built in that case. Examples are a plain plane from
                    // CommandCreateEmpty or a 3D plane.
                    CsEfkPlane tempEfkPlane = this.planeManager[key] as CsEfkPlane;
                    if (tempEfkPlane == null)
                    {
                        tempEfkPlane = new CsEfkPlane();
                        // The replacement takes over the old plane's parent layer before anything
                        // else is copied.
                        tempEfkPlane.SetParentLayer(parentLayer);
                        if (plane != null)
                        {
                            // Status and default visual status are read from the old plane, so
                            // they are copied before that plane is disposed.
                            tempEfkPlane.CopyStatus(plane);
                            tempEfkPlane.VisualStatusSet.CopyDefault(plane.VisualStatusSet);
                            plane.Dispose();
                        }
                    }
                    else
                    {
                        // A plane that is already of the right type is reused, and its status is
                        // reset instead of copied.
                        tempEfkPlane.ClearStatus();
                    }
                    // The layer argument is an offset from FXLayer0. A value of 0 puts the plane
                    // on FXLayer0, and 2 puts it on the layer two values above.
                    tempEfkPlane.ChangeLayer(CullingMask.Layer.FXLayer0 + layer);
                    // The status update and playback run only when Load reports success. The plane
                    // is stored under the key either way.
                    if (tempEfkPlane.Load(name))
                    {
                        tempEfkPlane.UpdateStatus();
                        tempEfkPlane.Play(loop);
                    }
                    // Overwrites the key's entry, so after a type change the disposed old plane
                    // can no longer be reached through the store.
                    this.planeManager[key] = (tempEfkPlane);
                    break;

                case LayerType.EfkPlane3D:
                    // Follows the same sequence as the 2D case, with CsEfkPlane3D as the type that
                    // is reused or built.
                    CsEfkPlane3D tempEfkPlane3D = this.planeManager[key] as CsEfkPlane3D;
                    if (tempEfkPlane3D == null)
                    {
                        tempEfkPlane3D = new CsEfkPlane3D();
                        tempEfkPlane3D.SetParentLayer(parentLayer);
                        if (plane != null)
                        {
                            tempEfkPlane3D.CopyStatus(plane);
                            tempEfkPlane3D.VisualStatusSet.CopyDefault(plane.VisualStatusSet);
                            plane.Dispose();
                        }
                    }
                    else
                    {
                        tempEfkPlane3D.ClearStatus();
                    }
                    // The same FXLayer0 offset applies to 3D planes.
                    tempEfkPlane3D.ChangeLayer(CullingMask.Layer.FXLayer0 + layer);
                    if (tempEfkPlane3D.Load(name))
                    {
                        tempEfkPlane3D.UpdateStatus();
                        tempEfkPlane3D.Play(loop);
                    }
                    this.planeManager[key] = (tempEfkPlane3D);
                    break;
            }
        }

        //画像のプリキャッシュ
        public void CommandPreLoad(string key, string fileName, bool loop, int layer)
        {
            // Unlike CommandLoad, this copies no status or parent layer from an existing plane and
            // disposes nothing. It only makes sure a plane of the chosen type sits under the key.
            LayerType type = this.GetEffectType(fileName);
            string name = this.GetEffectName(fileName);
            switch (type)
            {
                case LayerType.EfkPlane:
                    // A stored object of another type fails the cast, and a fresh plane is built
                    // in its place.
                    CsEfkPlane tempEfkPlane = this.planeManager[key] as CsEfkPlane;
                    if (tempEfkPlane == null)
                    {
                        tempEfkPlane = new CsEfkPlane();
                    }
                    tempEfkPlane.ChangeLayer(CullingMask.Layer.FXLayer0 + layer);
                    // PreLoad receives the full path with its directory, whereas CommandLoad
                    // passes only the file name to Load.
                    tempEfkPlane.PreLoad(fileName, loop);
                    // Stores the plane under the key, replacing any entry of another type.
                    this.planeManager[key] = (tempEfkPlane);
                    break;

                case LayerType.EfkPlane3D:
                    CsEfkPlane3D tempEfkPlane3D = this.planeManager[key] as CsEfkPlane3D;
                    if (tempEfkPlane3D == null)
                    {
                        tempEfkPlane3D = new CsEfkPlane3D();
                    }
                    tempEfkPlane3D.ChangeLayer(CullingMask.Layer.FXLayer0 + layer);
                    // Like the 2D case, this passes the full path and the loop flag to PreLoad.
                    tempEfkPlane3D.PreLoad(fileName, loop);
                    this.planeManager[key] = (tempEfkPlane3D);
                    break;
            }
        }

        /// <summary>
        /// 全てのプレーンを削除する.
        /// </summary>
        public void CommandRemoveAll()
        {
            // Walks the layer list that CsLayerId holds for LayerType.EfkPlane, not the store's
            // own values.
            foreach (CsLayerBase plane in (CsLayerId.GetLayerList(LayerType.EfkPlane)))
            {
                // Only entries that are CsEfkPlane are taken out of the store, by their own
                // KeyName.
                CsEfkPlane tmp1 = plane as CsEfkPlane;
                if (tmp1 != null)
                {
                    this.planeManager.Remove(tmp1.KeyName);
                }

                // Every listed layer is disposed, whether or not a store entry was removed for it.
                plane.Dispose();
            }
        }

        /// <summary>
        /// プレーンを削除する.
        /// </summary>
        /// <param name="key">削除を行うプレーンのキー</param>
        public void CommandRemove(string key)
        {
            // The entry is taken out of the manager and then disposed, whatever its concrete type.
            CsEplPlane plane = this.planeManager[key];
            if (plane != null)
            {
                // Removal uses the plane's own KeyName rather than the key argument.
                this.planeManager.Remove(plane.KeyName);
                plane.Dispose();
            }
        }

        /// <summary>
        /// 空のプレーンを作成する.
        /// </summary>
        /// <param name="key">作成を行うプレーンのキー</param>
        public void CommandCreateEmpty(string key)
        {
            CsEplPlane plane = null;
            // ContainsKey is checked before indexing, so a missing key leaves the old plane null.
            if (this.planeManager.ContainsKey(key))
            {
                plane = this.planeManager[key];
            }

            CsEplPlane temp = null;
            // A plain CsEplPlane always replaces the entry, even when a loaded effect plane is
            // there. A later CommandLoad then builds a fresh effect plane, because the type cast
            // on this plain plane fails.
            temp = new CsEplPlane();
            // The new plane gets its layer id before it is stored under the key.
            temp.MakeLayerId();
            this.planeManager[key] = (temp);

            // Status and default visual status move from the old plane to the new one, and only
            // then is the old plane disposed.
            if (plane != null)
            {
                temp.CopyStatus(plane);
                temp.VisualStatusSet.CopyDefault(plane.VisualStatusSet);
                plane.Dispose();
            }
        }

        /// <summary>
        /// プレーンを初期化する.
        /// </summary>
        public void CommandClearAll()
        {
            // Clears every stored plane in place; nothing is removed from the store.
            foreach (CsEplPlane plane in (this.planeManager.Values))
            {
                this.ClearPlane(plane);
            }
        }

        /// <summary>
        /// プレーンを初期化する.
        /// </summary>
        /// <param name="key">初期化を行うプレーンのキー</param>
        public void CommandClear(string key)
        {
            // The lookup result goes straight to ClearPlane, which tolerates null.
            CsEplPlane plane = this.planeManager[key];
            this.ClearPlane(plane);
        }

        /// <summary>
        /// プレーンにアンカーを設定する.
        /// </summary>
        /// <param name="key">設定を行うプレーンのキー</param>
        /// <param name="position">アンカー座標</param>
        public void CommandBase(string key, Vector3 position)
        {
            // As with the other per-key setters, a null lookup result makes this a no-op.
            CsEplPlane plane = this.planeManager[key];
            if (plane != null)
            {
                plane.SetStatusAnchor(position);
            }
        }

        /// <summary>
        /// プレーンにアンカーを設定する.
        /// </summary>
        /// <param name="key">設定を行うプレーンのキー</param>
        /// <param name="position">アンカー座標</param>
        public void CommandBase(string key, VectorMask position)
        {
            // The VectorMask overloads forward to the plane's VectorMask setters; the array
            // overloads below take only Vector3.
            CsEplPlane plane = this.planeManager[key];
            if (plane != null)
            {
                plane.SetStatusAnchor(position);
            }
        }

        /// <summary>
        /// プレーンの座標を設定する.
        /// </summary>
        /// <param name="key">設定を行うプレーンのキー</param>
        /// <param name="position">設定を行う座標</param>
        public void CommandPosition(string key, Vector3 position)
        {
            // Sets the position outright, whereas CommandShift hands over an offset instead.
            CsEplPlane plane = this.planeManager[key];
            if (plane != null)
            {
                plane.SetStatusPosition(position);
            }
        }

        /// <summary>
        /// プレーンの座標を設定する.
        /// </summary>
        /// <param name="key">設定を行うプレーンのキー</param>
        /// <param name="position">設定を行う座標</param>
        public void CommandPosition(string key, VectorMask position)
        {
            CsEplPlane plane = this.planeManager[key];
            if (plane != null)
            {
                plane.SetStatusPosition(position);
            }
        }

        /// <summary>
        /// プレーンの拡大率を設定する.
        /// </summary>
        /// <param name="key">設定を行うプレーンのキー</param>
        /// <param name="scale">設定を行う拡大率</param>
        public void CommandScale(string key, Vector3 scale)
        {
            // The scale vector is forwarded unchanged, with no clamping here.
            CsEplPlane plane = this.planeManager[key];
            if (plane != null)
            {
                plane.SetStatusScale(scale);
            }
        }

        /// <summary>
        /// プレーンの拡大率を設定する.
        /// </summary>
        /// <param name="key">設定を行うプレーンのキー</param>
        /// <param name="scale">設定を行う拡大率</param>
        public void CommandScale(string key, VectorMask scale)
        {
            CsEplPlane plane = this.planeManager[key];
            if (plane != null)
            {
                plane.SetStatusScale(scale);
            }
        }

        /// <summary>
        /// プレーンのアルファ値を設定する.
        /// </summary>
        /// <param name="key">設定を行うプレーンのキー</param>
        /// <param name="blendRatio">設定を行うアルファ値</param>
        public void CommandBlend(string key, float blendRatio)
        {
            CsEplPlane plane = this.planeManager[key];
            if (plane != null)
            {
                // Keeps the current RGB and changes only the alpha.
                Color32 color = plane.Status.Color;
                // Mathf.Lerp clamps the ratio to 0..1, and the byte cast truncates. So 0.5 gives
                // 127, 1 gives 255, 1.5 gives 255 and -0.2 gives 0.
                color.a = (byte)Mathf.Lerp(0.0f, 255.0f, blendRatio);
                plane.SetStatusColor(color);
            }
        }

        /// <summary>
        /// プレーンの表示状態を設定する.
        /// </summary>
        /// <param name="key">設定を行うプレーンのキー</param>
        /// <param name="isDisplay">表示する場合はtrue</param>
        public void CommandDisp(string key, bool isDisplay)
        {
            CsEplPlane plane = this.planeManager[key];
            if (plane != null)
            {
                // The display flag is forwarded as given; TemporaryHideAll goes through a separate
                // call on the plane.
                plane.SetStatusDisplay(isDisplay);
            }
        }

        /// <summary>
        /// プレーンの遅延設定.
        /// 現在は未使用
        /// </summary>
        /// <param name="key">設定を行うプレーンのキー</param>
        /// <param name="second">遅延設定をする際の秒数</param>
        public void CommandDelay(string key, float second)
        {
        }

        /// <summary>
        /// プレーンのデータをキャプチャーする.
        /// 現在は未使用
        /// </summary>
        /// <param name="key">キャプチャーを行うプレーンのキー</param>
        /// <param name="param">キャプチャー用引数</param>
        public void CommandGet(string key, string param)
        {
        }

        /// <summary>
        /// プレーンのクローンを行う.
        /// 現在は未使用
        /// </summary>
        /// <param name="destinationKey">コピー先のキー</param>
        /// <param name="sourceKey">コピー元のキー</param>
        public void CommandClone(string destinationKey, string sourceKey)
        {
        }

        /// <summary>
        /// プレーンの座標に加算する.
        /// </summary>
        /// <param name="key">加算を行うプレーンのキー</param>
        /// <param name="offsetPosition">加算する座標</param>
        public void CommandShift(string key, Vector3 offsetPosition)
        {
            CsEplPlane plane = this.planeManager[key];
            if (plane != null)
            {
                // The offset goes to SetStatusShift, whereas CommandPosition sets the coordinate
                // outright.
                plane.SetStatusShift(offsetPosition);
            }
        }

        /// <summary>
        /// プレーンの座標に加算する.
        /// </summary>
        /// <param name="key">加算を行うプレーンのキー</param>
        /// <param name="offsetPosition">加算する座標</param>
        public void CommandShift(string key, VectorMask offsetPosition)
        {
            CsEplPlane plane = this.planeManager[key];
            if (plane != null)
            {
                plane.SetStatusShift(offsetPosition);
            }
        }

        /// <summary>
        /// プレーンに動作を予約する.
        /// </summary>
        /// <param name="key">設定を行うプレーンのキー</param>
        /// <param name="motionParam">動作用のパラメータ</param>
        public void CommandMotion(string key, string motionParam)
        {
            CsEplPlane plane = this.planeManager[key];
            if (plane != null)
            {
                // The motion parameter string is handed to the plane without being parsed here.
                plane.SetMotion(motionParam);
            }
        }

        /// <summary>
        /// プレーンの動作を停止する.
        /// </summary>
        /// <param name="key">動作停止させるプレーンのキー</param>
        public void CommandStop(string key)
        {
            CsEplPlane plane = this.planeManager[key];
            if (plane != null)
            {
                // Stops the motion whether or not it is a continuation: terminate, zero-time
                // update, then clear. Unlike TerminateOneshotMotion, no status update follows.
                plane.TerminateMotion();
                plane.UpdateMotion(0.0f);
                plane.ClearMotion();
            }
        }

        /// <summary>
        /// エフェクトの速度を調整する.
        /// </summary>
        /// <param name="key">速度調整を行うプレーンのキー</param>
        /// <param name="speed">調整する再生速度</param>
        public void CommandSpeed(string key, float speed)
        {
            CsEplPlane plane = this.planeManager[key];
            if (plane != null)
            {
                // The speed value is forwarded unchanged to the plane's effect.
                plane.SetEffectSpeed(speed);
            }
        }

        /// <summary>
        /// 現在未使用.
        /// </summary>
        /// <param name="key">プレーンのキー</param>
        public void CommandPriority(string key)
        {
        }

        /// <summary>
        /// プレーンを回転させる.
        /// </summary>
        /// <param name="key">回転させるプレーンのキー</param>
        /// <param name="value">各軸の回転数</param>
        public void CommandRotate(string key, Vector3 value)
        {
            CsEplPlane plane = this.planeManager[key];
            if (plane != null)
            {
                // Per-axis rotation values are passed as given.
                plane.SetStatusRotate(value);
            }
        }

        /// <summary>
        /// プレーンを回転させる.
        /// </summary>
        /// <param name="key">回転させるプレーンのキー</param>
        /// <param name="value">各軸の回転数</param>
        public void CommandRotate(string key, VectorMask value)
        {
            CsEplPlane plane = this.planeManager[key];
            if (plane != null)
            {
                plane.SetStatusRotate(value);
            }
        }

        /// <summary>
        /// 現在未使用.
        /// </summary>
        /// <param name="key">プレーンのキー</param>
        public void CommandColor(string key)
        {
        }

        /// <summary>
        /// プレーンのブレンドモードを変更する.
        /// </summary>
        /// <param name="key">変更を行うプレーンのキー</param>
        /// <param name="mode">変更するブレンドモード</param>
        public void CommandBlendMode(string key, CsPlaneBase.BlendMode mode)
        {
            CsEplPlane plane = this.planeManager[key];
            if (plane != null)
            {
                // The blend mode is forwarded to the plane.
                plane.SetBlendMode(mode);
            }
        }
        #endregion

        #region EplPlane Command overload

        /// <summary>
        /// プレーンを削除する.
        /// </summary>
        /// <param name="key">削除を行うプレーンのキー</param>
        public void CommandRemove(string[] keys)
        {
            // Each key is handled on its own, so a key with no plane is skipped without stopping
            // the rest. An empty array does nothing, and a null array throws when enumerated.
            foreach (string key in keys)
            {
                this.CommandRemove(key);
            }
        }

        /// <summary>
        /// プレーンを初期化する.
        /// </summary>
        /// <param name="key">初期化を行うプレーンのキー</param>
        public void CommandClear(string[] keys)
        {
            // Each key is cleared in place through the single-key form, which tolerates a missing
            // plane.
            foreach (string key in keys)
            {
                this.CommandClear(key);
            }
        }

        /// <summary>
        /// プレーンにアンカーを設定する.
        /// </summary>
        /// <param name="key">設定を行うプレーンのキー</param>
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
        /// プレーンの座標を設定する.
        /// </summary>
        /// <param name="key">設定を行うプレーンのキー</param>
        /// <param name="position">設定を行う座標</param>
        public void CommandPosition(string[] keys, Vector3 position)
        {
            foreach (string key in keys)
            {
                this.CommandPosition(key, position);
            }
        }

        /// <summary>
        /// プレーンの拡大率を設定する.
        /// </summary>
        /// <param name="key">設定を行うプレーンのキー</param>
        /// <param name="scale">設定を行う拡大率</param>
        public void CommandScale(string[] keys, Vector3 scale)
        {
            foreach (string key in keys)
            {
                this.CommandScale(key, scale);
            }
        }

        /// <summary>
        /// プレーンのアルファ値を設定する.
        /// </summary>
        /// <param name="key">設定を行うプレーンのキー</param>
        /// <param name="blendRatio">設定を行うアルファ値</param>
        public void CommandBlend(string[] keys, float blendRatio)
        {
            // Every key gets the same ratio, but each alpha is combined with that plane's own
            // current RGB.
            foreach (string key in keys)
            {
                this.CommandBlend(key, blendRatio);
            }
        }

        /// <summary>
        /// プレーンの表示状態を設定する.
        /// </summary>
        /// <param name="key">設定を行うプレーンのキー</param>
        /// <param name="isDisplay">表示する場合はtrue</param>
        public void CommandDisp(string[] keys, bool isDisplay)
        {
            foreach (string key in keys)
            {
                this.CommandDisp(key, isDisplay);
            }
        }

        /// <summary>
        /// プレーンの遅延設定.
        /// 現在は未使用
        /// </summary>
        /// <param name="key">設定を行うプレーンのキー</param>
        /// <param name="second">遅延設定をする際の秒数</param>
        public void CommandDelay(string[] keys, float second)
        {
            foreach (string key in keys)
            {
                // Each call reaches the single-key CommandDelay, whose body is empty, so this loop
                // has no effect.
                this.CommandDelay(key, second);
            }
        }

        /// <summary>
        /// プレーンの座標に加算する.
        /// </summary>
        /// <param name="key">加算を行うプレーンのキー</param>
        /// <param name="offsetPosition">加算する座標</param>
        public void CommandShift(string[] keys, Vector3 offsetPosition)
        {
            foreach (string key in keys)
            {
                this.CommandShift(key, offsetPosition);
            }
        }

        /// <summary>
        /// プレーンに動作を予約する.
        /// </summary>
        /// <param name="key">設定を行うプレーンのキー</param>
        /// <param name="motionParam">動作用のパラメータ</param>
        public void CommandMotion(string[] keys, string motionParam)
        {
            foreach (string key in keys)
            {
                // Every listed plane receives the same motion string.
                this.CommandMotion(key, motionParam);
            }
        }

        /// <summary>
        /// プレーンの動作を停止する.
        /// </summary>
        /// <param name="key">動作停止させるプレーンのキー</param>
        public void CommandStop(string[] keys)
        {
            foreach (string key in keys)
            {
                // Each key goes through the full terminate, update and clear sequence.
                this.CommandStop(key);
            }
        }

        /// <summary>
        /// エフェクトの速度を調整する.
        /// </summary>
        /// <param name="key">速度調整を行うプレーンのキー</param>
        /// <param name="speed">調整する再生速度</param>
        public void CommandSpeed(string[] keys, float speed)
        {
            foreach (string key in keys)
            {
                this.CommandSpeed(key, speed);
            }
        }

        /// <summary>
        /// プレーンのブレンドモードを変更する.
        /// </summary>
        /// <param name="key">変更を行うプレーンのキー</param>
        /// <param name="mode">変更するブレンドモード</param>
        public void CommandBlendMode(string[] keys, CsPlaneBase.BlendMode mode)
        {
            foreach (string key in keys)
            {
                // Every listed plane gets the same blend mode.
                this.CommandBlendMode(key, mode);
            }
        }
        #endregion

        #region EplPlane Control

        #region EplPlane Utility

        /// <summary>
        /// 使用するEplPlaneのレイヤータイプを設定する.
        /// </summary>
        /// <param name="layerType">レイヤータイプ</param>
        public void SetDefaultEffectType(LayerType layerType)
        {
            // Whatever value is passed, the field ends as EfkPlane, because the assignment after
            // the switch runs unconditionally.
            switch (layerType)
            {
                case LayerType.EfkPlane:
                    this.defaultEffect = layerType;
                    break;
            }

            this.defaultEffect = LayerType.EfkPlane;
        }

        /// <summary>
        /// ファイル名からEffekseerのレイヤータイプを取得する.
        /// </summary>
        /// <param name="eff">ファイル名</param>
        /// <returns>レイヤータイプ</returns>
        private LayerType GetEffectType(string eff)
        {
            LayerType layerType = this.defaultEffect;
            // Path.GetDirectoryName returns the whole directory part, so only a path whose
            // directory is exactly efk matches. A path such as sub/efk/x does not.
            string dir = Path.GetDirectoryName(eff);
            if (string.IsNullOrEmpty(dir) == false && dir == "efk")
            {
                layerType = LayerType.EfkPlane;
            }

            // Since defaultEffect is EfkPlane under the shown code, this branch runs for every
            // path, and the 3d_ prefix alone decides between 2D and 3D.
            if (layerType == LayerType.EfkPlane)
            {
                string fileName = Path.GetFileName(eff);
                // Only the file name is tested. So efk/3d_fire gives EfkPlane3D, while efk/fire
                // and 3d/fire give EfkPlane.
                if (fileName.StartsWith("3d_"))
                {
                    layerType = LayerType.EfkPlane3D;
                }
                else
                {
                    layerType = LayerType.EfkPlane;
                }
            }

            return layerType;
        }

        /// <summary>
        /// ファイル名からエフェクト名を取得する.
        /// </summary>
        /// <param name="eff">ファイル名</param>
        /// <returns>エフェクト名</returns>
        private string GetEffectName(string eff)
        {
            // Drops the directory and keeps the extension, so a/b/name.ext gives name.ext.
            string fileName = Path.GetFileName(eff);
            return fileName;
        }
        #endregion

        #endregion

        #region EplPlane Field

        /// <summary>
        /// Taken once from KeyManager's shared instance, so every user of that instance sees the
        /// planes this controller adds and removes.
        /// </summary>
        private EplPlaneManager planeManager = KeyManager<EplPlaneManager, CsEplPlane>.Instance;
        /// <summary>
        /// Starts as EfkPlane, and SetDefaultEffectType leaves it as EfkPlane.
        /// </summary>
        private LayerType defaultEffect = LayerType.EfkPlane;
        #endregion
    }
}
