/*
 * Exposes engine objects to Python scripts through wrapper classes and one manager per object
 * kind. A manager issues an integer ID from its own range, stores the wrapper under that ID and
 * calls Initialize, which attaches the engine object and runs the OnUpdateObject hook. Releasing a
 * wrapper disposes or keeps its engine object, depending on its type and static flag, then gives
 * the ID back to its manager's free list. PythonAPI combines the image, graphic and layer managers
 * with four PyCommandGraphic groups that drive GraphicController through text keys, plus logging
 * and random helpers.
 */
using System.Linq;
using DalraDor;
using DalraDor.Controller;
using DalraDor.Status;

namespace DalraDor.Script
{
    public class PyManagerBase<T> : System.IDisposable where T : class, new()
    {
        /// <summary>
        /// First ID of each manager's range. With LimitID 4096, image IDs run from 0x010000 to
        /// 0x010FFF and graphic IDs from 0x020000 to 0x020FFF.
        /// </summary>
        public enum BaseNumber
        {
            Image = 0x010000,
            Graphic = 0x020000,
            Layer = 0x030000,
        }
        /// <summary>
        /// Size of every ID range. CreateID issues at most this many fresh IDs before it falls back
        /// to reusing released ones.
        /// </summary>
        private int LimitID = 4096;

        /// <summary>
        /// BaseID stays 0 unless a subclass calls SetBaseID. CountID counts the fresh IDs issued so
        /// far.
        /// </summary>
        int BaseID = 0;
        int CountID = 0;
        /// <summary>
        /// IDs given back by released wrappers, reused oldest first once the fresh range is used
        /// up.
        /// </summary>
        System.Collections.Generic.LinkedList<int> FreeIDs = new System.Collections.Generic.LinkedList<int>();
        /// <summary>
        /// Live wrappers by ID. An ID is held here from CreateObject until ReleaseID.
        /// </summary>
        protected System.Collections.Generic.Dictionary<int, PyObjectBase<T>> objects = new System.Collections.Generic.Dictionary<int, PyObjectBase<T>>();

        protected void SetBaseID(BaseNumber baseID)
        {
            BaseID = (int)baseID;
        }

        public virtual void Clear()
        {
            // The keys are copied first because disposing a wrapper calls back into ReleaseID,
            // which removes entries from objects while the loop runs.
            foreach (var id in objects.Keys.ToArray())
            {
                this[id].Dispose();
            }

            // Reset after the loop because the releases above pushed the IDs onto FreeIDs.
            // Numbering then restarts at BaseID.
            CountID = 0;
            objects.Clear();
            FreeIDs.Clear();
        }

        public virtual void Dispose()
        {
            Clear();
        }

        protected virtual void ReleaseObject(T obj)
        {
        }

