/*
 * Maps string keys to arrays of obstacle prefabs and instantiates one at a marker on request. The
 * constructor builds the lookup once. PlaceObstacle picks a random prefab for the marker's key and
 * copies the marker's rotation and parent. It can also shift the new obstacle sideways using a
 * list of offset slots that the caller shares across calls.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Fenrivel.Level
{
	[System.Serializable]
	public class ObstacleMapping
	{
		public string Key;
		public ObstacleInfo[] Prefabs;
	}
	
	public class ObstaclePlacementManager
	{
		private Dictionary<string, ObstacleInfo[]> _obstacleTable;
		
		public ObstaclePlacementManager(ObstacleMapping[] obstacleTable)
		{
			// A null table leaves the dictionary unset, so every later PlaceObstacle call returns
			// null.
			if (obstacleTable == null)
			{
				return;
			}
			
			_obstacleTable = new Dictionary<string, ObstacleInfo[]>();
			
			foreach (ObstacleMapping map in obstacleTable)
			{
				// Dictionary.Add throws on a repeated key, so each key must appear once.
				_obstacleTable.Add (map.Key, map.Prefabs);
			}
			
		}
		
		public GameObject PlaceObstacle(LayerMask groundMask, int obstacleLayerIndex, string obstacleTag, ObstacleMarkPos obstaclePos, List<int> randomIndexList)
		{
			GameObject retGameObject = null;
			ObstacleInfo[] prefabArray;
			
			if (_obstacleTable != null && _obstacleTable.TryGetValue (obstaclePos.KeyToObstacleList, out prefabArray))
			{
				ObstacleInfo prefab = prefabArray[Random.Range (0, prefabArray.Length)];
				ObstacleInfo obstacleObj = Object.Instantiate (prefab, obstaclePos.transform.position, Quaternion.identity) as ObstacleInfo;
				obstacleObj.m_spawnedByObstaclePlacementManager = true;
			
				Transform objTransform = obstacleObj.transform;
				objTransform.gameObject.layer = obstacleLayerIndex;
			    objTransform.gameObject.tag = obstacleTag;
			
				// Only direct children get the layer; deeper descendants keep their own.
				foreach (Transform childTransform in objTransform)
				{
					childTransform.gameObject.layer = obstacleLayerIndex;
				}
			
				obstacleObj.transform.rotation =  obstaclePos.transform.rotation;
				obstacleObj.transform.parent = obstaclePos.transform.parent;
			
				// Each placement takes one slot out of the shared list, so later calls cannot
				// reuse it. With slots {-1, 0, 1} and an offset of 2, the shift along the
				// obstacle's right axis is -2, 0 or 2.
				if (randomIndexList.Count > 0)
				{
					int index = Random.Range (0, randomIndexList.Count);
					obstacleObj.transform.position += obstacleObj.transform.right * randomIndexList[index] * obstaclePos.RandomPlacementOffset;
					randomIndexList.RemoveAt (index);
				}
				
				retGameObject = obstacleObj.gameObject;
			}
			
			// Null when there is no table or the marker's key has no entry.
			return retGameObject;
		}
	}
}
