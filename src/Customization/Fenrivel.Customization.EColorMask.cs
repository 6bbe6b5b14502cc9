/*
 * Single-bit color channel flags (1, 2 and 4) that combine with |; NONE is 0.
 */
using System;
namespace Fenrivel.Customization
{
	[Flags]
	public enum EColorMask
	{
		NONE = 0x0,
		RED = 0x1,
		GREEN = 0x2,
		BLUE = 0x4
	}
}
