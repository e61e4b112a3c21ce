/*
 * Keeps every script camera under a string key, ticks them each frame, and saves, loads and dumps
 * their state through SaveBuffer, with one nested buffer per camera. PushStatus and PopStatus form
 * a one-level snapshot: Push copies each camera's current visual status, and a later Pop writes
 * those copies back and drops the snapshot. CsCamera itself, on initialization, hangs under the
 * "camera" layer of the default 3D layer set.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using DalraDor.File;
using DalraDor.Platform;

namespace DalraDor
{
    public class CameraManager : KeyManager<CameraManager, CsCamera>, ISaveData
    {
        /// <summary>
        /// Snapshot taken by PushStatus; null means none is pending, which makes PopStatus do
        /// nothing.
        /// </summary>
        private Dictionary<string, Status.CameraVisualStatus> statusBuffer = null;

        public void Update()
        {
            foreach (var c in objectList)
            {
                c.Value.Update();
            }
        }

        /// <summary>
        /// A negative index gives the bare prefix with its trailing space, "cam "; index 3 gives
        /// "cam 3".
        /// </summary>
        public string GetKeyString(int index)
        {
            if (index < 0)
            {
                return "cam ";
            }

            return string.Format("cam {0}", index);
        }

        /// <summary>
        /// Each status is copied into a new object, so later changes to a camera do not alter the
        /// snapshot; a second push replaces the previous snapshot.
        /// </summary>
        public void PushStatus()
        {
            statusBuffer = new Dictionary<string, Status.CameraVisualStatus>();
            foreach (var c in objectList)
            {
                var key = c.Key;
                var val = c.Value;

                var copy = new Status.CameraVisualStatus();
                copy.Copy(val.VisualStatusSet.Now);

                statusBuffer[key] = copy;
            }
        }

        /// <summary>
        /// Only cameras whose keys are in the snapshot are restored, so cameras added after the
        /// push keep their state. SetUpdate flags the restored status so it is applied again.
        /// </summary>
        public void PopStatus()
        {
            if (statusBuffer == null)
            {
                return;
            }

            foreach (var c in objectList)
            {
                var key = c.Key;
                var val = c.Value;

                if (statusBuffer.TryGetValue(key, out var copy))
                {
                    var n = val.VisualStatusSet.Now;
                    n.Copy(copy);
                    n.SetUpdate();
                }
            }
            // Clearing the snapshot means each push can be popped only once.
            statusBuffer = null;
        }

        /// <summary>
        /// Each camera is serialized into its own SaveBuffer, whose bytes are stored under the
        /// camera's key; in debug mode the key and any nested errors are added to the outer
        /// buffer's error text.
        /// </summary>
        public void OnSaveData(SaveBuffer saveBuffer)
        {
            foreach (var key in Keys)
            {
                if (saveBuffer.isDebug)
                {
                    saveBuffer.AddError("[" + key + "]");
                }

                var buffer = new SaveBuffer();
                buffer.OnSaveDataProcess(this[key], false);
                saveBuffer[key] = buffer.ToByteArray();
                if (saveBuffer.isDebug && buffer.IsError)
                {
                    saveBuffer.AddErrorWithIndent(buffer.Errors);
                }
            }
        }

        /// <summary>
        /// Loading walks the keys currently registered, so cameras must exist before this runs, and
        /// saved entries for other keys are ignored. A key whose bytes give no buffer is skipped
        /// without failing; any camera that fails turns the result false while the rest still load.
        /// </summary>
        public bool OnLoadData(SaveBuffer saveBuffer)
        {
            bool result = true;
            foreach (var key in Keys)
            {
                saveBuffer.DebugKey(key);
                var buffer = SaveBuffer.FromByteArray(saveBuffer[key]);
                if (buffer != null)
                {
                    var data = this[key];
                    data.GetSavePackKeys();
                    result &= buffer.OnLoadDataProcess(data);
                    saveBuffer.DebugError(buffer);
                }
            }

            return result;
        }

        public void OnDebugData(SaveBuffer saveBuffer, SaveDebugText text)
        {
            // Sorted copy of the keys, so the dump order does not depend on the dictionary.
            var l = new List<string>(Keys);
            l.Sort();

            text.Add("[CameraManager]");
            foreach (var key in l)
            {
                var buffer = SaveBuffer.FromByteArray(saveBuffer[key]);
                if (buffer != null)
                {
                    text.Add(key + ":");
                    buffer.OnDebugDataProcess(this[key], text);
                }
            }
        }

        public List<string> GetSavePackKeys()
        {
            return null;
        }

        public bool OnAfterLoad()
        {
            return true;
        }
    }

    /// <summary>
    /// スクリプトにはCameraClassとして認識される
    /// </summary>
    public class CsCamera : CsCameraBase
    {
        public CsCamera()
            :base()
        {
            CameraType = CameraType.Camera;
        }

        /// <summary>
        /// SetParentLayer is called only when the default 3D layer set exists and is a
        /// Visual3DLayerSet.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            var ls = LayerSetManager.Instance.DefaultVisual3DLayerSet;
            if(ls is Visual3DLayerSet v3)
            {
                var layer = v3.GetNamedLayer("camera");
                SetParentLayer(layer);
            }
        }

        public override void InitialSetting(string key)
        {
            // The key is split on spaces into a name and a number, so "camera 2" gives "camera"
            // and 2. Fewer than two parts returns at once, and a number that fails to parse leaves
            // 0.
            var ss = key.Split(' ');
            if (ss.Length < 2)
            {
                return;
            }
            var cs = ss[0];
            int.TryParse(ss[1], out var i);
            switch (cs)
            {
                case "camera":
                    break;
            }
        }
    }
}