        public virtual bool ReleaseID(int id)
        {
            PyObjectBase<T> pyObj;
            // Unknown IDs return false. A known ID leaves the table and is queued for reuse only
            // when it lies inside this manager's range.
            if (objects.TryGetValue(id, out pyObj))
            {
                objects.Remove(id);
                _ReleaseID(id);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null rather than throwing for an ID this manager does not hold.
        /// </summary>
        public PyObjectBase<T> this[int id]
        {
            get
            {
                PyObjectBase<T> pyObj;
                return (objects.TryGetValue(id, out pyObj))? pyObj : null;
            }
        }

        protected virtual int CreateObject(PyObjectBase<T> pyObj, T obj)
        {
            // Returns the new ID, or -1 when pyObj is null or both the fresh range and the free
            // list are exhausted. On -1 the wrapper is not initialized.
            if (pyObj != null)
            {
                int id = CreateID();
                if (id >= 0)
                {
                    // Stored first; Initialize then attaches the engine object and runs the
                    // subclass hook with the ID already set.
                    objects[id] = pyObj;
                    pyObj.Initialize(this, id, obj);
                    return id;
                }
            }
            return -1;
        }

        protected int CreateID()
        {
            // Fresh IDs are issued in order until LimitID is reached, even if freed ones are
            // waiting. For the image manager the first call returns 0x010000 and the second
            // 0x010001.
            if (CountID < LimitID)
            {
                return BaseID + CountID++;
            }
            // After 4096 fresh IDs, released IDs come back in release order. With none free the
            // result is -1.
            if (FreeIDs.Count > 0)
            {
                var id = FreeIDs.First.Value;
                FreeIDs.RemoveFirst();
                return id;
            }
            return -1;
        }

        protected bool _ReleaseID(int id)
        {
            // IDs outside the range, such as -1 or another manager's ID, are not queued, so
            // CreateID never hands them out.
            if (!IsValidID(id)) { return false; }

            FreeIDs.AddLast(id);
            return true;
        }

        protected bool IsValidID(int id)
        {
            // Range test relative to BaseID. With BaseID 0x020000, 0x020FFF passes and 0x021000
            // fails.
            id -= BaseID;
            if (0 <= id && id < LimitID) { return true; }
            return false;
        }
    }

    /// <summary>
    /// Wrapper base holding the engine object, its owning manager and its ID. Initialize sets all
    /// three together and ReleaseObject clears them.
    /// </summary>
    public class PyObjectBase<T> : System.IDisposable where T : class, new()
    {
        public T PyObject { get; private set; }
        protected PyManagerBase<T> Manager { get; private set; }
        protected int ID { get; private set; }

        /// <summary>
        /// True while an engine object is attached, that is, between Initialize and release.
        /// </summary>
        protected bool IsEnable
        {
            get
            {
                return PyObject != null;
            }
        }

        /// <summary>
        /// Marks a wrapper whose engine object is owned elsewhere. PyLayerBase then does not
        /// dispose the object, and PyLayer does not rename it.
        /// </summary>
        protected bool IsStatic { get; private set; }

        public virtual void Dispose()
        {
            ReleaseObject();
        }

        public virtual void ReleaseObject()
        {
            // Only an attached wrapper returns its ID, so releasing twice does not queue the same
            // ID twice.
            if (PyObject != null)
            {
                Manager?.ReleaseID(ID);
                ID = 0;
            }
            PyObject = default(T);
            Manager = null;
        }

        protected virtual void OnUpdateObject(T obj)
        {
        }

        /// <summary>
        /// Called by CreateObject after the ID is registered. The hook runs last, so it sees
        /// PyObject, Manager and ID already set.
        /// </summary>
        public void Initialize(PyManagerBase<T> manager, int id, T obj)
        {
            PyObject = obj;
            Manager = manager;
            ID = id;
            OnUpdateObject(obj);
        }

        public void SetStatic()
        {
            // Takes effect only before Initialize, so it must be called on a fresh wrapper before
            // CreateObject, as GetRootLayer does.
            if (PyObject == null)
            {
                IsStatic = true;
            }
        }

        #region Python API
        /// <summary>
        /// Name reported to scripts. Each shown subclass overrides it with its own class name.
        /// </summary>
        public virtual string type()
        {
            return "PyObjectBase";
        }
        public int id()
        {
            // Returns 0 after release because ReleaseObject resets ID.
            return ID;
        }
        public virtual void release()
        {
            ReleaseObject();
        }
        #endregion
    }

    /// <summary>
    /// Adds motion commands for CsObject wrappers. Every method passes a text command to SetMotion
    /// on the attached object.
    /// </summary>
    public abstract class PyCsObjectBase<T> : PyObjectBase<T>where T : CsObject,new()
    {
        #region Python API
        public override string type()
        {
            return "PyCsObjectBase";

        }
        public void motion(string param)
        {
            // Any exception from SetMotion is caught and dropped, including the one raised when no
            // object is attached, so the script carries on.
            try
            {
                PyObject.SetMotion(param);
            }
            catch (System.Exception e)
            {
            }
        }
        public void motion(string[] param, int startIndex)
        {
            try
            {
                // Joins the words from startIndex to the end with single spaces:
                // ['m','move','1','2','3'] with startIndex 1 gives 'move 1 2 3'. A startIndex
                // beyond the array length throws, and the exception is swallowed.
                var num = param.Length;
                var end = string.Join(" ", param, startIndex, num - startIndex);
                PyObject.SetMotion(end);
            }
            catch (System.Exception e)
            {
            }
        }
        public void move(float time, float x, float y)
        {
            // Unlike motion, these three build the command themselves and catch nothing. move(1,
            // 10, 20) sends 'move 1 10 20'.
            PyObject.SetMotion(string.Format("move {0} {1} {2}", time, x, y));
        }
        public void amove(float time, float x, float y)
        {
            PyObject.SetMotion(string.Format("amove {0} {1} {2}", time, x, y));
        }

        public void fade(float time, int start, int end)
        {
            PyObject.SetMotion(string.Format("fade {0} {1} {2}", time, start, end));
        }
        #endregion
    }

    /// <summary>
    /// Layer wrapper base. Script calls edit the attached layer's CommonVisualStatus directly.
    /// </summary>
    public class PyLayerBase<T> : PyCsObjectBase<T> where T : CsLayerBase, new()
    {
        /// <summary>
        /// Read through PyObject on every use, so each call below throws once the wrapper has been
        /// released.
        /// </summary>
        CommonVisualStatus Status { get { return PyObject.Status; } }

        public override void ReleaseObject()
        {
            // Static wrappers leave the engine layer alive. Others dispose it before the base
            // gives the ID back.
            if (!IsStatic) { PyObject?.Dispose(); }
            base.ReleaseObject();
        }

        #region Python API
        public override string type()
        {
            return "PyLayerBase";
        }
        public void parent(PyLayer parentLayer)
        {
            // Parents this layer to the other wrapper's engine layer, so that wrapper must still
            // be attached.
            PyObject.SetParentLayer(parentLayer.PyObject);
        }
        public void on()
        {
            Status.IsDisplay = true;
            UnityEngine.Debug.Log("py on");
        }
        public void off()
        {
            Status.IsDisplay = false;
        }
        public (float x,float y,float z) pos()
        {
            var p = Status.Position;
            return (p.x, p.y, p.z);
        }
        public void pos(float x, float y)
        {
            // Keeps the current depth and changes only x and y.
            var pos = new UnityEngine.Vector3(x, y, Status.Position.z);
            Status.Position = pos;
        }
        public void pos(float x, float y, float z)
        {
            var pos = new UnityEngine.Vector3(x, y, z);
            Status.Position = pos;
            // The three-value form also copies z into the anchor, so position and anchor share the
            // same depth.
            pos = Status.Anchor;
            pos.z = z;
            Status.Anchor = pos;
        }
        public void scale(float scale)
        {
            // Scale always keeps z at 1, so scale(2) gives (2, 2, 1).
            var s = new UnityEngine.Vector3(scale, scale, 1.0f);
            Status.Scale = s;
        }
        public void scale(float x, float y)
        {
            var s = new UnityEngine.Vector3(x, y, 1.0f);
            Status.Scale = s;
        }
        public void color(float r, float g, float b, float a = 1.0f)
        {
            // Components range from 0 to 1 and become bytes from 0 to 255 through the Color32
            // conversion.
            var c =(UnityEngine.Color32)new UnityEngine.Color(r, g, b, a);
            Status.Color = c;
        }
        public void blend(float a = 1.0f)
        {
            // Changes alpha only, scaled by 256 and clamped to 0..255. blend(1) gives 255,
            // blend(0.5) gives 128, and negative values give 0.
            int co = System.Math.Max(0, System.Math.Min(255, (int)(a * 256)));
            var color = Status.Color;
            color.a = (byte)co;
            Status.Color = color;
        }
        #endregion
    }

    /// <summary>
    /// PyImage
    /// </summary>
    public class PyImage : PyObjectBase<AtxImage>
    {
        /// <summary>
        /// Disposes the image before the base gives the ID back. PyGraphic.image uses this image
        /// without storing it.
        /// </summary>
        public override void ReleaseObject()
        {
            PyObject?.Dispose();
            base.ReleaseObject();
        }

        #region Python API
        public override string type()
        {
            return "PyImage";
        }
        #endregion
    }

    public class PyLayer : PyLayerBase<CsLayer>
    {
        protected override void OnUpdateObject(CsLayer obj)
        {
            // Root layers keep their scene names. Others are renamed from their ID, for example
            // PyLayer[5].
            if (IsStatic) { return; }
            var key = string.Format("PyLayer[{0}]", ID);
            obj.BaseGameObject.name = key;
        }

        #region Python API

        public override string type()
        {
            return "PyLayer";
        }
        #endregion
    }

    public class PyGraphic : PyLayerBase<CsGraphicMeshPacking>
    {
        public PyGraphic()
        {
        }

        /// <summary>
        /// Image read by load(), owned and disposed by this wrapper. Images passed in through
        /// image() are not stored here.
        /// </summary>
        AtxImage currentImage = null;
        /// <summary>
        /// Container created on each Initialize and reused by every later load or image call.
        /// </summary>
        CsGraphicMeshContainer currentContainer = null;

        public override void ReleaseObject() 
        {
            PyObject?.Dispose();
            if(currentImage != null) { currentImage.Dispose(); currentImage = null; }
            if (currentContainer != null) { currentContainer.Dispose(); currentContainer = null; }
            base.ReleaseObject() ;
        }

        protected override void OnUpdateObject(CsGraphicMeshPacking obj)
        {
            // Runs inside Initialize, so every graphic has its container before any load.
            currentContainer = new CsGraphicMeshContainer();
            currentContainer.enableStencil = false; // Shaderでの設定を優先
            currentContainer.UpdateStatus();

            // New graphics always start under the root layer of the default 2D layer set. The key
            // comes from the ID: 0x020000 gives PyGraphic[131072].
            var parentLayer = KeyManager<LayerSetManager, CsLayerSet>.Instance.DefaultVisual2DLayerSet.RootLayer;
            obj.SetParentLayer(parentLayer);
            var key = string.Format("PyGraphic[{0}]", ID);
            obj.UpdateKeyName(key);
        }

        bool LoadImage(string fileName, int id = 0)
        {
            // Reads the file under the IMAGE tag. The previous image is disposed only after the
            // container accepts the new one, so a failed load keeps the old image.
            var image = SingletonClass<global::DalraDor.File.FileManager>.Instance.ReadAtxImage("IMAGE", fileName, true);
            if (image != null)
            {
                if(currentContainer.ReadFile(image, fileName, id))
                {
                    currentImage?.Dispose();
                    currentImage = image;
                    // Mesh is added under id with priority 10.
                    PyObject.AddMesh(id, 10, currentContainer);
                    return true;
                }
            }
            return false;
        }

        bool SetImage(PyImage image, string fileName, int id, int pri = 10)
        {
            // Uses the PyImage's engine image as it is. pri defaults to 10, as in load.
            if (currentContainer.ReadFile(image.PyObject, fileName, id))
            {
                PyObject.AddMesh(id, pri, currentContainer);
                return true;
            }
            return false;
        }

        #region Python API
        public override string type()
        {
            return "PyGraphic";
        }
        public bool load(string fileName, int id = 0)
        {
            return LoadImage(fileName, id);
        }
        public bool image(PyImage pyImage, string fileName)
        {
            // The two-argument form uses id 0 and priority 10.
            return image(pyImage, fileName, 0, 10);
        }
        public bool image(PyImage pyImage, string fileName, int id, int pri = 10)
        {
            return SetImage(pyImage, fileName, id, pri);
        }
        #endregion
    }

    public class PyImageManager : PyManagerBase<AtxImage>
    {
        public PyImageManager()
        {
            // Image IDs are issued from 0x010000 upward.
            SetBaseID(BaseNumber.Image);
        }


        #region Python API
        public PyImage load(string fileName)
        {
            // Returns null when the file cannot be read. Otherwise the new wrapper is registered
            // and initialized before it is returned.
            var image = SingletonClass<global::DalraDor.File.FileManager>.Instance.ReadAtxImage("IMAGE", fileName, true);
            PyImage pyImage = null;
            if (image != null)
            {
                pyImage = new PyImage();
                CreateObject(pyImage, image);
            }
            var ng = image == null ? "NG" : "OK";
            UnityEngine.Debug.Log("pyImage.load "+fileName+" "+ng);
            return pyImage;
        }
        #endregion
    }

    public class PyLayerManager : PyManagerBase<CsLayer>
    {
        public PyLayerManager()
        {
            // There is no SetBaseID call, so BaseID stays 0 and the two root wrappers made here
            // get IDs 0 and 1. The layer set manager's default sets must exist at this point.
            var layerSetMgr = KeyManager<LayerSetManager, CsLayerSet>.Instance;
            VISUAL2D = GetRootLayer(layerSetMgr.DefaultVisual2DLayerSet);
            VISUAL3D = GetRootLayer(layerSetMgr.DefaultVisual3DLayerSet);
        }

        PyLayer GetRootLayer(CsLayerSet layerSet)
        {
            var rootLayer = layerSet.RootLayer;
            var pyRootLayer = new PyLayer();
            // Set before CreateObject so the root layer is neither renamed nor disposed on
            // release.
            pyRootLayer.SetStatic();
            CreateObject(pyRootLayer, rootLayer);
            return pyRootLayer;
        }

        #region Python API

        public PyLayer VISUAL2D { get; private set; }
        public PyLayer VISUAL3D { get; private set; }

        public PyLayer create()
        {
            // Without a parent argument, the new layer is attached to the 2D root layer.
            return create(VISUAL2D);
        }

        public PyLayer create(PyLayer parentLayer)
        {
            var layer = new CsLayer();
            var pyLayer = new PyLayer();
            // Registered first, so the layer is named from its new ID before it is parented.
            CreateObject(pyLayer, layer);
            layer.SetParentLayer(parentLayer.PyObject);
            return pyLayer;
        }
        #endregion
    }

    public class PyGraphicManager : PyManagerBase<CsGraphicMeshPacking>
    {

        public PyGraphicManager()
        {
            SetBaseID(BaseNumber.Graphic);
        }

        #region Python API
        public PyGraphic create()
        {
            var graphic = new CsGraphicMeshPacking();
            var pyGraphic = new PyGraphic();
            CreateObject(pyGraphic, graphic);
            return pyGraphic;
        }
        public PyGraphic load(string fileName, int id = 0)
        {
            var pyGraphic = create();
            // Returns null when the file fails to load.
            return (pyGraphic != null && pyGraphic.load(fileName, id)) ? pyGraphic : null;
        }
        #endregion
    }

    /// <summary>
    /// Script front end for one group of graphic slots in GraphicController, addressed by text keys
    /// rather than by wrapper objects.
    /// </summary>
    public class PyCommandGraphic  
    {
        string BaseKey = "cg";
        int IndexLimit = 6;
        GraphicController controller = SingletonClass<GraphicController>.Instance;

        public PyCommandGraphic(string key, int indexLimit = 6)
        {
            BaseKey = key;
            IndexLimit = indexLimit;
        }

        string GetKey(int index)
        {
            // The key is the group name, a space and the index: BaseKey cg with index 3 gives 'cg
            // 3'.
            return string.Format("{0} {1}", BaseKey, index);
        }

        string GetPlaneKey(int index)
        {
            // Plane keys do not depend on the group: plane index 2 gives 'pl 2'.
            return string.Format("pl {0}", index);
        }

        public void load(int index, string fileName)
        {
            string key = GetKey(index);
            controller.CommandLoad(key, fileName, null);
        }

        public void clear(int index)
        {
            string key = GetKey(index);
            controller.CommandClear(key);
        }

        public void motion(int index, string motionParam)
        {
            string key = GetKey(index);
            controller.CommandMotion(key, motionParam);
        }

        public void plane(int index, int planeIndex)
        {
            string key = GetKey(index);
            string plKey = GetPlaneKey(planeIndex);
            controller.CommandPl(key, plKey);
        }

        public void mode2d(int index)
        {
            string key = GetKey(index);
            controller.CommandTargetLayer2D(key);
        }

        public void mode3d(int index)
        {
            string key = GetKey(index);
            controller.CommandTargetLayer3D(key);
        }

        public void position(int index, float x, float y)
        {
            string key = GetKey(index);
            // The two-value form wraps a Vector2 in VectorMask, while the three-value form below
            // passes a full Vector3.
            controller.CommandPosition(key, new VectorMask(new UnityEngine.Vector2(x, y)));
        }

        public void position(int index, float x, float y, float z)
        {
            string key = GetKey(index);
            controller.CommandPosition(key, new UnityEngine.Vector3(x, y, z));
        }

    }
    /// <summary>
    /// Root object handed to scripts: four graphic groups, three object managers and common
    /// helpers.
    /// </summary>
    public class PythonAPI
    {
        public PyCommandGraphic bg { get; private set; }
        public PyCommandGraphic cg { get; private set; }
        public PyCommandGraphic eg { get; private set; }
        public PyCommandGraphic fg { get; private set; }
        /// <summary>
        /// Managers are built together with the API object, so the layer manager reads the default
        /// layer sets at that moment.
        /// </summary>
        public PyImageManager image { get; private set; } = new PyImageManager();
        public PyGraphicManager graphic { get; private set; } = new PyGraphicManager();
        public PyLayerManager layer { get; private set; } = new PyLayerManager();

        public PythonAPI()
        {
            bg = new PyCommandGraphic("bg", 6);
            cg = new PyCommandGraphic("cg", 6);
            eg = new PyCommandGraphic("eg", 6);
            fg = new PyCommandGraphic("fg", 6);
        }

        public void Dispose()
        {
            ReleaseObject();
        }

        void ReleaseObject()
        {
            // Each manager clears and disposes its wrappers and is then set to null, so calling
            // Dispose again does nothing.
            if (image != null) { image.Dispose(); image = null; }
            if (graphic != null) { graphic.Dispose(); graphic = null; }
            if (layer != null) { layer.Dispose(); layer = null; }
        }

        #region Python API 共通
        public void log(string str)
        {
            UnityEngine.Debug.Log(str);

        }
        public void log(int n)
        {
            UnityEngine.Debug.Log(n);

        }
        public void log(float f)
        {
            UnityEngine.Debug.Log(f);
        }
        public float rand()
        {
            // A value from 0 to 1, both ends included.
            return UnityEngine.Random.value;
        }
        public int rand(int start, int end)
        {
            // Unity's integer Range excludes its upper bound, so end + 1 makes both ends
            // inclusive: rand(1, 6) returns 1 to 6.
            return UnityEngine.Random.Range( start, end+1);
        }
        public float rand(float start, float end)
        {
            // The float form returns a value from start to end, both included.
            return UnityEngine.Random.Range(start, end);
        }

        #endregion
    }
}
