/*
 * Clickable image object that mirrors its hit area into the script player's button manager, keyed
 * by its object ID. Initialize registers it above the other objects and applies the enable flag.
 * Parameter setup, ID changes, status and motion changes and plane-anchor moves all recompute the
 * bounding box, either from an explicit size or from the mesh bounds. Status changes call the
 * object's UNFOCUS, FOCUS or PUSH_L script handlers, and Sleep and Resume disable the button and
 * later restore the saved enable state.
 */
using System.Collections.Generic;
using UnityEngine;

using DalraDor;

#pragma warning disable 0169 // 이 필드는 사용되지 않습니다.
#pragma warning disable 0219 // 변수가 할당만 되고 참조되지 않았습니다.
#pragma warning disable 0414 // 변수를 사용했지만 해당 위치에 값 설정이 되지 않았습니다.
#pragma warning disable 0162 // 연결할 수 없는 코드입니다.
namespace DalraDor.Module.FeScript
{
	class FeScriptObjectButton : FeScriptObjectImage
	{
		protected FeScriptButtonManager buttonManager;
		/// <summary>
		/// This is set when the size or ID changes, and the next Update rebuilds the bounding box
		/// once and clears it.
		/// </summary>
		protected bool UpdateBoundingBox = false;
		/// <summary>
		/// Holds IsEnable across Sleep so that Resume can restore it.
		/// </summary>
		protected bool tmpEnable = false;

		protected bool IsEnable = true;
		protected Vector3 planeAnchor = Vector3.zero;	// 부모 평면의 앵커 기준점
		/// <summary>
		/// When non-zero, this overrides the mesh bounds as the hit-area size.
		/// </summary>
		private Vector2 buttonSize = Vector2.zero;


		public FeScriptObjectButton(FeScriptObjectManager manager, int id) : base(manager, id)
		{
			buttonManager = manager.scriptPlayer.fesButtonManager;
			this.objectType = ObjectType.BUTTON;
		}
		public override void Dispose()
		{
			base.Dispose();
			// Removes the hit area from the button manager after base disposal, using the same
			// objectID it was registered with.
			buttonManager.EraseButton(objectID);
		}

		public override void SetInitializeParam(List<InitializeHead> head, List<InitializeParam> param)
		{
			base.SetInitializeParam(head, param);

			for(int i=0;i<head.Count && i<param.Count;i++)
			{
				var h = head[i];

				switch(h)
				{
				case InitializeHead.ENABLE:
					IsEnable = param[i].paramBool;
					break;
				case InitializeHead.SIZE:
					buttonSize = param[i].paramVector2;
					UpdateBoundingBox = true;
					break;
				// SIZE2 takes the size from an image cell named by the parameter string, and if
				// that lookup fails the size is left unchanged.
				case InitializeHead.SIZE2:
					{
						string filename;
						int id;
						// ID는 셀넘버가 된다.
						if (objectManager.GetFilenameAndID(param[i].paramString, out filename, out id) == true)
						{
							buttonSize = scriptPlayer.GetImageSize(filename, id);
							UpdateBoundingBox = true;
						}
					}
					break;
				}
			}
		}

		public override void Initialize()
		{
			// 부모 평면의 Priority를 받아서 조정한다
			if(Plane != null)
			{
				var p = Plane as FeScriptObjectPlane;
				if(p != null)
				{
					// For example, a plane priority of 30 raises this button's priority by 3.
					this.Priority += p.GetPriority() / 10f; // 평면 사이의 Offset으로 적당한 수치
				}
			}

			buttonManager.AddButton(objectID, finalObjectName, this.Priority + 1000f, this);	// 버튼은 제일 위로

			Enable(IsEnable);
			// The anchor is cached here so that Update rebuilds the box only when the plane's
			// anchor later moves.
			this.planeAnchor = this.GetPlaneAnchor();

			base.Initialize();
		}

		public override bool ChangeID(bool force = false)
		{
			// The force argument is passed on to the base call.
			if(base.ChangeID(force) == true)
			{
				UpdateBoundingBox = true;
				return true;
			}

			return false;
		}

