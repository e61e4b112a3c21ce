/*
 * Plane objects. FeScriptObjectCPlane parses position, anchor, size, color, alpha, priority and
 * display, then builds a CsColorPlane under the script player's root layer, with z derived from
 * priority. FeScriptObjectPlane builds a CsFesPlane over a region of the current VRAM and a
 * CsGraphicMeshPacking that gathers image meshes linked through LinkGraphic. The EFKPLANE and
 * M2PLANE types only set their type and leave Initialize empty. Sleep hides a plane and Resume
 * restores the display state it saved.
 */
using System.Collections.Generic;
using UnityEngine;
using DalraDor;

namespace DalraDor.Module.FeScript
{
    internal class FeScriptObjectEfkPlane : FeScriptObjectCPlane
    {
        public FeScriptObjectEfkPlane(FeScriptObjectManager manager, int id) : base(manager, id)
        {
            objectType = ObjectType.EFKPLANE;
        }

        public override void SetInitializeParam(List<InitializeHead> head, List<InitializeParam> param)
        {
            base.SetInitializeParam(head, param);
        }

        /// <summary>
        /// This is empty, so neither a plane nor a layer object is created for this type.
        /// </summary>
        public override void Initialize()
        {
        }

        // 基本処理
        public override void Sleep()
        {
            base.Sleep();
        }

        public override void Resume()
        {
            base.Resume();
        }
    }

    internal class FeScriptObjectCPlane : FeScriptObject
    {
        protected CsPlaneBase csPlane;

        /// <summary>
        /// Display state saved by Sleep and restored by Resume; calling Sleep twice before Resume
        /// would save the already hidden state.
        /// </summary>
        protected bool tmpDisplay;

        /// <summary>
        /// The default 5000 maps to z = -600 through PlanePriorityToZ.
        /// </summary>
        protected float Priority = 5000;

        public Vector2 Size { get; protected set; } = Vector2.zero;

        public FeScriptObjectCPlane(FeScriptObjectManager manager, int id) : base(manager, id)
        {
            // Defaults to opaque white, displayed, at the origin, until parameters override these.
            this.Status.Position = Vector3.zero;
            this.Status.Anchor = Vector3.zero;
            this.Status.Color = new Color32(255, 255, 255, 255);
            this.Status.IsDisplay = true;
            this.objectType = ObjectType.CPLANE;
        }

        ~FeScriptObjectCPlane()
        {
        }
        
        public override void Dispose()
        {
            if (csPlane != null)
            {
                // Releases the layer plane before the base unlinks this object from its parent.
                csPlane.Dispose();
                csPlane = null;
            }
            base.Dispose();
        }

        public override void SetInitializeParam(List<InitializeHead> head, List<InitializeParam> param)
        {
            base.SetInitializeParam(head, param);

            for (int i = 0; i < head.Count && i < param.Count; ++i)
            {
                var headcode = head[i];
                // Entries apply in list order, so a later entry for the same field wins. BLEND
                // replaces only the alpha, which means COLOR followed by BLEND keeps COLOR's rgb,
                // while BLEND followed by COLOR loses the blend alpha.
                switch (headcode)
                {
                    case InitializeHead.POSISION:
                        this.Status.Position = param[i].paramVector2;
                        break;
                    case InitializeHead.BASE:
                        this.Status.Anchor = param[i].paramVector2;
                        break;
                    case InitializeHead.POS2:
                        string fn2;
                        int id2;
                        // The string is split into a file name and an ID by the manager; if that
                        // fails, the position is left unchanged. SIZE2 follows the same rule.
                        if (objectManager.GetFilenameAndID(param[i].paramString, out fn2, out id2))
                        {
                            this.Status.Position = scriptPlayer.GetImagePos(fn2, id2);
                        }
                        break;
                    case InitializeHead.SIZE:
                        Size = param[i].paramVector2;
                        break;
                    case InitializeHead.SIZE2:
                        string fn3;
                        int id3;
                        if (objectManager.GetFilenameAndID(param[i].paramString, out fn3, out id3))
                        {
                            Size = scriptPlayer.GetImageSize(fn3, id3);
                        }
                        break;
                    case InitializeHead.COLOR:
                        this.Status.Color = param[i].paramColor;
                        break;
                    case InitializeHead.PRI:
                        Priority = (float)(param[i].paramInt);
                        break;
                    case InitializeHead.BLEND:
                        this.Status.Color = new Color32(this.Status.Color.r, this.Status.Color.g, this.Status.Color.b, (byte)(param[i].paramInt));
                        break;
                    case InitializeHead.DISP:
                        this.Status.IsDisplay = param[i].paramBool;
                        break;
                    // PARENT is handled by the base parser, and VRAM by FeScriptObjectPlane; these
                    // heads are otherwise ignored here.
                    case InitializeHead.PLANE:
                    case InitializeHead.PARENT:
                    case InitializeHead.VRAM:
                    case InitializeHead.IDN:
                    case InitializeHead.ENABLE:
                    case InitializeHead.DEF:
                        break;
                }
            }
        }

