/*
 * Bit flags where ALL (0x3) is CHARACTER_INFO | GAMEPLAY_INFO and NONE (0x0) means neither bit is
 * set.
 */
using System;
namespace Fenrivel.BikePlayer.Profile
{
	[Flags]
	public enum EProfileAWSDataFlag
	{
		NONE = 0x0,
		CHARACTER_INFO = 0x1,
		GAMEPLAY_INFO = 0x2,
		ALL = 0x3
	}
}
