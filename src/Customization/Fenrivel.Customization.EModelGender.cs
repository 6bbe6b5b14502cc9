/*
 * Two implicit values: MALE is 0, so it is the default, and FEMALE is 1.
 */
namespace Fenrivel.Customization
{
	public enum EModelGender
	{
		MALE,
		FEMALE
	}
}
