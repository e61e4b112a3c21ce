/*
 * Extension methods that classify GraphicType values and map each one to a short lowercase name
 * through a fixed lookup table. IsGraphic compares underlying enum values as a range, and MaxCount
 * gives the same limit whatever the type.
 */
using System.Collections.Generic;
using DalraDor.Platform;
using DalraDor.Script;
using DalraDor.Utility;

namespace DalraDor.Controller
{
	public static class GraphicTypeExtend
	{
		public static string NameString(this GraphicType type)
		{
			// Throws KeyNotFoundException for any GraphicType value that is not listed in
			// nameString.
			return GraphicTypeExtend.nameString[type];
		}

		public static bool IsGraphic(this GraphicType type)
		{
			// Compares underlying enum values, so any member whose value lies between Bg and Md,
			// both included, counts as a graphic.
			return type >= GraphicType.Bg && type <= GraphicType.Md;
		}

		public static bool IsFace(this GraphicType type)
		{
			return type == GraphicType.Fw;
		}

		public static bool IsCamera(this GraphicType type)
		{
			return type == GraphicType.Cam;
		}

		public static bool IsEfkPlane(this GraphicType type)
		{
			return type == GraphicType.Epl;
		}

		public static int MaxCount(this GraphicType type)
		{
			// The type argument is ignored; every graphic type gets MaxGraphicCount (6) slots.
			return MaxGraphicCount;
		}

		private const int MaxGraphicCount = 6;

		private static Dictionary<GraphicType, string> nameString = new Dictionary<GraphicType, string>
		{
			{
				GraphicType.Bg,
				"bg"
			},
			{
				GraphicType.Cg,
				"cg"
			},
			{
				GraphicType.Eg,
				"eg"
			},
			{
				GraphicType.Fg,
				"fg"
			},
			{
				GraphicType.Fw,
				"fw"
			},
			{
				GraphicType.Pl,
				"pl"
			},
			{
				GraphicType.Md,
				"md"
			},
			{
				GraphicType.Mpl,
				"mpl"
			},
			{
				GraphicType.Fmpl,
				"fmpl"
			},
			{
				GraphicType.Epl,
				"epl"
			},
			{
				GraphicType.Cam,
				"cam"
			}
		};
	}
}
