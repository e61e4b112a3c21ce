using System.Collections.Generic;
using UnityEngine;
using DalraDor.Controller;
using DalraDor.File;
using DalraDor.Status;

namespace DalraDor
{
	/// <summary>
	/// レイヤー: a node of the layer tree with a visual status. Each frame Update runs the motions,
	/// applies the status and updates the inner layers. The status is saved under "status".
	/// </summary>
	public class CsLayerBase : CsObject
	{
		protected const string strStatus = "status";

		private CommonVisualStatusSet visualStatusSet;

		public GameObject BaseGameObject { get; protected set; }
		public string KeyName { get; protected set; }
		public string LayerName { get; protected set; }
		public LayerType LayerType { get; protected set; } = LayerType.Unknown;
		public CsLayerId LayerId { get; protected set; }

		public CsLayerBase ParentLayer { get; private set; }
		public List<CsLayerBase> InnerLayers { get; } = new List<CsLayerBase>();

		/// <summary>
		/// The relative status whose offsets are added when the status is applied; none by default.
		/// </summary>
		public LinkedRelativeStatus LinkedRelativeStatus { get; protected set; }

		/// <summary>
		/// True until the status has been applied once.
		/// </summary>
		public bool IsFirstVisualStatus { get; protected set; } = true;

		protected bool temporaryHide;

		/// <summary>
		/// The motions of this layer work on this set.
		/// </summary>
		public CommonVisualStatusSet VisualStatusSet
		{
			get { return visualStatusSet; }
			protected set
			{
				visualStatusSet = value;
				MotionPlayer.TargetStatusSet = value;
			}
		}

		public CommonVisualStatus Status { get { return VisualStatusSet.Now; } }
		public CommonVisualStatus newVisualStatus { get { return VisualStatusSet.newVisualStatus; } }
		public CommonVisualStatus oldVisualStatus { get { return VisualStatusSet.oldVisualStatus; } }
		public Vector3 Rotate { get { return Status.Rotate; } }
		public Vector3 Scale { get { return Status.Scale; } }

		public CsLayerBase()
		{
			VisualStatusSet = new CommonVisualStatusSet();
		}

		public override void Dispose()
		{
			if (!isDispose)
			{
				foreach (var layer in InnerLayers.ToArray())
				{
					layer.SetParentLayer(null);
				}
				ParentLayer?.InnerLayers.Remove(this);
				ParentLayer = null;
			}
			base.Dispose();
		}

		/// <summary>
		/// The type part of the key name: "cg" for "cg 2".
		/// </summary>
		public string GetKeyNameType()
		{
			if (string.IsNullOrEmpty(KeyName))
			{
				return "";
			}
			return KeyName.Split(' ')[0];
		}

		/// <summary>
		/// Moves this layer under another; null takes it out of the tree.
		/// </summary>
		public virtual void SetParentLayer(CsLayerBase parentLayer)
		{
			if (ParentLayer == parentLayer)
			{
				return;
			}
			ParentLayer?.InnerLayers.Remove(this);
			ParentLayer = parentLayer;
			if (parentLayer != null)
			{
				parentLayer.InnerLayers.Add(this);
				OnChangeParent(parentLayer);
			}
		}

		protected virtual void OnChangeParent(CsLayerBase parentLayer)
		{
		}

		/// <summary>
		/// 毎フレームの更新: the layer's motion, status and inner layers, once a frame. A layer
		/// whose owner (a FeScript object) has already updated it or run its motion this frame is
		/// not stepped again.
		/// </summary>
		public virtual void Update()
		{
			if (isDispose)
			{
				return;
			}
			updateFrame = Time.frameCount;
			if (motionFrame != Time.frameCount)
			{
				UpdateMotion(Time.deltaTime);
			}
			UpdateStatus();
			foreach (var layer in InnerLayers.ToArray())
			{
				if (layer.updateFrame != Time.frameCount)
				{
					layer.Update();
				}
			}
		}

