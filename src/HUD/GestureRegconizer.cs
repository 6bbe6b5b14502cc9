using UnityEngine;

namespace Fenrivel.HUD
{
	/// <summary>
	/// Checks whether the traced node IDs match the expected ones.
	/// </summary>
	public class GestureRegconizer : MonoBehaviour
	{
		// The whole point of the game is just to make sure it can regconize the pattern as fast as possible.
		// Do NOT use any slow C# command in this class.
		
		public bool ComparePattern(int[] inputPattern, int[] expectPattern)
		{
			// A pattern matches only with the same length and the same IDs in the same order. Two
			// empty arrays match.
			if(inputPattern.Length != expectPattern.Length)
			{
				return false;
			}
			
			for(int i = 0; i < inputPattern.Length; i++)
			{
				if(inputPattern[i] != expectPattern[i])
				{
					return false;
				}
			}
			
			return true;
		}
	}
}
