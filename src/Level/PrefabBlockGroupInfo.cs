/*
 * Describes a group of level blocks built from prefabs and hands them out one at a time. A
 * template is filled through AddPrefabBlockInfo and AddLastPrefabBlockInfo. CreateDuplicate then
 * builds a new instance whose finalized list holds either every member in order or, for a
 * randomized BlockGroup, a chain with matching connection types plus an optional closing block.
 * Callers walk that list with GetNextPrefabBlockInfo, checking End or m_countLeft, and Reset
 * rewinds it. m_distance is the sum of the finalized blocks' distances.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Fenrivel.Level
{
	public class PrefabBlockGroupInfo
	{
		public const string BLOCK_MEMBER_NAME = "block";

		/// <summary>
		/// Cursor into _finalizedBlockPrefabList, ranging from 0 up to its Count.
		/// </summary>
		private int _currentIndex;
		private List<PrefabBlockInfo> _prefabList;
		/// <summary>
		/// Candidate closing blocks, read only when building a randomized duplicate.
		/// </summary>
		private List<PrefabBlockInfo> _lastBlockPrefabList;
		private List<PrefabBlockInfo> _finalizedBlockPrefabList;
		
		public PrefabBlockGroupInfo()
		{
			_prefabList = new List<PrefabBlockInfo>();
			_lastBlockPrefabList = new List<PrefabBlockInfo>();
			_finalizedBlockPrefabList = new List<PrefabBlockInfo>();
			m_distance = 0;			
			// Only rewinds the cursor; the lists stay as they are.
			Reset ();
		}

		public BlockInfo.EConnectionType m_beginConnectionType
		{
			get;set;
		}
		
		public BlockInfo.EConnectionType m_endConnectionType
		{
			get;set;
		}
		
		public BlockInfo.EBlockType m_blockType
		{
			get;set;
		}
		
		public BlockInfo.EBlockCategory m_categoryType
		{
			get;set;
		}
		
		public EDifficultyScore m_difficultyScore
		{
			get;set;
		}
		
		public GameObject m_gameObject
		{
			get;set;
		}
		
		public float m_distance
		{
			get;private set;
		}

		public int m_count
		{
			get { return _finalizedBlockPrefabList.Count; }
		}
		
		public int m_countLeft
		{
			// With 5 finalized blocks and the cursor at 2, this gives 3.
			get { return _finalizedBlockPrefabList.Count - _currentIndex; }
		}

		public PrefabBlockInfo m_lastBlockInfo
		{
			get { if (_finalizedBlockPrefabList.Count > 0)
				{
					return _finalizedBlockPrefabList [ _finalizedBlockPrefabList.Count - 1];	
				}
				
				return null;
				}
		}
		
		/// <summary>
		/// The only place the finalized list grows, which keeps m_distance equal to the sum over
		/// that list.
		/// </summary>
		private void AddBlockToFinalList (PrefabBlockInfo blockInfo)
		{
			m_distance += blockInfo.m_distance;
			_finalizedBlockPrefabList.Add (blockInfo);
		}
		
		public ReadOnlyCollection<PrefabBlockInfo> m_prefabList
		{
			// Read-only view of the template members, not of the finalized list.
			get { return _prefabList.AsReadOnly ();}
		}
		
		private List<PrefabBlockInfo> CreateBlockInfoListWithBeginConnection(BlockInfo.EConnectionType beginType, List<PrefabBlockInfo> blockList)
		{
			List<PrefabBlockInfo> retBlockInfoList = new List<PrefabBlockInfo> ();
			
			foreach (PrefabBlockInfo blockInfo in blockList)
			{
				if (blockInfo.m_beginConnectionType == beginType)
				{
					retBlockInfoList.Add (blockInfo);
				}
			}
			
			return retBlockInfoList;
		}
		
		private List<PrefabBlockInfo> CreateBlockInfoListWithBeginAndEndConnection(BlockInfo.EConnectionType beginType, BlockInfo.EConnectionType endType, List<PrefabBlockInfo> blockList)
		{
			List<PrefabBlockInfo> retBlockInfoList = new List<PrefabBlockInfo> ();
			
			foreach (PrefabBlockInfo blockInfo in blockList)
			{
				if (blockInfo.m_beginConnectionType == beginType && blockInfo.m_endConnectionType == endType)
				{
					retBlockInfoList.Add (blockInfo);
				}
			}
			
			return retBlockInfoList;
		}
								
		public PrefabBlockGroupInfo CreateDuplicate()
		{
			PrefabBlockGroupInfo retBlockInfo = new PrefabBlockGroupInfo ();
			// Needs m_gameObject to be set and to carry a BlockGroup component.
			BlockGroup blockGroupComp = m_gameObject.GetComponent(typeof (BlockGroup)) as BlockGroup;
			
			if (blockGroupComp.m_randomized)
			{
				BlockInfo.EConnectionType prevBeginType = m_beginConnectionType;
					
				// Each pick must begin with the previous pick's end type, starting from the
				// group's begin type. For example, begin A, then a pick A→B, then a pick starting
				// with B, until the count reaches m_randomSize.
				while (retBlockInfo.m_count < blockGroupComp.m_randomSize)
				{
					List<PrefabBlockInfo> blockListWithSpecificBeginType = CreateBlockInfoListWithBeginConnection (prevBeginType, _prefabList);
					int memberIndex = Random.Range (0, blockListWithSpecificBeginType.Count);
					PrefabBlockInfo memberInfo = blockListWithSpecificBeginType[memberIndex];
					retBlockInfo.AddBlockToFinalList (memberInfo);
	
					prevBeginType = memberInfo.m_endConnectionType;
				}

				// A closing block must begin where the chain ended and end with the group's end
				// type. If none matches, the group has exactly m_randomSize blocks.
				List<PrefabBlockInfo> lastBlockWithSpecificBeginAndEndType = CreateBlockInfoListWithBeginAndEndConnection (prevBeginType, m_endConnectionType, _lastBlockPrefabList);
				
				if (lastBlockWithSpecificBeginAndEndType.Count > 0)
				{
					int index = UnityEngine.Random.Range (0, lastBlockWithSpecificBeginAndEndType.Count);
					PrefabBlockInfo lastInfo = lastBlockWithSpecificBeginAndEndType[index];
					retBlockInfo.AddBlockToFinalList (lastInfo);
				}
			}
			else
			{
				// The non-randomized path copies the members in the order they were registered.
				foreach (PrefabBlockInfo memberInfo in _prefabList)
				{
					retBlockInfo.AddBlockToFinalList (memberInfo);
				}
			}
						
			// The copy shares the same GameObject and metadata, and its cursor starts at 0.
			retBlockInfo.m_gameObject = m_gameObject;
			retBlockInfo.m_beginConnectionType = m_beginConnectionType;
			retBlockInfo.m_endConnectionType = m_endConnectionType;
			retBlockInfo.m_blockType = m_blockType;
			retBlockInfo.m_categoryType = m_categoryType;
			retBlockInfo.m_difficultyScore = m_difficultyScore;

			return retBlockInfo;
		}
		
		public bool IsSpawning()
		{
			// True once at least one block has been taken.
			return _currentIndex > 0;
		}
		
		public bool End()
		{
			return _currentIndex >= _finalizedBlockPrefabList.Count;
		}
		
		public void AddPrefabBlockInfo(PrefabBlockInfo blockInfo)
		{
			_prefabList.Add (blockInfo);
		}
		
		public void AddLastPrefabBlockInfo(PrefabBlockInfo blockInfo) 
		{
			_lastBlockPrefabList.Add (blockInfo);	
		}
		
		/// <summary>
		/// Peeks at the next block without advancing; null when exhausted.
		/// </summary>
		public PrefabBlockInfo GetNextPrefabBlockInfoWithoutMoveCursor()
		{
			if (_currentIndex < _finalizedBlockPrefabList.Count)
			{
				return _finalizedBlockPrefabList[_currentIndex];
			}
			
			return null;
		}
		
		public PrefabBlockInfo GetNextPrefabBlockInfo()
		{
			if (_currentIndex < _finalizedBlockPrefabList.Count)
			{
				// Returns the current block, then advances; null once every block has been taken.
				return _finalizedBlockPrefabList[_currentIndex++];
			}
			
			return null;
		}
		
		public void Reset()
		{
			_currentIndex = 0;
		}
	}
	
	/// <summary>
	/// A single block prefab with its connection types and length. Both connection types default to
	/// FOREST_FLAT.
	/// </summary>
	public class PrefabBlockInfo
	{
		private Transform _cachTransform;
		
		public PrefabBlockInfo()
		{
			m_beginConnectionType = BlockInfo.EConnectionType.FOREST_FLAT;
			m_endConnectionType = BlockInfo.EConnectionType.FOREST_FLAT;
		}
		
		public GameObject m_prefab
		{
			get;set;
		}
	
		public Transform m_prefabTransform
		{
			get {
				
				// The transform is cached on first read, so m_prefab must be set by then. A later
				// change to m_prefab still returns the cached transform.
				if (_cachTransform == null)
				{
					_cachTransform = m_prefab.transform;
				}
				
				return _cachTransform;
			}
		}
	
		public BlockInfo.EConnectionType m_beginConnectionType
		{
			get;set;
		}
	
		public BlockInfo.EConnectionType m_endConnectionType
		{
			get;set;
		}
	
		public BlockInfo.EBlockType m_blockType
		{
			get;set;
		}
	
		public BlockInfo.EBlockCategory m_categoryType
		{
			get;set;
		}
		
		public EDifficultyScore m_difficultyScore
		{
			get;set;
		}
		
		/// <summary>
		/// Each block's distance is added into its group's m_distance when the block is finalized.
		/// </summary>
		public float m_distance
		{
			get;set;
		}
	}
}
