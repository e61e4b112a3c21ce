/*
 * Defines three key skip states; with no explicit values, On is 0, Control 1 and Off 2.
 */
namespace DalraDor.Module.DalraDor2
{
	public enum KeySkipStatus
	{
		On,
		Control,
		Off,
	}
}
