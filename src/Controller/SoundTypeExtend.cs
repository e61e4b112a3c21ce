/*
 * Extension methods that give each SoundType a lowercase name from a lookup table and a slot limit
 * per type.
 */
using System.Collections.Generic;

namespace DalraDor.Controller
{
	public static class SoundTypeExtend
	{
		public static string NameString(this SoundType type)
		{
			// Throws KeyNotFoundException for a value missing from the table.
			return SoundTypeExtend.nameString[type];
		}

		public static int MaxCount(this SoundType type)
		{
			// Any SoundType not matched by the switch yields 0 slots.
			int result = 0;
			switch (type)
			{
			case SoundType.Bgm:
				result = 2;
				break;
			case SoundType.Se:
				result = 10;
				break;
			case SoundType.Pcm:
				result = 10;
				break;
			}
			return result;
		}

		private static Dictionary<SoundType, string> nameString = new Dictionary<SoundType, string>
		{
			{
				SoundType.Bgm,
				"bgm"
			},
			{
				SoundType.Se,
				"se"
			},
			{
				SoundType.Pcm,
				"pcm"
			}
		};
	}
}
