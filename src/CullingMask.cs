/*
 * Names the Unity layer numbers the project uses, both standard and custom, and turns a layer into
 * a camera culling bit mask. The effect planes pair the EfkRender layers with such masks.
 */
using UnityEngine;

namespace DalraDor
{
	/// <summary>カメラで見る対象を絞るためのクラス</summary>
	public class CullingMask
	{
		/// <summary>
		///  Unity標準のレイヤーと独自レイヤーの番号
		/// </summary>
		public enum Layer
		{
			Default			=  0,	// なにやらプロジェクトの作成時、ほぼ強制的に使用される何てひどい親切サンwww
			TransparentFX	=  1,	// 使われないんだから、予めEditorのTafgManagerから消してしまえばいいのに
			IgnoreRaycast	=  2,
			Water			=  4,
			UI				=  5,	// 役割的には大事っぽいぞ！

			BlurFlow01		=  8,
			BlurFlow02		=  9,
			BlurFlow03		=  10,
			BlurFlow11		=  11,
			BlurFlow12		=  12,
			BlurFlow13		=  13,
			BlurFlow21		=  14,
			BlurFlow22		=  15,
			BlurFlow23		=  16,
			BlurFlow31		=  17,
			BlurFlow32		=  18,
			BlurFlow33		=  19,
			BlurFlow41		=  20,
			BlurFlow42		=  21,
			BlurFlow43		=  22,
			BlurFlow51		=  23,
			BlurFlow52		=  24,
			BlurFlow53		=  25,

			/// <summary>
			/// Layers 26 to 29 serve effect planes; CsEfkPlane starts on EfkRender1, and
			/// ChangeLayer can move it to another layer.
			/// </summary>
			EfkRender1		=  26,	// EffekseerのレンダリングテクスチャPlane用
			EfkRender2		=  27,	// EffekseerのレンダリングテクスチャPlane用
			EfkRender3		=  28,	// EffekseerのレンダリングテクスチャPlane用
			EfkRender4		=  29,	// EffekseerのレンダリングテクスチャPlane用
			FXLayer0		=  EfkRender1,	// the first effect layer: FXLayer0 + n is EfkRender(n+1)

		}

		public static int GetMask( Layer layer )
		{
			// Each layer is one bit, so EfkRender1 (26) gives 1 << 26 = 67108864. DefaultMask
			// likewise ORs layers 0, 1, 2, 4 and 5 into 55.
			return ( 1 << (int)layer );
		}

		// デフォルトですべて表示しているレイヤー
		public static int DefaultMask = ( 1 << ( (int)Layer.Default ) )
										| ( 1 << ( (int)Layer.TransparentFX ) )
										| ( 1 << ( (int)Layer.IgnoreRaycast ) )
										| ( 1 << ( (int)Layer.Water ) )
										| ( 1 << ( (int)Layer.UI ) );
	}
}
