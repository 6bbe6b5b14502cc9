/*
 * Reports the next available tricks through an out list and whether a given trick can be played.
 */
using System.Collections.Generic;

namespace Fenrivel.Trick
{
	public interface ITrickInformation
	{
		void GetNextAvailableTrick(out List<ETrick> availableTrick);
		bool CanPlayTrick(ETrick trickType);
	}
}
