/*
 * Loads objective definitions from an XML spreadsheet in Resources, restores saved state and
 * progress from a JSON file in persistent storage, and writes them back when destroyed. Start runs
 * LoadXML before Deserialize, because saved entries are matched to IDs already in the map, after
 * which active objectives are topped up to three. Each ObjectiveInfo is shared by reference with
 * its objective, so what Deserialize or UpdateStatus writes is what Serialize later reads.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using JsonFx.Json;

namespace Fenrivel.Objectives
{
	public class ObjectiveDataManager : EventMonoBehavior
	{
		struct ObjectiveStatus
		{
			public int state;
			public int intProgressValue;
		}

		enum EObjectiveColumnType
		{
			EOCT_ID,
			EOCT_NAME,
			EOCT_DESCRIPTION,
			EOCT_ICON,
			EOCT_TYPE,
			EOCT_INT_VALUE,
		}

		/// <summary>
		/// Deserialize activates waiting objectives until this many are active.
		/// </summary>
		const int MINIMUM_ACTIVE_OBJECTIVE = 3;
		Dictionary<int, ObjectiveBase> _objectivesMap;
		public GameManager m_gameInformation;

		void Awake()
		{

		}

		void Start()
		{
			InitializeEventClient();
			Initialize();
		}

		/// <summary>
		/// Commits each objective's derived state, such as ACTIVE turning into DONE, into its info.
		/// </summary>
		public void SaveNewObjectiveStates()
		{
			foreach(KeyValuePair<int, ObjectiveBase> pair in _objectivesMap)
			{
				pair.Value.UpdateStatus();
			}
		}

		/// <summary>
		/// A new map replaces any earlier one, so a second call reloads definitions and save from
		/// scratch.
		/// </summary>
		public void Initialize()
		{
			_objectivesMap = new Dictionary<int, ObjectiveBase>();
			LoadXML("objective_data");
			Deserialize();
		}

		public override void OnDestroy()
		{
			Serialize();
		}

		/// <summary>
		/// Appends to the caller's list without clearing it and selects by stored state, so a
		/// finished objective not yet committed still counts as active.
		/// </summary>
		public void GetActiveSavedObjectives(List<ObjectiveBase> objectiveList)
		{
			foreach(KeyValuePair<int, ObjectiveBase> pair in _objectivesMap)
			{
				if(pair.Value.GetSavedState() == ObjectiveInfo.EState.ACTIVE)
				{
					objectiveList.Add(pair.Value);
				}
			}
		}

		private string GetSavePath()
		{
			return Application.persistentDataPath + Path.AltDirectorySeparatorChar + "objective_data.json";
		}

		public void PrintInfo()
		{
			foreach(KeyValuePair<int, ObjectiveBase> pair in _objectivesMap)
			{
				ObjectiveBase objectiveBase = pair.Value;
				Debug.Log("ID = " + objectiveBase.GetID() + 
				          " Name=" + objectiveBase.GetName() + 
				          " Desc=" + objectiveBase.GetDescription() + 
				          " Icon=" + objectiveBase.GetIconName() + 
				          " Progress = " + objectiveBase.GetPersistIntValue() +
				          " State=" + objectiveBase.GetSavedState()
 				          );
			}
		}

		private void Deserialize()
		{
			string savePath = GetSavePath();
			// With no save file the method returns here, before the top-up below, so no objective
			// is activated on that run.
			if(!File.Exists(savePath))
			{
				return;
			}
			using(FileStream fileStream = new FileStream(savePath, FileMode.Open))
			{
				using(StreamReader sr = new StreamReader(fileStream))
				{
					// Only the first line is read; Serialize writes the whole JSON as one line.
					Dictionary<string, object> readObject = JsonReader.Deserialize(sr.ReadLine()) as Dictionary<string, object>;
					if(readObject != null)
					{
						if(readObject.ContainsKey("ObjectiveStatus"))
						{
							object objectiveStatusObject = readObject["ObjectiveStatus"];
							if(objectiveStatusObject is Dictionary<string, object>)
							{
								Dictionary<string, object> objectiveStatusDict = objectiveStatusObject as Dictionary<string, object>;
								foreach(KeyValuePair<string, object> pair in objectiveStatusDict)
								{
									// Keys are objective IDs written as strings, and int.Parse
									// throws if one is not numeric.
									int id = int.Parse(pair.Key.Trim());
									int state = -1;
									int intProgressValue = 0;

									Dictionary<string, object> contentDict = pair.Value as Dictionary<string, object>;
									if(contentDict != null)
									{
										foreach(KeyValuePair<string, object> contentPair in contentDict)
										{
											if(contentPair.Key == "state")
											{
												state = (int)contentPair.Value;
											}else if(contentPair.Key == "intProgressValue")
											{
												intProgressValue = (int)contentPair.Value;
											}
										}
									}


									// An ID in the save that the XML no longer defines is
									// skipped.
									ObjectiveBase objectiveBase;
									if(!_objectivesMap.TryGetValue(id, out objectiveBase))
									{
										continue;
									}
									ObjectiveInfo objInfo = objectiveBase.GetInfo();
									objInfo.m_state = (ObjectiveInfo.EState)state;
									objInfo.m_intProgressValue = intProgressValue;
								}

							}
						}
					}
				}
			}
			// Counting uses derived state, so an objective whose progress has reached 1 counts as
			// done, not active.
			int activeObjectiveCount = 0;
			foreach(KeyValuePair<int, ObjectiveBase> pair in _objectivesMap)
			{
				if(pair.Value.GetObjectiveState() == ObjectiveInfo.EState.ACTIVE)
				{
					activeObjectiveCount++;
					if(activeObjectiveCount >= MINIMUM_ACTIVE_OBJECTIVE)
					{
						break;
					}
				}
			}

			if(activeObjectiveCount < MINIMUM_ACTIVE_OBJECTIVE)
			{
				// Activates NOT_ACTIVE objectives in dictionary enumeration order until three are
				// active; one active and four waiting gives two newly activated.
				foreach(KeyValuePair<int, ObjectiveBase> pair in _objectivesMap)
				{
					if(pair.Value.GetObjectiveState() == ObjectiveInfo.EState.NOT_ACTIVE)
					{
						pair.Value.GetInfo().m_state = ObjectiveInfo.EState.ACTIVE;
						activeObjectiveCount++;
						if(activeObjectiveCount >= MINIMUM_ACTIVE_OBJECTIVE)
						{
							break;
						}
					}
				}
			}
		}

		private void Serialize()
		{
			string savePath = GetSavePath();
			// The derived state is written, and the progress is GetPersistIntValue, which the
			// distance, nut and score objectives leave at 0.
			using(FileStream fileStream = new FileStream(savePath, FileMode.OpenOrCreate))
			{
				using(StreamWriter sw = new StreamWriter(fileStream))
				{
					Dictionary<string, object> dict = new Dictionary<string, object>();

					Dictionary<int, ObjectiveStatus> statusDict = new Dictionary<int, ObjectiveStatus>();
					foreach(KeyValuePair<int, ObjectiveBase> pair in _objectivesMap)
					{
						ObjectiveBase obj = pair.Value;
						ObjectiveInfo info = obj.GetInfo();

						ObjectiveStatus status;
						status.intProgressValue = obj.GetPersistIntValue();
						status.state = (int)obj.GetObjectiveState();
						statusDict.Add(info.m_id, status);
					}

					dict.Add("ObjectiveStatus", statusDict);

					sw.WriteLine(JsonWriter.Serialize(dict));
				}
			}
		}

		/// <summary>
		/// The first Row is the header, naming what each column position holds, and every later Row
		/// is one objective. Columns are counted by Data text nodes, so in a row ID must come
		/// before Type, which creates and registers the objective, and Description before Int,
		/// whose value fills the {0} placeholder: "Run {0}m" with 500 becomes "Run 500m".
		/// </summary>
		private void LoadXML(string fileName)
		{
			TextAsset textAsset = Resources.Load("XML/" + fileName) as TextAsset;
			StringReader stringReader = new StringReader(textAsset.text);
			XmlTextReader textReader = new XmlTextReader(stringReader);
			textReader.XmlResolver = null;

			string curTagName = string.Empty;

			// Starts at -2 so the first Row makes it -1, the header row, and data rows count from
			// 0.
			int curRowIndex = -2;
			int curColumnIndex = 0;
			Dictionary<int, EObjectiveColumnType> objectiveColumnMap = new Dictionary<int, EObjectiveColumnType>();
			ObjectiveInfo curInfo = null;
			while(textReader.Read())
			{
				switch(textReader.NodeType)
				{
				case XmlNodeType.Element:
					curTagName = textReader.Name;
					if(curTagName == "Row")
					{
						curColumnIndex = 0;
						curRowIndex++;
					}
					break;
				case XmlNodeType.Text:
					if(curRowIndex == -1)//column name row
					{
						if(curTagName == "Data")
						{
							string columnName = textReader.Value.Trim();
							switch(columnName)
							{
							case "Name":
								objectiveColumnMap.Add(curColumnIndex, EObjectiveColumnType.EOCT_NAME);
								break;
							case "Description":
								objectiveColumnMap.Add(curColumnIndex, EObjectiveColumnType.EOCT_DESCRIPTION);
								break;
							case "Icon":
								objectiveColumnMap.Add(curColumnIndex, EObjectiveColumnType.EOCT_ICON);
								break;
							case "ID":
								objectiveColumnMap.Add(curColumnIndex, EObjectiveColumnType.EOCT_ID);
								break;
							case "Type":
								objectiveColumnMap.Add(curColumnIndex, EObjectiveColumnType.EOCT_TYPE);
								break;
							case "Int":
								objectiveColumnMap.Add(curColumnIndex, EObjectiveColumnType.EOCT_INT_VALUE);
								break;
							}

							curColumnIndex++;
						}
					}
					else if(curRowIndex >= 0)
					{
						if(curTagName == "Data")
						{
							// Every data column position must have been named in the header, or
							// this lookup throws.
							switch(objectiveColumnMap[curColumnIndex])
							{
							case EObjectiveColumnType.EOCT_ID:
								int id = int.Parse(textReader.Value.Trim());
								curInfo = new ObjectiveInfo();
								curInfo.m_id = id;
								break;
							case EObjectiveColumnType.EOCT_NAME:
								curInfo.m_name = textReader.Value;
								break;
							case EObjectiveColumnType.EOCT_DESCRIPTION:
								curInfo.m_description = textReader.Value;
								break;
							case EObjectiveColumnType.EOCT_ICON:
								curInfo.m_icon = textReader.Value;
								break;
							// An unknown type name registers nothing, and a repeated ID makes
							// Dictionary.Add throw.
							case EObjectiveColumnType.EOCT_TYPE:
								string objectiveType = textReader.Value.Trim();
								switch(objectiveType)
								{
								case "EOT_DISTANCE":
									curInfo.m_type = ObjectiveInfo.EObjectiveType.EOT_DISTANCE;
									_objectivesMap.Add(curInfo.m_id, new ObjectiveDistance(m_gameInformation, curInfo));
									break;
								case "EOT_NUT":
									curInfo.m_type = ObjectiveInfo.EObjectiveType.EOT_NUT;
									_objectivesMap.Add(curInfo.m_id, new ObjectiveNuts(m_gameInformation, curInfo));
									break;
								case "EOT_SCORE":
									curInfo.m_type = ObjectiveInfo.EObjectiveType.EOT_SCORE;
									_objectivesMap.Add(curInfo.m_id, new ObjectiveScore(m_gameInformation, curInfo));
									break;
								}
								break;
							case EObjectiveColumnType.EOCT_INT_VALUE:
								curInfo.m_intValue = int.Parse(textReader.Value.Trim());
								curInfo.m_description = string.Format(curInfo.m_description, curInfo.m_intValue);
								break;
							}

							curColumnIndex++;
						}
					}

					break;
				}
			}
		}

	}
}
