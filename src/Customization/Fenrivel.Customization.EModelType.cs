/*
 * NONE is -1, so MALE, FEMALE and BIKE take 0, 1 and 2.
 */
namespace Fenrivel.Customization
{
	public enum EModelType
	{
		NONE = -1,
		MALE,
		FEMALE,
		BIKE
	}
}
