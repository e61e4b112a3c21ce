using System.Collections.Generic;
using UnityEngine;
using DalraDor;

namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// Base of the image objects: one graphic (a mesh container or an atlas texture, made by the
	/// subclass) linked to the plane object given by PLANE, or else put on the script's layer set,
	/// with a priority, its image size and the position, anchor, colour and display the OBJECT
	/// columns set.
	/// </summary>
	public class FeScriptObjectCImage : FeScriptObject
	{
		public CsGraphic csGraphic { get; protected set; }

		/// <summary>
		/// The plane object the graphic is drawn on (the PLANE column); null for the layer set.
		/// </summary>
		public FeScriptObject Plane { get; protected set; }

		/// <summary>
		/// Drawing order; SetPriority turns it into the rendering order and the anchor's z.
		/// </summary>
		public float Priority { get; set; } = 0;

		/// <summary>
		/// The size of the image shown, set when the image is read.
		/// </summary>
		public Vector2 Size { get; protected set; } = Vector2.zero;

		public ImageFlipAttribute imageAttribute { get; protected set; } = new ImageFlipAttribute();

		public FeScriptObjectCImage(FeScriptObjectManager manager, int id) : base(manager, id)
		{
			this.Status.Position = Vector3.zero;
			this.Status.Anchor = Vector3.zero;
			this.Status.Color = new Color32(255, 255, 255, 255);
			this.Status.IsDisplay = true;
			this.objectType = ObjectType.CIMAGE;
		}

		public override void Dispose()
		{
			if (csGraphic != null)
			{
				csGraphic.Dispose();
				csGraphic = null;
			}
			csObject = null;
			base.Dispose();
		}

		public override void SetInitializeParam(List<InitializeHead> head, List<InitializeParam> param)
		{
			base.SetInitializeParam(head, param);

			for (int i = 0; i < head.Count && i < param.Count; ++i)
			{
				switch (head[i])
				{
					case InitializeHead.POSISION:
						this.Status.Position = param[i].paramVector2;
						break;
					case InitializeHead.BASE:
						this.Status.Anchor = param[i].paramVector2;
						break;
					case InitializeHead.POS2:
						{
							string filename;
							int id;
							if (objectManager.GetFilenameAndID(param[i].paramString, out filename, out id))
							{
								this.Status.Position = scriptPlayer.GetImagePos(filename, id);
							}
						}
						break;
					case InitializeHead.PLANE:
						Plane = param[i].paramObject;
						break;
					case InitializeHead.PRI:
						Priority = param[i].paramInt;
						break;
					case InitializeHead.COLOR:
						this.Status.Color = param[i].paramColor;
						break;
					case InitializeHead.BLEND:
						// Only alpha changes, so a later COLOR overwrites it.
						this.Status.Color = new Color32(this.Status.Color.r, this.Status.Color.g, this.Status.Color.b, (byte)param[i].paramInt);
						break;
					case InitializeHead.DISP:
						this.Status.IsDisplay = param[i].paramBool;
						break;
				}
			}
		}

		public CsGraphicMeshContainer GetMesh()
		{
			return csGraphic as CsGraphicMeshContainer;
		}

		public CsGraphicAtrasTexture GetAtx()
		{
			return csGraphic as CsGraphicAtrasTexture;
		}

		/// <summary>
		/// The plane object the image is attached to; null when it is on the layer set.
		/// </summary>
		public FeScriptObject GetAttachPlane()
		{
			return Plane;
		}

		/// <summary>
		/// Links the graphic to the plane object's plane, or to the script's layer set when there
		/// is none and the graphic has an object of its own (a mesh container has none: only a
		/// plane that packs it draws it).
		/// </summary>
		protected virtual void ChangePlane()
		{
			if (csGraphic == null)
			{
				return;
			}
			var plane = Plane as FeScriptObjectCPlane;
			var csPlane = plane != null ? plane.GetPlane() as CsPlane : null;
			if (csPlane != null)
			{
				csGraphic.SetLinkPlane(csPlane);
			}
			else if (csGraphic.GraphicBaseGameObject != null)
			{
				csGraphic.SetLinkLayer(scriptPlayer.fesLayerSet.RootLayer);
			}
		}

		/// <summary>
		/// Puts the priority into the anchor's z, as the planes do, and into the rendering order;
		/// it must run before ApplyStatus pushes the anchor.
		/// </summary>
		public virtual void SetPriority()
		{
			Vector3 anchor = this.Status.Anchor;
			anchor.z = PlanePriorityToZ(Priority);
			this.Status.Anchor = anchor;
			if (csGraphic != null)
			{
				csGraphic.SetRenderingOrder((int)Priority);
			}
		}

		/// <summary>
		/// Takes src's status, priority, plane, size and flip attribute; the subclass copies its
		/// image and initializes.
		/// </summary>
		public bool Clone(FeScriptObjectCImage src)
		{
			if (src == null)
			{
				return false;
			}
			this.Status.Position = src.Status.Position;
			this.Status.Anchor = src.Status.Anchor;
			this.Status.Color = src.Status.Color;
			this.Status.IsDisplay = src.Status.IsDisplay;
			this.Priority = src.Priority;
			this.Plane = src.Plane;
			this.Size = src.Size;
			this.imageAttribute.Import(src.imageAttribute.Export());
			return true;
		}
	}
}
