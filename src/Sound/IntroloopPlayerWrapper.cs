/*
 * Subclasses the Introloop player only to report itself as a subclass.
 */
using E7.Introloop;
using UnityEngine;
using UnityEngine.Audio;

namespace DalraDor.Sound
{
	public class IntroloopPlayerWrapper : IntroloopPlayer
	{
		protected override bool IsIntroloopSubclass
		{
			get
			{
				return true;
			}
		}
	}
}
