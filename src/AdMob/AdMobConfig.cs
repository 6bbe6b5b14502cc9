/*
 * Serialized asset holding one ad identifier per platform, Android and iOS, exposed as read-only
 * properties.
 */
using UnityEngine;

namespace Fenrivel.AdMob
{
    public class AdMobConfig : ScriptableObject
    {
        [SerializeField]
        private string _androidAdID;
        [SerializeField]
        private string _iosAdID;		


        public string m_androidAdID
        {
        	get{
				return _androidAdID; 
			}
        }

        public string m_iosAdID
        {
        	get{
				return _iosAdID; 
			}
        }

    }
}
