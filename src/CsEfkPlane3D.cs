/*
 * Variant of the effect plane whose render camera uses a 45-degree perspective view instead of the
 * orthographic one; the rest of the setup is inherited.
 */
using FontAssets;
using UnityEngine;

namespace DalraDor
{
	public class CsEfkPlane3D : CsEfkPlane
	{
		/// <summary> 描画用カメラを作成 </summary>
		protected override void CreateCamera()
		{
			GameObject cameraObj = new GameObject( "EfkCamera3D" );
			cameraObj.SetActive( false );

			renderCamera = cameraObj.AddComponent<Camera>();
			renderCamera.orthographic = false;

			if ( renderTexture != null )
			{
				renderCamera.aspect = (float)renderTexture.renderTexture.width / renderTexture.renderTexture.height;
			}
			else
			{
				renderCamera.aspect = 1f;
			}

			renderCamera.fieldOfView = 45;
			renderCamera.clearFlags = CameraClearFlags.SolidColor;
			renderCamera.backgroundColor = new Color32( 0, 0, 0, 0 );
			renderCamera.nearClipPlane = 1;
			renderCamera.farClipPlane = 10000;
			renderCamera.cullingMask = CullingMask.GetMask( CullingMask.Layer.EfkRender1 );

			// Sits 3000 units back on local z, against 5000 for the orthographic camera.
			cameraObj.transform.localPosition = new Vector3( 0f, 0f, -3000f );
		}
	}
}