        public override void Initialize()
        {
            var plane = new CsColorPlane();
            csPlane = plane;
            csObject = csPlane;

            csPlane.SetParentLayer(scriptPlayer.fesLayerSet.RootLayer);

            // Size is truncated to whole pixels, so 12.7 becomes 12.
            var size = new Vector2Int((int)Size.x, (int)Size.y);

            plane.SetSize(size);

            csPlane.UpdateKeyName(finalObjectName);

            if (isAttachParent)
            {
                csPlane.enableCorrectPosition = false;
            }

            // The priority goes into Anchor.z before ApplyStatus, so that the z reaches the layer.
            SetPriority();

            ApplyStatus();
        }

        public CsPlaneBase GetPlane()
        {
            return csPlane;
        }

        /// <summary>
        /// Writes the z only into Status; it reaches the layer at the next ApplyStatus.
        /// </summary>
        protected void SetPriority()
        {
            float z = PlanePriorityToZ(Priority);
            Vector3 anchor = this.Status.Anchor;
            anchor.z = z;
            this.Status.Anchor = anchor;
        }

        public float GetPriority()
        {
            return this.Priority;
        }

        /// <summary>
        /// Only a CsFesPlane answers here, giving its mask object's world position minus its local
        /// position; otherwise the result is the zero vector.
        /// </summary>
        public Vector3 GetVramPosition()
        {
            Vector3 vp = new Vector3(0.0f, 0.0f, 0.0f);

            if (csPlane != null)
            {
                var plane = csPlane as CsFesPlane;
                if (plane != null)
                {
                    vp = plane.PlaneFesVramMaskGameObject.transform.position - plane.PlaneFesVramMaskGameObject.transform.localPosition;
                }
            }

            return vp;
        }

        public Vector3 GetPosition()
        {
            Vector3 pos = new Vector3(0.0f, 0.0f, 0.0f);

            if (csPlane != null)
            {
                // Yields the zero vector unless the plane is a CsPlane.
                var plane = csPlane as CsPlane;
                if (plane != null)
                {
                    pos = plane.Status.Position;
                }
            }

            return pos;
        }

        // 基本処理
        public override void Sleep()
        {
            base.Sleep();

            if(csPlane != null)
            {
                // The saved flag is read from the layer plane's own status, not from this object's
                // Status.
                tmpDisplay = csPlane.Status.IsDisplay;
                csPlane.Status.IsDisplay = false;
            }

            ApplyStatus();
        }

        public override void Resume()
        {
            base.Resume();

            if (csPlane != null)
            {
                csPlane.Status.IsDisplay = tmpDisplay;
            }

            ApplyStatus();
        }
    }

