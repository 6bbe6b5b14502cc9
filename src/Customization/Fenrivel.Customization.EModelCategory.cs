/*
 * Model categories numbered from 0; NONE is 0, so an unset field reads as NONE.
 */
namespace Fenrivel.Customization
{
	public enum EModelCategory
	{
		NONE,
		HUMANOID,
		BIKE
	}
}
