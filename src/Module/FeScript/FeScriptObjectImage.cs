/*
 * Image object that maps a script index to an image id through idMap and loads that image into a
 * CsGraphicMeshContainer linked to its plane. SetInitializeParam gathers the file, the current
 * index, the position mode and ID+n table entries. Initialize creates the graphic once, forces a
 * load by resetting currentId, and links the graphic to the plane. SetCurrentID and LoadImage then
 * run ChangeID, which reloads the graphic only when the mapped id changes or a reload is forced.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using DalraDor;

namespace DalraDor.Module.FeScript
{
    public class FeScriptObjectImage : FeScriptObjectCImage
    {
        protected string File = "";
        /// <summary>
        /// Last id loaded; -1 means nothing has been loaded yet, and ChangeID compares against it.
        /// </summary>
        protected int currentId = -1;

        /// <summary>
        /// Key into idMap, defaulting to 0; it is set by the IDN head or by SetCurrentID.
        /// </summary>
        protected int currentIdIndex;
        protected Dictionary<int, int> idMap = new Dictionary<int, int>();

        /// <summary>
        /// Set from BTYPE when non-zero; when true, ReadFile is given -1 instead of the mapped id.
        /// </summary>
        protected bool posMode;

        public FeScriptObjectImage(FeScriptObjectManager manager, int id) : base(manager, id)
        {
            objectType = ObjectType.IMAGE;

            // Seeds identity entries 0 to 31, so index n shows image n until it is remapped.
            for (int i = 0; i < 32; ++i)
            {
                idMap.Add(i, i);
            }
        }

        ~FeScriptObjectImage()
        {

        }

        public override void SetInitializeParam(List<InitializeHead> head, List<InitializeParam> param)
        {
            base.SetInitializeParam(head, param);

            for (int i = 0; i < head.Count && i < param.Count; ++i)
            {
                if (head[i] >= InitializeHead.ID)
                {
                    // For example, head ID + 5 with paramInt 12 makes index 5 show image 12; a
                    // later entry for the same index replaces the earlier one.
                    int id = (int)(head[i] - InitializeHead.ID);
                    if (idMap.ContainsKey(id))
                    {
                        idMap[id] = param[i].paramInt;
                    }
                    else
                    {
                        idMap.Add(id, param[i].paramInt);
                    }
                }
                else
                {
                    switch (head[i])
                    {
                        case InitializeHead.FILE:
                            File = param[i].paramString;
                            break;
                        case InitializeHead.IDN:
                            currentIdIndex = param[i].paramInt;
                            break;
                        case InitializeHead.BTYPE:
                            posMode = (param[i].paramInt != 0);
                            break;
                    }
                }
            }

        }

        public override void Initialize()
        {
            // The graphic is created only once, so a repeated Initialize (as Clone performs)
            // reuses it.
            if (csGraphic == null)
            {
                csGraphic = new CsGraphicMeshContainer();
                csGraphic.referenceId = objectID;
            }

            csObject = csGraphic;
            // Clearing the flag keeps the base Update from reparenting this graphic's GameObject.
            isAttachParent = false;

            SetPriority();

            // Resetting to -1 makes ChangeID load, unless the current index is missing from idMap,
            // in which case the id is also -1 and nothing loads.
            currentId = -1;
            ChangeID(false);

            ChangePlane();

            ApplyStatus();

            var mesh = GetMesh();
            if(mesh != null)
            {
                mesh.UpdateKeyName(finalObjectName);
                mesh.SetRenderingOrder((int)Priority);
            }
        }

        protected override void ChangePlane()
        {
            if (Plane != null && csGraphic != null)
            {
                // Only a FeScriptObjectPlane can take the graphic; a plane of any other type
                // leaves it unlinked.
                var pp = Plane as FeScriptObjectPlane;
                if (pp != null)
                {
                    pp.LinkGraphic(csGraphic, Priority);
                }
            }
        }

        public int GetCurrentID()
        {
            if (idMap.ContainsKey(currentIdIndex))
            {
                return idMap[currentIdIndex];
            }
            return -1;
        }

        /// <summary>
        /// Reloads only if the newly mapped id differs from currentId, unless force is set.
        /// </summary>
        public void SetCurrentID(int id, bool force = false)
        {
            currentIdIndex = id;
            ChangeID(force);
        }

        /// <summary>
        /// Does not reload by itself; the change shows on the next ChangeID that sees a different
        /// id.
        /// </summary>
        public void SetIDTable(int id, int no)
        {
            if (idMap.ContainsKey(id))
            {
                idMap[id] = no;
            }
            else
            {
                idMap.Add(id, no);
            }
        }

        public virtual bool ChangeID(bool force = false)
        {
            int id = GetCurrentID();

            // Returns true whenever the id changed or force is set, even when no mesh exists; in
            // that case only the status is applied and the id recorded.
            if (currentId != id || force)
            {
                var mesh = GetMesh();
                if (mesh != null)
                {
                    //  IDが変更された時
                    csGraphic.Invalidate(csGraphic.VisualStatusSet.Old);
                    // A file spec containing a comma is passed whole to the graphic's ReadFile;
                    // otherwise the image data comes from scriptPlayer, and if that is null the
                    // mesh is left as it was.
                    if (File.IndexOf(',') >= 0)
                    {
                        csGraphic.ReadFile(File);
                    }
                    else
                    {
                        var data = scriptPlayer.GetImage(File);
                        if (data != null)
                        {
                            mesh.SetStatusAttribute(imageAttribute);
                            // The size is refreshed from the mesh bounding box only after this
                            // read.
                            mesh.ReadFile(data, File, posMode ? -1 : id);
                            ResetImageSize();
                        }
                    }

                    if (csGraphic != null)
                    {
                        csGraphic.Status.Color = Status.Color;
                    }

                    SetPriority();

                    csGraphic.Invalidate(csGraphic.Status);
                }

                ApplyStatus();

                currentId = id;
                return true;
            }

            return false;
        }

        public void LoadImage(string fileName)
        {
            File = fileName;
            // With force true, ChangeID always returns true, so the plane link is always redone
            // here.
            if (ChangeID(true))
            {
                ChangePlane();
            }
        }

        protected virtual void ResetImageSize()
        {

            var mesh = GetMesh();
            if (mesh == null)
            {
                return;
            }

            // Takes the size from the loaded mesh's bounding box and does nothing when there is no
            // mesh.
            Size = new Vector2(mesh.boundingBox.width, mesh.boundingBox.height);
        }

        public virtual bool GetAttribute(int id, out Rect rect, out int color)
        {
            // Here this always reports false with an empty rect and zero color.
            rect = Rect.zero;
            color = 0;
            return false;
        }

        public bool Clone(FeScriptObjectImage src)
        {
            if (src == null)
            {
                return false;
            }

            base.Clone(src);

            // Copies the table into a new dictionary so later edits here do not change src.
            idMap = new Dictionary<int, int>(src.idMap);
            this.File = src.File;
            currentIdIndex = src.currentIdIndex;
            posMode = src.posMode;

            // Re-running Initialize reloads the image using the copied file and index.
            Initialize();

            return true;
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
