using UnityEngine;

namespace Fenrivel.Level
{
	/// <summary>
	/// The data on a block-group prefab: how the group connects, its difficulty, category and
	/// type, and its member blocks. A randomized group chains m_randomSize members by their
	/// connections and closes with one of the last members; otherwise the members come in order.
	/// </summary>
	public class BlockGroup : MonoBehaviour
	{
		public BlockInfo.EConnectionType m_begin;
		public BlockInfo.EConnectionType m_end;
		public EDifficultyScore m_difficulty;
		public BlockInfo.EBlockCategory m_blockCategory;
		public BlockInfo.EBlockType m_blockType = BlockInfo.EBlockType.INVALID;
		public GameObject[] m_blockMemberList = new GameObject[0];
		public GameObject[] m_lastBlockMemberList = new GameObject[0];
		public bool m_randomized;
		public int m_randomSize;
	}
}