    internal class FeScriptObjectM2Plane : FeScriptObjectCPlane
    {
        public FeScriptObjectM2Plane(FeScriptObjectManager manager, int id) : base(manager, id)
        {
            objectType = ObjectType.M2PLANE;
        }

        public override void SetInitializeParam(List<InitializeHead> head, List<InitializeParam> param)
        {
            base.SetInitializeParam(head, param);
        }

        public override void Initialize()
        {
        }

        // 基本処理
        public override void Sleep()
        {
            base.Sleep();
        }

        public override void Resume()
        {
            base.Resume();
        }
    }

    internal class FeScriptObjectPlane : FeScriptObjectCPlane
    {
        /// <summary>
        /// Read from the VRAM head and truncated to integers when the plane is built.
        /// </summary>
        protected Vector2 VramPosition = Vector2.zero;
        /// <summary>
        /// Null until Initialize runs, and released in Dispose.
        /// </summary>
        CsGraphicMeshPacking meshPacking;

        public FeScriptObjectPlane(FeScriptObjectManager manager, int id) : base(manager, id)
        {
            objectType = ObjectType.PLANE;
        }

        public override void SetInitializeParam(List<InitializeHead> head, List<InitializeParam> param)
        {
            base.SetInitializeParam(head, param);

            for (int i = 0; i < head.Count && i < param.Count; ++i)
            {
                if (head[i] == InitializeHead.VRAM)
                {
                    VramPosition = param[i].paramVector2;
                }
            }
        }

        public override void Initialize()
        {
            var plane = new CsFesPlane();
            csPlane = plane;
            csObject = csPlane;

            csPlane.SetParentLayer(scriptPlayer.fesLayerSet.RootLayer);

            var posi = new Vector2Int((int)VramPosition.x, (int)VramPosition.y);
            var size = new Vector2Int((int)Size.x, (int)Size.y);

            // The plane shows a region of the player's current VRAM, starting at VramPosition and
            // spanning Size.
            plane.SetVram(scriptPlayer.CurrentVram, posi, size);

            csPlane.UpdateKeyName(finalObjectName);

            plane.EnableSortingOrder(false);

            if(isAttachParent)
            {
                csPlane.enableCorrectPosition = false;
            }

            meshPacking = new CsGraphicMeshPacking();
            // Meshes added later through LinkGraphic are drawn through this plane.
            meshPacking.SetLinkPlane(plane);
            // The plane's display shows and hides the packed meshes; the packing is always shown.
            meshPacking.SetStatusDisplay(true);

            SetPriority();

            ApplyStatus();
        }

        public override void Dispose()
        {
            // The packing is released before the base disposes the plane it links to.
            if(meshPacking != null)
            {
                meshPacking.Dispose();
                meshPacking = null;
            }
            base.Dispose();
        }

        /// <summary>
        /// Requires Initialize to have run, since meshPacking is created there; a graphic other
        /// than a mesh container (a scene's picture) is linked to the plane itself.
        /// </summary>
        public void LinkGraphic(CsGraphic cg,float pri)
        {
            var mesh = cg as CsGraphicMeshContainer;
            if (mesh != null)
            {
                // Meshes are keyed by referenceId, which FeScriptObjectImage sets to its objectID.
                meshPacking.AddMesh(cg.referenceId, pri, mesh);
            }
            else if (cg != null)
            {
                cg.SetLinkPlane(csPlane as CsPlane);
                // The priority is truncated to an integer rendering order.
                cg.SetRenderingOrder((int)pri);
            }
        }

        public void UpdateGraphic(CsGraphic cg)
        {
            // Graphics that are not mesh containers are ignored here; a mesh is looked up by its
            // referenceId.
            if (cg is CsGraphicMeshContainer)
            {
                meshPacking.UpdateMesh(cg.referenceId);
            }
        }

        // 基本処理
        public override void Sleep()
        {
            base.Sleep();
        }

        public override void Resume()
        {
            base.Resume();
        }
    }
}
