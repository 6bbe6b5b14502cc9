/*
 * Two implicit values: MUSIC is 0, which makes it the default, and SOUND_EFFECT is 1.
 */
namespace Fenrivel.Audio
{
	public enum EAudioType
	{
		MUSIC,
		SOUND_EFFECT
	}
}
