/*
 * Empty MonoBehaviour whose instance can host request coroutines started elsewhere.
 */
using UnityEngine;

namespace Fenrivel.AWS
{
	public class AWSMonoBehaviour : MonoBehaviour
	{
		public AWSMonoBehaviour ()
		{
		}
	}
}
