/*
 * Holds the quad placement and texture region for one plane texture, copying the texture, offset
 * and size from a TextureArea.
 */
using UnityEngine;

namespace DalraDor
{
    // プレーンに使用するテクスチャの情報
    public class PlaneTexture
    {
        public Vector3          Position;       // 平面型の四頂点の中央（XYZ）
        public Vector3          Size;           // 平面型のサイズ
        public RenderTexture    Texture;        // テクスチャ情報
        public Vector2          UVOffset;       // UV情報オフセット量
        public Vector2          UVSize;         // UV情報サイズ

        public PlaneTexture(Vector2 position ,Vector2 size ,TextureArea textureArea)
        {
            // The Vector2 arguments widen to Vector3 with z set to 0.
            Position        = position;
            Size            = size;
            Texture         = textureArea.Texture;
            UVOffset        = textureArea.Offset;
            UVSize          = textureArea.Size;
        }
    }
}
