/*
 * Asset that pairs a mesh with its bone names and its selectable materials.
 */
using UnityEngine;

namespace Fenrivel.Customization
{
	public class MeshInfo : ScriptableObject 
	{

		public Mesh m_mesh;
		public BoneNameInfo m_boneInfo;
		public MaterialInfo[] m_meshMaterialInfo;

		public int m_boneCount
		{
			get
			{
				if(m_boneInfo == null)
					return 0;

				return m_boneInfo.m_boneName.Length;
			}
		}


	}
}
