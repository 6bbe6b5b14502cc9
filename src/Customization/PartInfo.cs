/*
 * Asset that lists mesh options for one EPart slot.
 */
using UnityEngine;

namespace Fenrivel.Customization
{
	public class PartInfo : ScriptableObject 
	{
        public EPart m_partType;
	    public MeshInfo[] m_meshInfo;
	}
}