		public override void Update(float deltaTime)
		{
			// UpdateBoundingBox가 설정되어 있으면, 바운딩박스를 업데이트 해준다.
			if (this.UpdateBoundingBox == true)
			{
				ChangeBoundingBox();
				this.UpdateBoundingBox = false;
			}

			// The anchor is polled each frame, and a change re-caches it and rebuilds the box at
			// once.
			if (this.planeAnchor != this.GetPlaneAnchor())
			{
				this.planeAnchor = this.GetPlaneAnchor();
				ChangeBoundingBox();
			}
		}

		public override void ChangeButtonStatus(ButtonStatus status)
		{
			string scriptPath = null;

			switch (status)
			{
			case FeScriptObject.ButtonStatus.Normal: scriptPath = this.objectName + ".UNFOCUS"; break;
			case FeScriptObject.ButtonStatus.Active: scriptPath = this.objectName + ".FOCUS"; break;
			case FeScriptObject.ButtonStatus.Push: scriptPath = this.objectName + ".PUSH_L"; break;
			}

			// Other statuses map to no handler and call nothing.
			if (scriptPath != null)
			{
				this.objectManager.scriptPlayer.CallHandler(scriptPath, this, this.objectDim, null);
			}
		}

		public override void ApplyStatus()
		{
			base.ApplyStatus();

			ChangeBoundingBox();
		}

		protected override bool ApplyMotionStatus()
		{
			if (base.ApplyMotionStatus() == true)
			{
				ChangeBoundingBox();
				return true;
			}

			return false;
		}

		protected virtual void ChangeBoundingBox()
		{
			// 부모 평면 설정
			var p = this.Plane as FeScriptObjectPlane;
			buttonManager.SetAttachPlane(objectID, p);

			Vector3 anchor = this.planeAnchor;
			// Only the plane anchor's x and y offset the box, and z is dropped.
			anchor.z = 0;

			if(buttonSize != Vector2.zero)
			{
				buttonManager.SetPosition(objectID, this.Status.Position - this.Status.Anchor - anchor);
				buttonManager.SetSize(objectID, buttonSize);
			}
			else
			{
				if(csGraphic != null)
				{
					// 버튼 바운딩 박스 설정
					var mesh = this.GetMesh();
					if (mesh != null)
					{
						var box = mesh.boundingBox;

						// 투명 평면 안에 있다면, 이 오브젝트가 투명 평면의 앵커 안에 있다고 친다
						Vector2 pos = this.Status.Position;
						Vector2 achr = this.Status.Anchor;

						// For example, position (100,50), mesh box origin (10,-20), own anchor
						// (5,5) and plane anchor (30,40) give pos (105,25), which is sent as
						// (75,-15,0).
						pos.x += box.x;
						pos.y += box.y;
						pos -= achr;

						buttonManager.SetPosition(objectID, new Vector3(pos.x, pos.y, 0) - anchor);
						buttonManager.SetSize(objectID, new Vector2(box.width, box.height));
					}
				}
			}
		}

		public void Enable(bool enable)
		{
			this.IsEnable = enable;

			if (enable == true)
			{
				buttonManager.Enable(objectID);
			}
			else
			{
				buttonManager.Disable(objectID);
			}
		}

		public Vector3 GetPlaneAnchor()
		{
			FeScriptObjectPlane p = this.Plane as FeScriptObjectPlane;

			if (p != null)
			{
				return p.Status.Anchor;
			}

			return Vector3.zero;
		}

		public override void Sleep()
		{
			base.Sleep();

			tmpEnable = IsEnable;
			// IsEnable is left untouched here so that Resume can restore the state held before
			// sleeping.
			buttonManager.Disable(objectID);
		}

		public override void Resume()
		{
			base.Resume();

			IsEnable = tmpEnable;

			if (IsEnable == true)
			{
				buttonManager.Enable(objectID);
			}
			else
			{
				buttonManager.Disable(objectID);
			}
		}
	}
}
