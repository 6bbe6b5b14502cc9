/*
 * Bit flags where LOADING_ALL (0x3) combines both loading bits and NO_LOADING (0x0) means nothing
 * is loading.
 */
using System;
namespace Fenrivel.BikePlayer.Profile
{
	[Flags]
	public enum EProfileLoadingFlag
	{
		NO_LOADING = 0x0,
		LOADING_CHARACTER = 0x1,
		LOADING_GAMEPLAY_INFO = 0x2,
		LOADING_ALL = 0x3
	}
}