		private int updateFrame = -1;
		private int motionFrame = -1;

		public override bool UpdateMotion(float timeSecond)
		{
			motionFrame = Time.frameCount;
			return base.UpdateMotion(timeSecond);
		}

		/// <summary>
		/// Overrides apply the new status to their objects first; this makes it the applied one.
		/// </summary>
		public virtual void UpdateStatus()
		{
			VisualStatusSet.Update();
			IsFirstVisualStatus = false;
		}

		public virtual void ClearStatus()
		{
			VisualStatusSet.Clear();
		}

		public virtual void TemporaryHide(bool hide)
		{
			temporaryHide = hide;
		}

		public void CopyStatus(CsLayerBase src)
		{
			VisualStatusSet.Copy(src.VisualStatusSet);
		}

		public bool GetUpdatePosition(out Vector3 position) { return VisualStatusSet.GetUpdatePosition(out position); }
		public bool GetUpdateAnchor(out Vector3 anchor) { return VisualStatusSet.GetUpdateAnchor(out anchor); }
		public bool GetUpdateColor(out Color32 color) { return VisualStatusSet.GetUpdateColor(out color); }
		public bool GetUpdateTone(out Color tone) { return VisualStatusSet.GetUpdateTone(out tone); }
		public bool GetUpdateDisplay(out bool display) { return VisualStatusSet.GetUpdateDisplay(out display); }

		public void SetStatusPosition(Vector3 position) { Status.Position = position; }
		public void SetStatusShift(Vector3 shift) { Status.Shift = shift; }
		public void SetStatusAnchor(Vector3 anchor) { Status.Anchor = anchor; }
		public void SetStatusRotate(Vector3 rotate) { Status.Rotate = rotate; }
		public void SetStatusScale(Vector3 scale) { Status.Scale = scale; }
		public void SetStatusColor(Color32 color) { Status.Color = color; }
		public void SetStatusTone(Color tone) { Status.Tone = tone; }
		public void SetStatusDisplay(bool display) { Status.IsDisplay = display; }

		public void SetStatusPosition(VectorMask position) { Status.Position = position.Apply(Status.Position); }
		public void SetStatusShift(VectorMask shift) { Status.Shift = shift.Apply(Status.Shift); }
		public void SetStatusAnchor(VectorMask anchor) { Status.Anchor = anchor.Apply(Status.Anchor); }
		public void SetStatusRotate(VectorMask rotate) { Status.Rotate = rotate.Apply(Status.Rotate); }
		public void SetStatusScale(VectorMask scale) { Status.Scale = scale.Apply(Status.Scale); }

		#region セーブ、ロード

		public override void OnSaveData(SaveBuffer saveBuffer)
		{
			base.OnSaveData(saveBuffer);
			var buffer = new SaveBuffer();
			buffer.OnSaveDataProcess(VisualStatusSet, false);
			saveBuffer[strStatus] = buffer.ToByteArray();
		}

		public override bool OnLoadData(SaveBuffer saveBuffer)
		{
			bool result = base.OnLoadData(saveBuffer);
			var buffer = SaveBuffer.FromByteArray(saveBuffer[strStatus]);
			if (buffer != null)
			{
				result &= buffer.OnLoadDataProcess(VisualStatusSet);
			}
			return result;
		}

		public override void OnDebugData(SaveBuffer saveBuffer, SaveDebugText text)
		{
			base.OnDebugData(saveBuffer, text);
			var buffer = SaveBuffer.FromByteArray(saveBuffer[strStatus]);
			if (buffer != null)
			{
				buffer.OnDebugDataProcess(VisualStatusSet, text);
			}
		}

		public override List<string> GetSavePackKeys()
		{
			var keys = base.GetSavePackKeys();
			keys.Add(strStatus);
			return keys;
		}

		#endregion
	}
}
