/*
 * Registers block and block-group prefabs, reads their BlockInfo or BlockGroup settings, and picks
 * random groups whose begin connection matches the previous block's end connection. Groups added
 * with AddGroupPrefab stay in a raw list until SelectEnvironmentBlocks files the ones in the
 * requested categories into an index keyed by difficulty, then by group block type, then by begin
 * connection type. Block types are excluded from picking through a reference count, and each
 * change recomputes a per-difficulty count of eligible groups that RandomPickPrefabBlockGroupInfo
 * uses as its random range. The Pick helpers exclude a set of types, pick, and then remove exactly
 * the same exclusions, so those calls must stay paired.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Fenrivel.Utility;

namespace Fenrivel.Level
{
	public class PrefabBlockManager {
		/// <summary>
		/// Innermost level of the index maps a begin connection type to the prefabs that start with
		/// it. Lists keep insertion order, which sets the order the random pick walks them in.
		/// </summary>
		private class PrefabBlockMapByConnectionType : Dictionary<BlockInfo.EConnectionType, List<PrefabBlockInfo>> {}
		private class PrefabBlockGroupMapByConnectionType : Dictionary<BlockInfo.EConnectionType, List<PrefabBlockGroupInfo>> {}

		/// <summary>
		/// Middle level maps a block type to its connection map, so an excluded block type can be
		/// skipped as a whole.
		/// </summary>
		private class PrefabConnectionMapByBlockType : Dictionary<BlockInfo.EBlockType, PrefabBlockMapByConnectionType> {}
		private class PrefabGroupConnectionMapByBlockType : Dictionary<BlockInfo.EBlockType, PrefabBlockGroupMapByConnectionType> {}

		private class PrefabConnectionMapInfo {
			public PrefabConnectionMapInfo() {
 				m_connectionMap = new PrefabConnectionMapByBlockType();
			}
			public PrefabConnectionMapByBlockType m_connectionMap { get; set; }
			public int m_randomRange { get; set;}
		};

		/// <summary>
		/// One difficulty level of the group index. m_randomRange is the number of groups in it
		/// whose block type is not excluded, counted over every connection type and category.
		/// </summary>
		private class PrefabGroupConnectionMapInfo {
			public PrefabGroupConnectionMapInfo() {
 				m_connectionMap = new PrefabGroupConnectionMapByBlockType();
			}
			public PrefabGroupConnectionMapByBlockType m_connectionMap { get; set; }
			public int m_randomRange { get; set;}
		};

		public PrefabBlockManager() {
			_rawPrefabBlockList = new System.Collections.Generic.List<PrefabBlockInfo>();
			_rawPrefabBlockGroupList = new System.Collections.Generic.List<PrefabBlockGroupInfo>();
			_categoryTypeCheckList = new System.Collections.Generic.HashSet<BlockInfo.EBlockCategory>();
			_prefabConnectionMapInfoByDifficultyScore = new System.Collections.Generic.Dictionary<EDifficultyScore, PrefabConnectionMapInfo>();
			_prefabGroupConnectionMapInfoByDifficultyScore = new System.Collections.Generic.Dictionary<EDifficultyScore, PrefabGroupConnectionMapInfo>();

			_excludedBlockTypes = new System.Collections.Generic.Dictionary<BlockInfo.EBlockType, int>();

			// TRICK starts excluded with a count of 1, so trick groups are picked only when
			// PickOnlyTrickBlockGroup lowers that count. Reset restores this same state.
			this.AddExcludedBlockType(BlockInfo.EBlockType.TRICK);
		}

		private Dictionary<EDifficultyScore, PrefabConnectionMapInfo> _prefabConnectionMapInfoByDifficultyScore = null;
		private Dictionary<EDifficultyScore, PrefabGroupConnectionMapInfo> _prefabGroupConnectionMapInfoByDifficultyScore = null;
		private PrefabBlockInfo _backupPrefab = null;
		private PrefabBlockGroupInfo _backupPrefabGroup = null;

		//! 특정한 전환타입은 랜덤하게 뽑지 않도록 체크하는 맵
		private Dictionary<BlockInfo.EBlockType, int> _excludedBlockTypes = null;

		private List<PrefabBlockGroupInfo> _rawPrefabBlockGroupList = null;
		/// <summary>
		/// Wraps the raw list with AsReadOnly, so callers see later additions but cannot add or
		/// remove through the view.
		/// </summary>
		public ReadOnlyCollection<PrefabBlockGroupInfo> m_prefabBlockGroupList { get {return _rawPrefabBlockGroupList.AsReadOnly();}}
		private List<PrefabBlockInfo> _rawPrefabBlockList = null;
		/// <summary>
		/// Collects the categories seen while prefab infos are created; SelectEnvironmentBlocks
		/// empties it.
		/// </summary>
		private HashSet<BlockInfo.EBlockCategory> _categoryTypeCheckList = null;

		/// <summary>
		/// Drops every exclusion and every count, including any left over by unpaired Add and
		/// Remove calls, then puts back the single TRICK exclusion and refreshes the ranges.
		/// </summary>
		public void Reset() {
			_excludedBlockTypes.Clear();
			this.AddExcludedBlockType(BlockInfo.EBlockType.TRICK);
			this.RecalculateRandomRange();
		}

		/// <summary>
		/// Recalculates the random range.
		/// </summary>
		private void RecalculateRandomRange() {
			// For each difficulty, sums the list sizes across every begin connection type of each
			// non-excluded block type. Example: FLAT with lists of 3 and 2 groups plus an excluded
			// TRICK with 4 gives a range of 5.
			foreach(var difficultyScore in _prefabGroupConnectionMapInfoByDifficultyScore) {
				difficultyScore.Value.m_randomRange = 0;

				foreach(var blockType in difficultyScore.Value.m_connectionMap) {
					if(_excludedBlockTypes.ContainsKey(blockType.Key)) continue;

					foreach(var connection in blockType.Value) {
						difficultyScore.Value.m_randomRange += connection.Value.Count;
					}
				}
			}
		}

		/// <summary>
		/// 특정한 전환타입을 랜덤 생성에서 제외시킨다.
		/// </summary>
		/// <param name="blockType">Block type.</param>
		public void AddExcludedBlockType(BlockInfo.EBlockType blockType) {
			// Count를 세는이유는 이 함수가 호출될 수 있는 곳이 한곳이 아니기 때문임 :(
			if(_excludedBlockTypes.ContainsKey(blockType) == false) {
				 // Counts nest: excluding FLAT twice needs two RemoveExcludedBlockType calls
				 // before FLAT is eligible again, so overlapping helpers don't re-enable a type
				 // that another caller still excludes.
				 _excludedBlockTypes.Add(blockType, 1);
			}
			else {
				_excludedBlockTypes[blockType]++;
			}

			// Excluded Prefab List가 바뀌었으니 Random Range를 다시 구해야함
			this.RecalculateRandomRange();
		}

		/// <summary>
		/// 특정한 전환타입이 랜덤 생성에서 생성되도록한다.
		/// </summary>
		/// <param name="blockType">Block type.</param>
		public void RemoveExcludedBlockType(BlockInfo.EBlockType blockType) {
			// Removing a type that is not excluded leaves the map unchanged, but the ranges are
			// still recalculated.
			if(_excludedBlockTypes.ContainsKey(blockType) == true) {
				_excludedBlockTypes[blockType]--;

				// The entry is deleted at zero because ContainsKey is the only exclusion test used
				// elsewhere.
				if(_excludedBlockTypes[blockType] <= 0) {
					_excludedBlockTypes.Remove(blockType);
				}
			}
			else {
				// 등록이 안된 놈을 지우려고하네...,
			}

			// Excluded Prefab List가 바뀌었으니 Random Range를 다시 구해야함
			this.RecalculateRandomRange();
		}

		/// <summary>
		/// Builds an info that is kept apart from both prefab lists and the category set. Without a
		/// BlockInfo component only m_prefab is set, and distance, category and block type are
		/// never filled in here.
		/// </summary>
		public void SetBackupPrefab(GameObject prefab) {
			_backupPrefab = new PrefabBlockInfo();
			_backupPrefab.m_prefab = prefab;

			var blockInfoComponent = prefab.GetComponent(typeof(BlockInfo)) as BlockInfo;
			if(blockInfoComponent != null) {
				_backupPrefab.m_beginConnectionType = blockInfoComponent.m_begin;
				_backupPrefab.m_endConnectionType = blockInfoComponent.m_end;
				_backupPrefab.m_difficultyScore = blockInfoComponent.m_difficulty;
			}
		}

		public void SetBackupPrefabGroup(GameObject prefab) {
		}

		/// <summary>
		/// Builds a path from the prefab's direct children: BeginPosition, then every single-key
		/// Point child in numeric order, then the sub-path with main key 1, then the first child
		/// whose name contains EndPosition. It returns the estimated spline length through those
		/// points, or 0 when there is no BeginPosition.
		/// </summary>
		private float CalculateBlockDistance(GameObject blockPrefab) {
			// 경로 점들을 찾는다.
			Transform beginPos = null;
			List<Transform> endPosList = new List<Transform>();
			SortedDictionary<int, Transform> pointMap = new SortedDictionary<int, Transform>();
			List<SortedDictionary<int, Transform>> subPointMapList = new List<SortedDictionary<int, Transform>>();
			// Enumerating a transform yields only its direct children, so markers nested deeper
			// are not found.
			foreach(Transform child in blockPrefab.transform) {
				switch(child.name) {
					case "BeginPosition":
						beginPos = child.transform;
						break;
					default:
						if(child.name.Contains("EndPosition")) {
							endPosList.Add(child.transform);
						}
						if(child.name.Contains("Point")) {
							// Example: Point3 gives key 3 in pointMap, and Point2_1 gives main key
							// 2 with sub key 1. A non-numeric part makes int.Parse throw, and a
							// repeated single key makes Add throw.
							var keyString = child.name.Replace("Point", string.Empty);
							var splitedKeyString = keyString.Split('_');
							if(splitedKeyString.Length == 1) {
								pointMap.Add(int.Parse(splitedKeyString[0]), child);
							}
							else if(splitedKeyString.Length == 2) {
								int mainKey = int.Parse(splitedKeyString[0]);
								int subKey = int.Parse(splitedKeyString[1]);

								// Grows the list until index mainKey - 1 exists. With an empty
								// list, main key 2 adds two maps and uses the second. Main keys
								// must start at 1, because 0 would index -1.
								for(int index = subPointMapList.Count; index < mainKey; ++index) {
									subPointMapList.Add(new SortedDictionary<int, Transform>());
								}
								var subMap = subPointMapList[mainKey - 1];
								// The indexer assignment lets a repeated sub key replace the
								// earlier child instead of throwing.
								subMap[subKey] = child;
							}
						}
						break;
				}
			}

			float resultDistance = 0.0f;

			// distance 계산해야함.
			if(beginPos != null) {
				// Total distance는 beginPos를 포함함
				var catmulSpline = new CatmulSpline();
				// Precondition: a prefab with BeginPosition also needs at least one EndPosition
				// child, because the first one is read unconditionally once all the points have
				// been added.
				catmulSpline.AddPoint(beginPos.position);
				// The SortedDictionary orders by integer key, so Point10 follows Point2 even when
				// it sits earlier in the hierarchy.
				foreach(var point in pointMap) {
					catmulSpline.AddPoint(point.Value.position);
				}

				// Only the sub-path with main key 1 joins the spline, after all single-key points;
				// higher main keys are parsed but not used for distance.
				if(subPointMapList.Count > 0) {
					var subPointMap = subPointMapList[0];
					foreach(var point in subPointMap) {
						catmulSpline.AddPoint(point.Value.position);
					}
				}

				// Total distance는 endPos를 포함함
				catmulSpline.AddPoint(endPosList[0].position);

				resultDistance = catmulSpline.GetEstimateSplineLength();
			}

			return resultDistance;
		}

		/// <summary>
		/// Without a BlockInfo component only m_prefab is set and the category set is left alone,
		/// but the info is still returned.
		/// </summary>
		private PrefabBlockInfo CreatePrefabBlockInfo(GameObject prefab) {
			var prefabInfo = new PrefabBlockInfo();
			prefabInfo.m_prefab = prefab;

			var blockInfoComponent = prefab.GetComponent(typeof(BlockInfo)) as BlockInfo;

			if(blockInfoComponent != null) {
				prefabInfo.m_beginConnectionType = blockInfoComponent.m_begin;
				prefabInfo.m_endConnectionType = blockInfoComponent.m_end;
				prefabInfo.m_difficultyScore = blockInfoComponent.m_difficulty;
				prefabInfo.m_categoryType = blockInfoComponent.m_blockCategory;
				prefabInfo.m_blockType = blockInfoComponent.m_blockType;
				// The path length is computed once, at registration, rather than on each pick.
				prefabInfo.m_distance = this.CalculateBlockDistance(prefab);
				_categoryTypeCheckList.Add(prefabInfo.m_categoryType);
			}

			return prefabInfo;
		}

		/// <summary>
		/// Returns null when the prefab has no BlockGroup component, and AddGroupPrefab then skips
		/// it.
		/// </summary>
		private PrefabBlockGroupInfo CreatePrefabBlockGroupInfo(GameObject groupPrefab) {
			var groupInfoComponent = groupPrefab.GetComponent(typeof(BlockGroup)) as BlockGroup;

			if(groupInfoComponent != null) {
				var groupInfo = new PrefabBlockGroupInfo();
				groupInfo.m_gameObject = groupPrefab;

				groupInfo.m_beginConnectionType = groupInfoComponent.m_begin;
				groupInfo.m_endConnectionType = groupInfoComponent.m_end;
				groupInfo.m_difficultyScore = groupInfoComponent.m_difficulty;
				groupInfo.m_categoryType = groupInfoComponent.m_blockCategory;
				groupInfo.m_blockType = groupInfoComponent.m_blockType;

				_categoryTypeCheckList.Add(groupInfo.m_categoryType);

				// Null entries are skipped. Each member's category is overwritten with the
				// group's, although CreatePrefabBlockInfo has already added the member's own
				// category to the category set.
				foreach(var blockPrefab in groupInfoComponent.m_blockMemberList) {
					if(blockPrefab != null) {
						var prefabInfo = CreatePrefabBlockInfo(blockPrefab);
						prefabInfo.m_categoryType = groupInfoComponent.m_blockCategory;
						groupInfo.AddPrefabBlockInfo(prefabInfo);
					}
				}

				foreach(var blockPrefab in groupInfoComponent.m_lastBlockMemberList) {
					if(blockPrefab != null) {
						var prefabInfo = CreatePrefabBlockInfo(blockPrefab);
						prefabInfo.m_categoryType = groupInfoComponent.m_blockCategory;
						groupInfo.AddLastPrefabBlockInfo(prefabInfo);
					}
				}

				return groupInfo;
			}

			return null;
		}

		/// <summary>
		/// This fills only the raw list. The group cannot be picked until SelectEnvironmentBlocks
		/// runs again.
		/// </summary>
		public void AddGroupPrefab(GameObject groupPrefab) {
			var groupInfo = CreatePrefabBlockGroupInfo(groupPrefab);
			if(groupInfo != null) {
				_rawPrefabBlockGroupList.Add(groupInfo);
			}
		}

		/// <summary>
		/// Stores the info even when the prefab had no BlockInfo component, so GetPrefabBlockInfo
		/// can still find it.
		/// </summary>
		public void AddPrefab(GameObject prefab) {
			var prefabInfo = CreatePrefabBlockInfo(prefab);
			_rawPrefabBlockList.Add(prefabInfo);
		}

		//! <summary>
		//! 주어진 카테고리 맵에 들어있는 블럭들을 선택합니다.
		//! <summary>
		public void SelectEnvironmentBlocks(Dictionary<BlockInfo.EBlockCategory, int> categoryMap) {
			// Rebuilds the active group index from scratch, so groups from an earlier selection
			// that are outside categoryMap are dropped. Only the keys of categoryMap are read; its
			// values are ignored.
			this._categoryTypeCheckList.Clear();
			this._prefabGroupConnectionMapInfoByDifficultyScore.Clear();

			foreach(var item in this._rawPrefabBlockGroupList) {
				if(categoryMap.ContainsKey(item.m_categoryType) == true) {
					// Each group is filed under its own block type, which is the key that
					// exclusions filter on.
					this.AddGroupPrefabToActiveList(item.m_blockType, item);
				}
			}
		}

		/// <summary>
		/// Creates the difficulty, block type and begin connection levels on demand, appends the
		/// group, and recomputes every range, so selecting N groups recomputes N times.
		/// </summary>
		private void AddGroupPrefabToActiveList(BlockInfo.EBlockType blockType, PrefabBlockGroupInfo prefabInfo) {
			if(_prefabGroupConnectionMapInfoByDifficultyScore.ContainsKey(prefabInfo.m_difficultyScore) == false) {
				_prefabGroupConnectionMapInfoByDifficultyScore.Add(prefabInfo.m_difficultyScore, new PrefabGroupConnectionMapInfo());
			}

			var prefabConnectionMapInfo = _prefabGroupConnectionMapInfoByDifficultyScore[prefabInfo.m_difficultyScore];

			if(prefabConnectionMapInfo.m_connectionMap.ContainsKey(blockType) == false) {
				prefabConnectionMapInfo.m_connectionMap.Add(blockType, new PrefabBlockGroupMapByConnectionType());

			}
			var blockTypeConnectionMap = prefabConnectionMapInfo.m_connectionMap[blockType];
			if(blockTypeConnectionMap.ContainsKey(prefabInfo.m_beginConnectionType) == false) {
				blockTypeConnectionMap.Add(prefabInfo.m_beginConnectionType, new List<PrefabBlockGroupInfo>());
			}

			blockTypeConnectionMap[prefabInfo.m_beginConnectionType].Add(prefabInfo);
			this.RecalculateRandomRange();
		}

		/// <summary>
		/// Files a single block the same way, but into the block index rather than the group index.
		/// </summary>
		private void AddPrefabToActiveList(BlockInfo.EBlockType blockType , PrefabBlockInfo prefabInfo) {
			if(_prefabConnectionMapInfoByDifficultyScore.ContainsKey(prefabInfo.m_difficultyScore) == false) {
				_prefabConnectionMapInfoByDifficultyScore.Add(prefabInfo.m_difficultyScore, new PrefabConnectionMapInfo());
			}

			var prefabConnectionMapInfo = _prefabConnectionMapInfoByDifficultyScore[prefabInfo.m_difficultyScore];

			if(prefabConnectionMapInfo.m_connectionMap.ContainsKey(blockType) == false) {
				prefabConnectionMapInfo.m_connectionMap.Add(blockType, new PrefabBlockMapByConnectionType());

			}
			var blockTypeConnectionMap = prefabConnectionMapInfo.m_connectionMap[blockType];
			if(blockTypeConnectionMap.ContainsKey(prefabInfo.m_beginConnectionType) == false) {
				blockTypeConnectionMap.Add(prefabInfo.m_beginConnectionType, new List<PrefabBlockInfo>());
			}

			blockTypeConnectionMap[prefabInfo.m_beginConnectionType].Add(prefabInfo);
			this.RecalculateRandomRange();
		}

		/// <summary>
		/// info를 얻고 싶은 프리팹을 넘기면 방금 생성해둔 PrefabBlockInfo 정보를 리턴해줌.
		/// <summary>
		public PrefabBlockInfo GetPrefabBlockInfo(GameObject prefab) {
			// Linear search by reference; returns the first matching info, or null.
			foreach(var item in this._rawPrefabBlockList) {
				if(item.m_prefab == prefab) {
					return item;
				}
			}
			return null;
		}

		public PrefabBlockGroupInfo GetPrefabBlockGroupInfo(GameObject prefab) {
			foreach(var item in this._rawPrefabBlockGroupList) {
				if(item.m_gameObject == prefab) {
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Picks uniformly over the raw list and ignores selection, difficulty and exclusions. The
		/// list must be non-empty, because Random.Range(0, 0) returns 0 and indexing an empty list
		/// throws.
		/// </summary>
		public PrefabBlockGroupInfo PickRandomPrefabBlockGroup() {
			var rnd = Random.Range(0, _rawPrefabBlockGroupList.Count);
			return _rawPrefabBlockGroupList[rnd].CreateDuplicate();
		} 

		public PrefabBlockGroupInfo PickBlockGroupWithExcludedType(PrefabBlockInfo instanceBlockInfo, BlockInfo.EBlockType excludedType, EDifficultyScore difficultyScore, BlockInfo.EBlockCategory category) {
			// The exclusion is added before the pick and removed after it, so a type that was
			// already excluded keeps its earlier count.
			this.AddExcludedBlockType(excludedType);
			var result = this.RandomPickPrefabBlockGroupInfo(instanceBlockInfo, difficultyScore, category);
			this.RemoveExcludedBlockType(excludedType);

			return result;
		}

		public PrefabBlockGroupInfo PickOnlyTurningGroupBlock(PrefabBlockInfo instanceBlockInfo, EDifficultyScore difficultyScore, BlockInfo.EBlockCategory category) {
			// 회전 블록을 제외하고 다삽입.
			for(var blockType = BlockInfo.EBlockType.FLAT; blockType != BlockInfo.EBlockType.END_TYPE; ++blockType) {
				if(BlockInfo.IsTurningBlock(blockType) == false) {
					this.AddExcludedBlockType(blockType);
				}
			}

			var result = this.RandomPickPrefabBlockGroupInfo(instanceBlockInfo, difficultyScore, category);

			// 원상 복구.
			for(var blockType = BlockInfo.EBlockType.FLAT; blockType != BlockInfo.EBlockType.END_TYPE; ++blockType) {
				if(BlockInfo.IsTurningBlock(blockType) == false) {
					this.RemoveExcludedBlockType(blockType);
				}
			}

			return result;
		}

		public PrefabBlockGroupInfo PickOnlyTrickBlockGroup(PrefabBlockInfo instanceBlockInfo, EDifficultyScore difficultyScore, BlockInfo.EBlockCategory category) {
			// 트릭을 제외하고 다삽입.
			for(var blockType = BlockInfo.EBlockType.FLAT; blockType != BlockInfo.EBlockType.END_TYPE; ++blockType) {
				if(blockType != BlockInfo.EBlockType.TRICK) {
					this.AddExcludedBlockType(blockType);
				}
			}

			// 일단 트릭 뽑고.
			this.RemoveExcludedBlockType(BlockInfo.EBlockType.TRICK);
			// TRICK was skipped by the loop and its default count of 1 was just lowered, so it is
			// eligible here unless something else also excludes it. Afterwards TRICK is excluded
			// again to restore that default count.
			var result = this.RandomPickPrefabBlockGroupInfo(instanceBlockInfo, difficultyScore, category);

			// 원상 복구.
			for(var blockType = BlockInfo.EBlockType.FLAT; blockType != BlockInfo.EBlockType.END_TYPE; ++blockType) {
				if(blockType != BlockInfo.EBlockType.TRICK) {
					this.RemoveExcludedBlockType(blockType);
				}
			}
			this.AddExcludedBlockType(BlockInfo.EBlockType.TRICK);

			return result;
		}

		/// <summary>
		/// Raises each turning type's count by one; pair with RemoveExcludeAllTurningBlocks to
		/// return to the previous counts.
		/// </summary>
		public void AddExcludeAllTurningBlocks() {
			for(var blockType = BlockInfo.EBlockType.FLAT; blockType != BlockInfo.EBlockType.END_TYPE; ++blockType) {
				if(BlockInfo.IsTurningBlock(blockType) == true) {
					this.AddExcludedBlockType(blockType);
				}
			}
		}

		public void RemoveExcludeAllTurningBlocks() {
			for(var blockType = BlockInfo.EBlockType.FLAT; blockType != BlockInfo.EBlockType.END_TYPE; ++blockType) {
				if(BlockInfo.IsTurningBlock(blockType) == true) {
					this.RemoveExcludedBlockType(blockType);
				}
			}
		}

		/// <summary>
		/// 앞을 가리는 공간으로 이동하는 블록을 제외하고 다 삽입한다.
		/// </summary>
		/// <returns>The non blocked line of sight block group.</returns>
		/// <param name="instanceBlockInfo">Instance block info.</param>
		/// <param name="difficultyScore">Difficulty score.</param>
		/// <param name="category">Category.</param>
		public PrefabBlockGroupInfo PickNonBlockedLineOfSightBlockGroup(InstanceBlockInfo instanceBlockInfo, EDifficultyScore difficultyScore, BlockInfo.EBlockCategory category) {
			// lineOfSight를 방해하는 블록 타입을 제외하고 다삽입
			for(var blockType = BlockInfo.EBlockType.FLAT; blockType != BlockInfo.EBlockType.END_TYPE; ++blockType) {
				// Excludes the types for which IsBlockedLineOfSightBlock is true, so that only the
				// other types remain for the pick.
				if(BlockInfo.IsBlockedLineOfSightBlock(blockType) == true) {
					this.AddExcludedBlockType(blockType);
				}
			}

			// Only the instance's m_prefabBlockInfo is passed on, and the pick reads its end
			// connection type.
			var result = this.RandomPickPrefabBlockGroupInfo(instanceBlockInfo.m_prefabBlockInfo, difficultyScore, category);

			// 원상 복구.
			for(var blockType = BlockInfo.EBlockType.FLAT; blockType != BlockInfo.EBlockType.END_TYPE; ++blockType) {
				if(BlockInfo.IsBlockedLineOfSightBlock(blockType) == true) {
					this.RemoveExcludedBlockType(blockType);
				}
			}

			return result;
		}

		/// <summary>
		/// 앞을 가리는 공간으로 가는 블록만 삽입한다.
		/// </summary>
		/// <returns>The blocked line of sight block group.</returns>
		/// <param name="instanceBlockInfo">Instance block info.</param>
		/// <param name="difficultyScore">Difficulty score.</param>
		/// <param name="category">Category.</param>
		public PrefabBlockGroupInfo PickBlockedLineOfSightBlockGroup(InstanceBlockInfo instanceBlockInfo, EDifficultyScore difficultyScore, BlockInfo.EBlockCategory category) {
			// lineOfSight를 방해하는 블록 타입'만'만 삽입
			for(var blockType = BlockInfo.EBlockType.FLAT; blockType != BlockInfo.EBlockType.END_TYPE; ++blockType) {
				// Inverse of PickNonBlockedLineOfSightBlockGroup: every type for which
				// IsBlockedLineOfSightBlock is false is excluded.
				if(BlockInfo.IsBlockedLineOfSightBlock(blockType) == false) {
					this.AddExcludedBlockType(blockType);
				}
			}

			var result = this.RandomPickPrefabBlockGroupInfo(instanceBlockInfo.m_prefabBlockInfo, difficultyScore, category);

			// 원상 복구.
			for(var blockType = BlockInfo.EBlockType.FLAT; blockType != BlockInfo.EBlockType.END_TYPE; ++blockType) {
				if(BlockInfo.IsBlockedLineOfSightBlock(blockType) == false) {
					this.RemoveExcludedBlockType(blockType);
				}
			}

			return result;
		}

		/// <summary>
		/// Logs the active group index level by level, including groups of excluded types.
		/// </summary>
		public void PrintBlockGroupMapInfo() {
			Debug.Log("PrintBlockGroupMapInfo = " + _prefabGroupConnectionMapInfoByDifficultyScore.Count);
			foreach(var diffPair in this._prefabGroupConnectionMapInfoByDifficultyScore) {
				Debug.Log("DifficultyScore = " + diffPair.Key);
				var diffGroup = diffPair.Value;
				foreach(var blockTypePair in diffGroup.m_connectionMap) {
					Debug.Log("     BlockType=" + blockTypePair.Key);
					foreach(var connectionPair in blockTypePair.Value) {
						Debug.Log("          ConnectionKey=" + connectionPair.Key);
						foreach(var groupInfo in connectionPair.Value) {
							Debug.Log("               GroupInfo=" + groupInfo.m_gameObject.name);
						}
					}
				}
			}
		}

		/// <summary>
		/// Pass one starts at the requested difficulty and steps down until a level holds a
		/// non-excluded group with the requested category whose begin connection equals the
		/// previous block's end connection, with any connection allowed when prefabBlockInfo is
		/// null. Pass two draws a number below that level's m_randomRange and counts it down over
		/// the matching groups.
		/// </summary>
		public PrefabBlockGroupInfo RandomPickPrefabBlockGroupInfo(PrefabBlockInfo prefabBlockInfo, EDifficultyScore difficultyScore, BlockInfo.EBlockCategory blockCategory) {
			int currentDifficulty = (int)difficultyScore;

			bool findValidBlock = false;
			// Relies on EDifficultyScore values being consecutive integers ending at 0; a missing
			// level is skipped.
			while(currentDifficulty >= 0 && findValidBlock == false) {
				if(_prefabGroupConnectionMapInfoByDifficultyScore.ContainsKey((EDifficultyScore)currentDifficulty)) {
					var prefabConnectionMapInfo = _prefabGroupConnectionMapInfoByDifficultyScore[(EDifficultyScore)currentDifficulty];

					foreach(var blockTypeConnectionMapPair in prefabConnectionMapInfo.m_connectionMap) { // 앞뒤 블럭 타입 쌍 맵중에 
						if(_excludedBlockTypes.ContainsKey(blockTypeConnectionMapPair.Key)) continue; // 제외되는 타입이면 continue;

						foreach(var blockReceivingConnectionList in blockTypeConnectionMapPair.Value) { // 현재 블럭 전환 타입 리스트중에 
							if(prefabBlockInfo == null || blockReceivingConnectionList.Key == prefabBlockInfo.m_endConnectionType) { // 이전 블럭의 전환타입과 일치하는 타입이면, 
								foreach(var prefabInfo in blockReceivingConnectionList.Value) {
									if(prefabInfo.m_categoryType == blockCategory) {
										// 찾았다.
										findValidBlock = true;
										break;
									}
								}
							}

							if(findValidBlock) {
								break;
							}
						}

						if(findValidBlock) {
							break;
						}
					}
				}

				if(findValidBlock == false) {
					currentDifficulty--;
				}
			}

			// 블록을 찾았다니,,
			if(currentDifficulty >= 0) {
				PrefabGroupConnectionMapInfo prefabConnectionMapInfo = null;

				difficultyScore = (EDifficultyScore)(currentDifficulty);
				prefabConnectionMapInfo = _prefabGroupConnectionMapInfoByDifficultyScore[difficultyScore];

				// m_randomRange counts every non-excluded group at this difficulty, not only the
				// matches, so the walk repeats over the matches until the number falls below zero.
				// Example: range 5, matches A then B, draw 3: the first pass gives A→2 and B→1,
				// the second gives A→0 and B→-1, and B is returned.
				var randomNumber = Random.Range(0, prefabConnectionMapInfo.m_randomRange);
				// Starting prevRandomNumber one higher makes the loop run at least once. A pass
				// that decrements nothing leaves the two values equal, which ends the loop with
				// null.
				var prevRandomNumber = randomNumber + 1;
				while(randomNumber >= 0 && prevRandomNumber != randomNumber) {
					prevRandomNumber = randomNumber;

					foreach(var blockTypeConnectionMapPair in prefabConnectionMapInfo.m_connectionMap) { // 앞뒤 블럭 타입 쌍 맵중에 
						if(_excludedBlockTypes.ContainsKey(blockTypeConnectionMapPair.Key)) continue; // 제외되는 타입이면 continue;

						foreach(var blockReceivingConnectionList in blockTypeConnectionMapPair.Value) { // 현재 블럭 전환 타입 리스트중에 
							if(prefabBlockInfo == null || blockReceivingConnectionList.Key == prefabBlockInfo.m_endConnectionType) { // 이전 블럭의 전환타입과 일치하는 타입이면, 
								foreach(var prefabInfo in blockReceivingConnectionList.Value) {
									if(prefabInfo.m_categoryType == blockCategory) {
										randomNumber--;

										if(randomNumber < 0) {
											// 찾았당
											return prefabInfo.CreateDuplicate();
										}
									}
								}
							}
						}
					}
				}
			}

			// Reached when no level from the requested difficulty down to 0 has a match.
			return null;
		}
	}
}
