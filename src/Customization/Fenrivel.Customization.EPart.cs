/*
 * Each part owns one bit from 0x1 to 0x80, so sets of parts combine with | and NONE (0) is the
 * empty set.
 */
using System;
namespace Fenrivel.Customization
{
	[Flags]
	public enum EPart
	{
		NONE = 0x0,
		HEAD = 0x1,
		HELMET = 0x2,
		SHOES = 0x4,
		PANT = 0x8,
		SHIRT = 0x10,
		GLOVES = 0x20,
		BIKE_FRAME = 0x40,
		BIKE_WHEELS = 0x80
	}
}
