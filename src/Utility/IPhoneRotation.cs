/*
 * Exposes a Z rotation as two read-only floats, one in radians, one in degrees.
 */
namespace Fenrivel.Utility
{
	public interface IPhoneRotation
	{
		float m_ZRotationRadian
		{
			get;
		}

		float m_ZRotationDegree
		{
			get;
		}
	}
}
