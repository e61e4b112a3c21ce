using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// キャプチャプレーン: shows a render texture (a screen capture) through one of the capture
	/// materials, centred on its parent layer.
	/// </summary>
	public class CsCapturePlane : CsPlaneBase
	{
		/// <summary>
		/// 描画モード
		/// </summary>
		public enum RenderMode
		{
			Normal,
			Rdraw,
			Rwipe,
			RfmosMosaic,
			RfmosBlur,
		}

		/// <summary>
		/// ぼかしの方法
		/// </summary>
		public enum BlurMode
		{
			None,
			Blur,
		}

		public PlaneCaptureGameObject PlaneCaptureGameObject { get; private set; }

		public CsCapturePlane()
		{
			BaseGameObject = new GameObject("CapturePlane");
			PlaneBaseGameObject = BaseGameObject.AddComponent<PlaneBaseGameObject>();
			PlaneBaseGameObject.Initialize(this);

			var captureObject = new GameObject("PlaneCapture");
			captureObject.AddComponent<MeshFilter>();
			captureObject.AddComponent<MeshRenderer>();
			captureObject.transform.SetParent(BaseGameObject.transform, false);
			PlaneCaptureGameObject = captureObject.AddComponent<PlaneCaptureGameObject>();
			PlaneCaptureGameObject.Initialize(this);
			Status.IsDisplay = true;
		}

		public override void Dispose()
		{
			if (!isDispose)
			{
				PlaneCaptureGameObject?.Dispose();
				PlaneCaptureGameObject = null;
				if (BaseGameObject != null)
				{
					Object.Destroy(BaseGameObject);
					BaseGameObject = null;
				}
			}
			base.Dispose();
		}

		protected override void UpdateObjectName(string name)
		{
			PlaneBaseGameObject?.SetName();
			PlaneCaptureGameObject?.SetName();
		}

		protected override void OnChangeParent(CsLayerBase parentLayer)
		{
			base.OnChangeParent(parentLayer);
			PlaneBaseGameObject.SetHierarchy();
		}

		/// <summary>
		/// Shows the render target of a capture or render texture through the material of mode;
		/// mask is the wipe mask of Rwipe.
		/// </summary>
		public void SetTexture(RenderMode mode, CsGraphicRenderTexture texture, Texture2D mask)
		{
			PlaneCaptureGameObject.SetTexture(mode, texture.renderTexture, mask);
		}

		/// <summary>
		/// Higher priorities come to the front: the depth is the negated priority.
		/// </summary>
		public void SetPriority(float priority)
		{
			var position = BaseGameObject.transform.localPosition;
			position.z = -priority;
			BaseGameObject.transform.localPosition = position;
		}

		public void SetAlpha(float alpha)
		{
			PlaneCaptureGameObject.SetAlpha(alpha);
		}

		public void SetLevel(float level)
		{
			PlaneCaptureGameObject.SetLevel(level);
		}

		public void SetBlurLevel(float level)
		{
			PlaneCaptureGameObject.SetBlurLevel(level);
		}

		public void SetActive(bool active)
		{
			PlaneCaptureGameObject.SetActive(active);
		}

		public override void SetBlendMode(BlendMode mode)
		{
			base.SetBlendMode(mode);
			PlaneCaptureGameObject.SetBlendMode(mode);
		}

		public override void UpdateStatus()
		{
			if (VisualStatusSet.GetUpdateScale(out var scale))
			{
				BaseGameObject.transform.localScale = scale;
			}
			if (VisualStatusSet.GetUpdateDisplay(out var display))
			{
				BaseGameObject.SetActive(display && !temporaryHide);
			}
			base.UpdateStatus();
		}

		public override void TemporaryHide(bool hide)
		{
			base.TemporaryHide(hide);
			BaseGameObject?.SetActive(Status.IsDisplay && !hide);
		}
	}
}
