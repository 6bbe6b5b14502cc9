/*
 * Loads environment tables from an XML resource and, during play, steps through a sequence of
 * level entries that set an environment's duration, score threshold, time scale and turning
 * percentage. LoadXML fills two tables: random weights of block categories for each environment
 * category, and a list of patterns, each an ordered list of entries. Reset picks a random pattern,
 * starts at entry m_startGameLevel and copies that entry's settings, and each Update moves to
 * another entry once the score or the played time gained since the last change passes the current
 * entry's limit, sending NEW_ENVIRONMENT after every switch. A tutorial mode freezes the
 * environment clock and substitutes a fixed tutorial environment. LoadXML must fill the tables
 * before Reset reads them, and Reset sets the current fields that Update compares against.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Fenrivel.Events;
using Fenrivel.Level;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Fenrivel.Enviroment
{
    /// <summary>
    /// Holds all run state for environment progression; the tables filled by LoadXML persist across
    /// calls to Reset, while Reset reinitialises the position in the pattern and both baselines.
    /// </summary>
    public class EnvironmentManager : IEnvironmentManager
    {
        // MAKE SURE THIS VALUE IS POSITIVE ( < patternCount ); JUST IN CASE

        private readonly int START_GAMEPLAY_PATTERN_INDEX;

        /// <summary>
        /// Source of played time, score and the m_changeLevelByScore switch that decides whether
        /// entries advance by score or by time.
        /// </summary>
        private IGameInformation _gameInformation;

        /// <summary>
        /// Filled from the header row of the environment section: maps a sheet column number to
        /// that column's role, so each data cell can be routed by its position in the row.
        /// </summary>
        private Dictionary<int, EEnvironmentColumnType> _columnEnvironmentInfoLookUp;
        /// <summary>
        /// One EnvironmentInfo per category named in the environment section's Name column, holding
        /// the weights of the block categories it may contain. Example: a row whose Forest_Flat
        /// cell is 5 and whose Cave cell is 0 stores only the FOREST_FLAT weight 5.
        /// </summary>
        private Dictionary<BlockInfo.EBlockCategory, EnvironmentInfo> _environmentInfoLookUp;

        /// <summary>
        /// Same role as the column map above, filled from the header row of the pattern section.
        /// </summary>
        private Dictionary<int, EEnvironmentPatternColumnType> _columnEnvironmentPatternLookUp;
        /// <summary>
        /// Patterns in sheet order; _currentEnvironmentPatternIndex chooses one and
        /// _currentEnvironmentPatternEntryIndex walks through its entries.
        /// </summary>
        private List<EnvironmentPatternInfo> _environmentPatternList;

        private int _cachPattrnIndex;

        /// <summary>
        /// Returned in place of the table lookup while tutorial mode is on; built in the
        /// constructor around the TUTORIAL category.
        /// </summary>
        private EnvironmentInfo _tutorialEnvironmentInfo;
        /// <summary>
        /// While true the environment clock is frozen and UpdateEnviromentInfo makes no changes.
        /// </summary>
        private bool _tutorialModeOn;

        /// <summary>
        /// Played time at which the current entry began; the time mode measures elapsed time from
        /// it. Example: start 10 and played time 25 give 15 seconds elapsed.
        /// </summary>
        private float _lastEnvironmentChangedPlaytime;

        /// <summary>
        /// Elapsed environment time captured when the tutorial starts, returned unchanged while it
        /// runs, and used to rebuild the start time when it ends.
        /// </summary>
        private float _cachPlayedTimeForCurrentEnvironment;

        private ILevelInfo _levelInfo;

        /// <summary>
        /// Owned by this manager; started or stopped every Update depending on the block the player
        /// is on, and given the player transform when started.
        /// </summary>
        private WindGenerator _windGenerator;

        private Transform _playerTransform;

        private EventMonoBehavior _parentEventMonoBehavior;

        /// <summary>
        /// Score at the last entry change; the score mode compares the score gained since then with
        /// the current entry's threshold.
        /// </summary>
        private int _lastEnvironmentChangedScore;

        #region IEnvironmentManager

        #region Fields

        /// <summary>
        /// Index into _environmentPatternList; a value at or past the list's end makes
        /// GetCurrentEnvironmentPatternInfo return null.
        /// </summary>
        int _currentEnvironmentPatternIndex;
        /// <summary>
        /// Index into the current pattern's entries; advancing past the last entry wraps it to 0,
        /// but reads index the list directly, so values set by Reset must already be in range.
        /// </summary>
        int _currentEnvironmentPatternEntryIndex;
        /// <summary>
        /// These four are copied from the current entry at every switch, so the properties below
        /// return them without a lookup.
        /// </summary>
        float _currentEnvironmentDuration;
        float _currentLevelTimeScale;
        /// <summary>
        /// Taken from the entry's integer Turning cell.
        /// </summary>
        float _currentTurningPercentage;
        /// <summary>
        /// The score gain that must be exceeded before the score mode advances to the next entry.
        /// </summary>
        int _currentEnvironmentScore;

        #endregion

        #region Properties

        /// <summary>
        /// Outside the tutorial this is live, played time minus the start of the current entry;
        /// during the tutorial it returns the value cached at tutorial start, so the environment
        /// clock stands still.
        /// </summary>
        public float m_playedTimeForCurrentEnvironment
        {
            get
            {
                if (!_tutorialModeOn)
                {
                    return _gameInformation.m_playedTime - _lastEnvironmentChangedPlaytime;
                }

                return _cachPlayedTimeForCurrentEnvironment;
            }
        }

        /// <summary>
        /// Returns the entry index within the current pattern, not the pattern index.
        /// </summary>
        public int m_currentLevelIndex
        {
            get { return _currentEnvironmentPatternEntryIndex; }
        }

        public float m_percentOfTurningBlock
        {
            get { return _currentTurningPercentage; }
        }

        public float m_currentLevelTimeScale
        {
            get { return _currentLevelTimeScale; }
        }

        public float m_currentEnvironmentDuration
        {
            get { return _currentEnvironmentDuration; }
            private set { _currentEnvironmentDuration = value; }
        }

        /// <summary>
        /// Entry index that Reset starts from; since Reset picks the pattern at random and reads
        /// index the entry list directly, it must be below the entry count of every pattern.
        /// </summary>
        public int m_startGameLevel { get; set; }

        public int m_currentEnvironmentScore
        {
            get { return _currentEnvironmentScore;}
            private set { _currentEnvironmentScore = value;}
        }

        /// <summary>
        /// Example: duration 30 with 12 seconds elapsed leaves 18. The value is negative whenever
        /// elapsed time exceeds the duration, which the time mode ends at the next Update by
        /// switching entries.
        /// </summary>
        public float m_timeLeftBeforeNextEnvironment
        {
            get
            {
                return m_currentEnvironmentDuration - m_playedTimeForCurrentEnvironment;
            }
        }

        #endregion

        #endregion IEnvironmentManager

        #region Hepler

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for a category that had no row in the
        /// environment section.
        /// </summary>
        EnvironmentInfo GetEnvironmentInfo(BlockInfo.EBlockCategory blockCategory)
        {
            return _environmentInfoLookUp[blockCategory];
        }

        /// <summary>
        /// Indexes the list directly, so the index must be below the pattern count.
        /// </summary>
        EnvironmentPatternInfo GetEnvironmentPatternInfo(int index)
        {
            return _environmentPatternList[index];
        }

        private int _patternCount
        {
            get { return _environmentPatternList.Count; }
        }

        /// <summary>
        /// Entry count of the current pattern; it dereferences GetCurrentEnvironmentPatternInfo's
        /// result, so it needs a valid pattern index.
        /// </summary>
        private int _currentPatternEntriesCount
        {
            get { return GetCurrentEnvironmentPatternInfo().m_patternEntryList.Count; }
        }

        /// <summary>
        /// With no current pattern it yields a placeholder whose category is INVALID and duration
        /// 0; otherwise the entry index is used as is and must be in range.
        /// </summary>
        public void GetCurrentEnvironmentPatternInfoEntry(out EnvironmentPatternInfo.PatternInfoEntry entry)
        {
            EnvironmentPatternInfo currentPatternInfo = GetCurrentEnvironmentPatternInfo();
            if (currentPatternInfo != null)
            {
                entry = currentPatternInfo.m_patternEntryList[_currentEnvironmentPatternEntryIndex];
            }
            else
            {
                entry = new EnvironmentPatternInfo.PatternInfoEntry();
                entry.m_categoryType = BlockInfo.EBlockCategory.INVALID;
                entry.m_duration = 0f;
            }
        }

        /// <summary>
        /// During the tutorial the table is bypassed. Otherwise the current entry's category
        /// selects the environment, and the dictionary indexer throws when that category has no
        /// environment row.
        /// </summary>
        public EnvironmentInfo GetCurrentEnvironmentInfo()
        {
            if (_tutorialModeOn)
                return _tutorialEnvironmentInfo;

            EnvironmentPatternInfo.PatternInfoEntry entry;
            GetCurrentEnvironmentPatternInfoEntry(out entry);
            return _environmentInfoLookUp[entry.m_categoryType];
        }


        /// <summary>
        /// Returns null rather than throwing when the pattern index is past the end, for example
        /// when no patterns were loaded.
        /// </summary>
        public EnvironmentPatternInfo GetCurrentEnvironmentPatternInfo()
        {
            if (_currentEnvironmentPatternIndex < _environmentPatternList.Count)
            {
                return _environmentPatternList[_currentEnvironmentPatternIndex];
            }

            return null;
        }

        #endregion

        #region Tutorial

        /// <summary>
        /// The order matters: the start branch must read the live property before the flag flips.
        /// When disabling, the start time is moved back by the cached value, so the clock resumes
        /// from the same elapsed time. For example, with played time 50 and cache 3, the start
        /// time becomes 47.
        /// </summary>
        void SetTutorialModeOn(bool enable)
        {
            if (enable == true)
            {
                // start
                _cachPlayedTimeForCurrentEnvironment = m_playedTimeForCurrentEnvironment;
            }
            else
            {
                // end
                _lastEnvironmentChangedPlaytime = _gameInformation.m_playedTime - _cachPlayedTimeForCurrentEnvironment;
            }

            _tutorialModeOn = enable;
        }

        /// <summary>
        /// Freezes the environment clock and subscribes OnTutorialEnd to the tutorial-success
        /// event, so the tutorial ends when that event fires.
        /// </summary>
        public void OnTutorialStart()
        {
           SetTutorialModeOn(true);
           _parentEventMonoBehavior.RegisterCallBackForEvent(OnTutorialEnd, EMTBEventType.TURTORIAL_SUCCESSFUL);
        }

        public void OnTutorialEnd()
        {
            SetTutorialModeOn(false);
            // This overwrites the start time SetTutorialModeOn has just restored, so after the
            // tutorial the environment clock restarts at zero and the score baseline moves to the
            // current score.
            OnEnterNewEnvironment();
        }

        #endregion

        /// <summary>
        /// Creates empty tables and the tutorial environment only; nothing is loaded here, so
        /// LoadXML and Reset must run before the current entry can be read.
        /// </summary>
        public EnvironmentManager(IGameInformation gameInfo, ILevelInfo levelInfo, Transform playerTransform,
            EventMonoBehavior parentEventMonoBehavior)
        {
            _gameInformation = gameInfo;
            _cachPlayedTimeForCurrentEnvironment = 0;
            _levelInfo = levelInfo;
            _windGenerator = new WindGenerator();
            _playerTransform = playerTransform;

            _columnEnvironmentInfoLookUp = new Dictionary<int, EEnvironmentColumnType>();
            _environmentInfoLookUp = new Dictionary<BlockInfo.EBlockCategory, EnvironmentInfo>();

            _columnEnvironmentPatternLookUp = new Dictionary<int, EEnvironmentPatternColumnType>();
            _environmentPatternList = new List<EnvironmentPatternInfo>();

            // Placeholder starting position until Reset replaces it with a random pattern.
            _currentEnvironmentPatternIndex = START_GAMEPLAY_PATTERN_INDEX;
            _tutorialModeOn = false;

            _parentEventMonoBehavior = parentEventMonoBehavior;

            _tutorialEnvironmentInfo = new EnvironmentInfo();
            _tutorialEnvironmentInfo.m_environmentCategory = BlockInfo.EBlockCategory.TUTORIAL;
            // Gives the tutorial environment a weight of 100 for the TUTORIAL category.
            _tutorialEnvironmentInfo.m_environmentRandomMap.Add(BlockInfo.EBlockCategory.TUTORIAL, 100);

        }

        // Reset the Environment Manager to some other enviroments
        // Called after player die
        public void OnEnterNewEnvironment()
        {
            // Moves both baselines to the present, so both the time and the score mode measure the
            // current entry from this moment; the entry index is not changed.
            _lastEnvironmentChangedPlaytime = _gameInformation.m_playedTime;
            _lastEnvironmentChangedScore = _gameInformation.m_score;
        }

        #region Engine

        /// <summary>
        /// Which table the current rows belong to; DST_INVALID means rows are skipped until a start
        /// marker text appears.
        /// </summary>
        enum EDataSectionType
        {
            DST_INVALID,
            DST_ENVIRONMENT,
            DST_ENVIRONMENT_PATTERN
        }

        /// <summary>
        /// Roles of the environment section's columns, assigned from the header cell texts.
        /// </summary>
        enum EEnvironmentColumnType
        {
            ECT_NAME = 0,
            ECT_FOREST_FLAT = 1,
            ECT_FOREST_UPHILL = 2,
            ECT_FOREST_DOWNHILL = 3,
            ECT_GRASS_FIELD = 4,
            ECT_TURTORIAL = 5,
            ECT_CAVE = 6,
            ECT_CASTLE = 7,
            ECT_CASTLE_INDOOR = 8
        }

        /// <summary>
        /// Roles of the pattern section's columns; ECT_NAME_DUMMY marks a Name column whose data
        /// cells are counted but not stored.
        /// </summary>
        enum EEnvironmentPatternColumnType
        {
            ECT_PATTERN_NO = 0,
            ECT_ENVIRONMENT_TYPE,
            ECT_TIME,
            ECT_DIFFICULTY,
            ECT_SCORE,
            ECT_NAME_DUMMY,
            ECT_END_ACTION,
            ECT_TIME_SCALE,
            ECT_TURNING
        }

        enum EEnvironmentPatternType
        {
            ECT_PATTERN_NO = 0,
            ECT_ENVIRONMENT_TYPE,
            ECT_TIME
        }

        /// <summary>
        /// Parses a spreadsheet-style XML resource of Row elements holding Data cells. A cell whose
        /// text is a start marker opens a section; the next Row is its header, whose cell texts
        /// assign roles to column numbers, and every later Row is a data row routed cell by cell
        /// through those roles until an end marker text closes the section.
        /// </summary>
        public void LoadXML(string fileName)
        {
            // Resources.Load returns null when no TextAsset exists at XML/ plus the given name,
            // and reading .text then throws.
            TextAsset textAsset = Resources.Load("XML/" + fileName) as TextAsset;
            StringReader stringReader = new StringReader(textAsset.text);
            XmlTextReader reader = new XmlTextReader(stringReader);

            string currentNodeName = "";
            // Starts at -2 so that the header, the first Row after a start marker, arrives as -1
            // and data rows as 0 onward.
            int rowIndex = -2;
            int colIndex = 0;

            EDataSectionType dataSectionType = EDataSectionType.DST_INVALID;
            EnvironmentInfo environmentInfo = null;
            EnvironmentPatternInfo environmentPattern = null;
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        currentNodeName = reader.Name;
                        // Rows are counted only inside a section, and each new row resets the
                        // column counter. Example: after StartEnvironmentData sets -2, the next
                        // Row makes it -1 (the header) and the one after makes it 0.
                        if (dataSectionType != EDataSectionType.DST_INVALID && currentNodeName == "Row")
                        {
                            colIndex = 0;
                            rowIndex++;
                        }

                        break;
                    // Only Text nodes advance colIndex, so a cell with no text is not counted and
                    // later cells in its row shift one column left; every cell up to a row's last
                    // used column needs text. Whitespace between elements arrives as a separate
                    // node type and is ignored.
                    case XmlNodeType.Text:
                        // this section is used to specify the usage of these data
                        if (reader.Value == "EndEnvironmentData" || reader.Value == "EndEnvironmentPattern")
                        {
                            // rowIndex keeps its value, but with the section invalid no later cell
                            // is stored until the next start marker.
                            dataSectionType = EDataSectionType.DST_INVALID;
                            colIndex = 0;
                        }
                        else if (reader.Value == "StartEnvironmentData")
                        {
                            // Reset to -2 because the marker's own row was either counted already
                            // or skipped, so the next Row becomes the header.
                            rowIndex = -2;
                            dataSectionType = EDataSectionType.DST_ENVIRONMENT;
                        }
                        else if (reader.Value == "StartEnvironmentPattern")
                        {
                            rowIndex = -2;
                            dataSectionType = EDataSectionType.DST_ENVIRONMENT_PATTERN;
                        }

                        // The marker cell itself never reaches these branches, because rowIndex is
                        // -2 right after it.
                        if (rowIndex == -1) // this is the firstRow of the XML
                        {
                            if (currentNodeName == "Data")
                            {
                                if (dataSectionType == EDataSectionType.DST_ENVIRONMENT)
                                {
                                    // Header text naming an unknown column adds no mapping but
                                    // still advances colIndex, keeping later column numbers
                                    // aligned with the sheet; a data cell in such a column would
                                    // then fail the dictionary lookup. Dictionary.Add throws on a
                                    // column number mapped twice, so each section's header can be
                                    // read only once per manager.
                                    switch (reader.Value.Trim())
                                    {
                                        case "Name":
                                            _columnEnvironmentInfoLookUp.Add(colIndex, EEnvironmentColumnType.ECT_NAME);
                                            break;
                                        case "Forest_Flat":
                                            _columnEnvironmentInfoLookUp.Add(colIndex,
                                                EEnvironmentColumnType.ECT_FOREST_FLAT);
                                            break;
                                        case "Forest_UpHill":
                                            _columnEnvironmentInfoLookUp.Add(colIndex,
                                                EEnvironmentColumnType.ECT_FOREST_UPHILL);
                                            break;
                                        case "Forest_DownHill":
                                            _columnEnvironmentInfoLookUp.Add(colIndex,
                                                EEnvironmentColumnType.ECT_FOREST_DOWNHILL);
                                            break;
                                        case "Grass_Field":
                                            _columnEnvironmentInfoLookUp.Add(colIndex,
                                                EEnvironmentColumnType.ECT_GRASS_FIELD);
                                            break;
                                        case "Cave":
                                            _columnEnvironmentInfoLookUp.Add(colIndex,
                                                EEnvironmentColumnType.ECT_CAVE);
                                            break;
                                        case "Castle":
                                            _columnEnvironmentInfoLookUp.Add(colIndex,
                                                EEnvironmentColumnType.ECT_CASTLE);
                                            break;
                                        case "Castle_Indoor":
                                            _columnEnvironmentInfoLookUp.Add(colIndex,
                                                EEnvironmentColumnType.ECT_CASTLE_INDOOR);
                                            break;


                                    }
                                }
                                else if (dataSectionType == EDataSectionType.DST_ENVIRONMENT_PATTERN)
                                {
                                    // Same scheme for the pattern header; the Name column is
                                    // mapped to ECT_NAME_DUMMY so its data cells keep the count
                                    // but are not stored.
                                    switch (reader.Value.Trim())
                                    {
                                        case "Pattern_No":
                                            _columnEnvironmentPatternLookUp.Add(colIndex,
                                                EEnvironmentPatternColumnType.ECT_PATTERN_NO);
                                            break;
                                        case "Environment_Type":
                                            _columnEnvironmentPatternLookUp.Add(colIndex,
                                                EEnvironmentPatternColumnType.ECT_ENVIRONMENT_TYPE);
                                            break;
                                        case "Time":
                                            _columnEnvironmentPatternLookUp.Add(colIndex,
                                                EEnvironmentPatternColumnType.ECT_TIME);
                                            break;
                                        case "Difficulty":
                                            _columnEnvironmentPatternLookUp.Add(colIndex,
                                                EEnvironmentPatternColumnType.ECT_DIFFICULTY);
                                            break;
                                        case "Score":
                                            _columnEnvironmentPatternLookUp.Add(colIndex,
                                                EEnvironmentPatternColumnType.ECT_SCORE);
                                            break;
                                        case "Name":
                                            _columnEnvironmentPatternLookUp.Add(colIndex,
                                                EEnvironmentPatternColumnType.ECT_NAME_DUMMY);
                                            break;
                                        case "End_Action":
                                            _columnEnvironmentPatternLookUp.Add(colIndex,
                                                EEnvironmentPatternColumnType.ECT_END_ACTION);
                                            break;
                                        case "Time_Scale":
                                            _columnEnvironmentPatternLookUp.Add(colIndex,
                                                EEnvironmentPatternColumnType.ECT_TIME_SCALE);
                                            break;
                                        case "Turning":
                                            _columnEnvironmentPatternLookUp.Add(colIndex,
                                                EEnvironmentPatternColumnType.ECT_TURNING);
                                            break;
                                            
                                    }
                                }

                                colIndex++;
                            }
                        }

                        else if (rowIndex >= 0 && currentNodeName == "Data")
                        {
                            if (dataSectionType == EDataSectionType.DST_ENVIRONMENT)
                            {
                                // Every column holding data text needs a header mapping. The Name
                                // column must come first in each row, because it creates the
                                // EnvironmentInfo that the weight columns after it write into.
                                switch (_columnEnvironmentInfoLookUp[colIndex])
                                {
                                    case EEnvironmentColumnType.ECT_NAME:
                                        environmentInfo = new EnvironmentInfo();
                                        environmentInfo.m_environmentCategory =
                                            BlockInfo.GetCatetoryTypeFromString(reader.Value.Trim());
                                        _environmentInfoLookUp.Add(environmentInfo.m_environmentCategory,
                                            environmentInfo);
                                        break;
                                    case EEnvironmentColumnType.ECT_FOREST_FLAT:
                                        // Weights of 0 or less are left out of the environment's
                                        // map; int.Parse throws FormatException on a non-numeric
                                        // cell.
                                        int forestFlatWeight = int.Parse(reader.Value.Trim());
                                        if (forestFlatWeight > 0)
                                            environmentInfo.AddNewEnvironmentInfo(BlockInfo.EBlockCategory.FOREST_FLAT,
                                                forestFlatWeight);
                                        break;
                                    case EEnvironmentColumnType.ECT_FOREST_UPHILL:
                                        int forestUphillWeight = int.Parse(reader.Value.Trim());
                                        if (forestUphillWeight > 0)
                                            environmentInfo.AddNewEnvironmentInfo(
                                                BlockInfo.EBlockCategory.FOREST_UPHILL, forestUphillWeight);
                                        break;
                                    case EEnvironmentColumnType.ECT_FOREST_DOWNHILL:
                                        int forestDownhillWeight = int.Parse(reader.Value.Trim());
                                        if (forestDownhillWeight > 0)
                                            environmentInfo.AddNewEnvironmentInfo(
                                                BlockInfo.EBlockCategory.FOREST_DOWNHILL, forestDownhillWeight);
                                        break;
                                    case EEnvironmentColumnType.ECT_GRASS_FIELD:
                                        int grassFieldWeight = int.Parse(reader.Value.Trim());
                                        if (grassFieldWeight > 0)
                                            environmentInfo.AddNewEnvironmentInfo(
                                                BlockInfo.EBlockCategory.GRASS_FIELD_ELEPHANT, grassFieldWeight);
                                        break;
                                    case EEnvironmentColumnType.ECT_CAVE:
                                        int caveWeight =
                                            int.Parse(reader.Value.Trim());
                                        if (caveWeight > 0)
                                            environmentInfo.AddNewEnvironmentInfo(
                                                BlockInfo.EBlockCategory.CAVE, caveWeight);
                                        break;
                                    case EEnvironmentColumnType.ECT_CASTLE:
                                        int castleWeight =
                                            int.Parse(reader.Value.Trim());
                                        if (castleWeight > 0)
                                            environmentInfo.AddNewEnvironmentInfo(
                                                BlockInfo.EBlockCategory.CASTLE, castleWeight);
                                        break;
                                    case EEnvironmentColumnType.ECT_CASTLE_INDOOR:
                                        int castleIndoorWeight = int.Parse(reader.Value.Trim());
                                        if (castleIndoorWeight > 0)
                                            environmentInfo.AddNewEnvironmentInfo(
                                                BlockInfo.EBlockCategory.CASTLE_INDOOR, castleIndoorWeight);
                                        break;
                                }

                                colIndex++;
                            }
                            else if (dataSectionType == EDataSectionType.DST_ENVIRONMENT_PATTERN)
                            {
                                // Pattern_No must come before Environment_Type, and
                                // Environment_Type before the other columns in each row, because
                                // the value columns all write into the last entry of the current
                                // pattern.
                                switch (_columnEnvironmentPatternLookUp[colIndex])
                                {
                                    case EEnvironmentPatternColumnType.ECT_PATTERN_NO:

                                        // A None cell continues the previous pattern, so its row
                                        // adds another entry to it. Example: rows with Pattern_No
                                        // 1, None, None build one pattern of three entries.
                                        if (reader.Value.Trim() != "None")
                                        {
                                            environmentPattern = new EnvironmentPatternInfo();
                                            environmentPattern.m_patternNumber = int.Parse(reader.Value.Trim());
                                            _environmentPatternList.Add(environmentPattern);
                                        }

                                        break;

                                    case EEnvironmentPatternColumnType.ECT_ENVIRONMENT_TYPE:
                                        EnvironmentPatternInfo.PatternInfoEntry entry;
                                        entry = new EnvironmentPatternInfo.PatternInfoEntry();
                                        // Each entry gets its own empty action map for the
                                        // End_Action column to fill.
                                        entry.m_actions = new Dictionary<EnvironmentPatternInfo.PatternInfoEntry.EActionTypes, int>();

                                        entry.m_categoryType = BlockInfo.GetCatetoryTypeFromString(reader.Value.Trim());
                                        environmentPattern.m_patternEntryList.Add(entry);
                                        break;
                                    case EEnvironmentPatternColumnType.ECT_DIFFICULTY:
                                        int difficultyLevel =
                                            int.Parse(reader.Value.Trim());
                                        // The last entry is copied, changed and stored back, so
                                        // the list holds the change whether PatternInfoEntry is a
                                        // struct or a class; when the pattern has no entries yet
                                        // the value is dropped.
                                        int lastElementIndex = environmentPattern.m_patternEntryList.Count;
                                        if (lastElementIndex > 0)
                                        {
                                            EnvironmentPatternInfo.PatternInfoEntry lastEntry = environmentPattern.m_patternEntryList[lastElementIndex - 1];
                                            lastEntry.m_difficultyLevel = difficultyLevel;
                                            environmentPattern.m_patternEntryList[lastElementIndex - 1] = lastEntry;
                                        }

                                        break;
                                    case EEnvironmentPatternColumnType.ECT_TIME:
                                        int duration =
                                            int.Parse(reader.Value.Trim());
                                        // Durations are whole numbers; the time mode compares them
                                        // with played time.
                                        int lastElementIndex2 = environmentPattern.m_patternEntryList.Count;
                                        if (lastElementIndex2 > 0)
                                        {
                                            EnvironmentPatternInfo.PatternInfoEntry lastEntry = environmentPattern.m_patternEntryList[lastElementIndex2 - 1];
                                            lastEntry.m_duration = duration;
                                            environmentPattern.m_patternEntryList[lastElementIndex2 - 1] = lastEntry;
                                        }
                                        break;
                                    case EEnvironmentPatternColumnType.ECT_SCORE:
                                        // Threshold for the score mode, in score gained since the
                                        // last change.
                                        int score = int.Parse(reader.Value.Trim());
                                        int lastElementIndex3 = environmentPattern.m_patternEntryList.Count;
                                        if (lastElementIndex3 > 0)
                                        {
                                            EnvironmentPatternInfo.PatternInfoEntry lastEntry = environmentPattern.m_patternEntryList[lastElementIndex3 - 1];
                                            lastEntry.m_score = score;
                                            environmentPattern.m_patternEntryList[lastElementIndex3 - 1] = lastEntry;
                                        }
                                        break;

                                    case EEnvironmentPatternColumnType.ECT_END_ACTION:
                                        
                                        // Extract Jump
                                        // Jump <Row Number of the Target in the Pattern List (starts at 0)>

                                        string cellString = reader.Value.Trim();
                                        // Only a cell whose first word is Jump is used; "Jump 3"
                                        // adds an AT_JUMP action with target entry 3. The action
                                        // map object is shared with the stored entry, so no
                                        // write-back is needed.
                                        char[] splitChar = {' '};
                                        string[] strArr = cellString.Split(splitChar, System.StringSplitOptions.RemoveEmptyEntries);
                                        if (strArr.Length > 0 && strArr[0] == "Jump")
                                        {
                                            int lastElementIndex4 = environmentPattern.m_patternEntryList.Count;
                                            if (lastElementIndex4 > 0)
                                            {
                                                EnvironmentPatternInfo.PatternInfoEntry lastEntry = environmentPattern.m_patternEntryList[lastElementIndex4 - 1];
                                                int targetIndex = int.Parse(strArr[1]);
                                                lastEntry.m_actions.Add(EnvironmentPatternInfo.PatternInfoEntry.EActionTypes.AT_JUMP, targetIndex);
                                            }
                                        }
                                        break;
                                    
                                    case EEnvironmentPatternColumnType.ECT_TIME_SCALE:
                                        // float.Parse reads the cell with the current culture's
                                        // number format.
                                        float timeScale =
                                            float.Parse(reader.Value.Trim());
                                        int lastElementIndex5 = environmentPattern.m_patternEntryList.Count;
                                        if (lastElementIndex5 > 0)
                                        {
                                            EnvironmentPatternInfo.PatternInfoEntry lastEntry = environmentPattern.m_patternEntryList[lastElementIndex5 - 1];
                                            lastEntry.m_timeScale = timeScale;
                                            environmentPattern.m_patternEntryList[lastElementIndex5 - 1] = lastEntry;
                                        }
                                        break;

                                    case EEnvironmentPatternColumnType.ECT_TURNING:
                                        // Stored as an integer and later copied into the float
                                        // turning percentage.
                                        int turning = int.Parse(reader.Value.Trim());
                                        int lastElementIndex6 = environmentPattern.m_patternEntryList.Count;
                                        if (lastElementIndex6 > 0)
                                        {
                                            EnvironmentPatternInfo.PatternInfoEntry lastEntry = environmentPattern.m_patternEntryList[lastElementIndex6 - 1];
                                            lastEntry.m_turning = turning;
                                            environmentPattern.m_patternEntryList[lastElementIndex6 - 1] = lastEntry;
                                        }
                                        break;
                                }

                                colIndex++;
                            }
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Starts a run: picks a pattern at random, positions at entry m_startGameLevel, copies
        /// that entry's settings into the current fields, ends any tutorial and announces the new
        /// environment.
        /// </summary>
        public void Reset()
        {
            _lastEnvironmentChangedPlaytime = 0f;
            _lastEnvironmentChangedScore = 0;
            // Random.Range with int arguments excludes the maximum, so the index lies in 0 to
            // count-1; with no patterns it is 0 and the placeholder entry is used.
            _currentEnvironmentPatternIndex = Random.Range(0, _environmentPatternList.Count); // RANDOM
            _currentEnvironmentPatternEntryIndex = m_startGameLevel;
            EnvironmentPatternInfo.PatternInfoEntry entry;
            GetCurrentEnvironmentPatternInfoEntry(out entry);
            _currentEnvironmentDuration = entry.m_duration;
            _currentLevelTimeScale = entry.m_timeScale;
            _currentTurningPercentage = entry.m_turning;
            _currentEnvironmentScore = entry.m_score;

            // Cleared before SetTutorialModeOn(false), which then sets the start time to the
            // current played time minus 0, replacing the 0 assigned at the top.
            _cachPlayedTimeForCurrentEnvironment = 0f;
            
            SetTutorialModeOn(false);
            OnNewEnvironment();

        }

        /// <summary>
        /// Starts wind while the player is on a GRASS_FIELD_ELEPHANT block and stops it otherwise;
        /// it runs every frame and follows the block the level reports, not the pattern entry.
        /// </summary>
        void UpdateNonGameplayEnviroment()
        {
            InstanceBlockInfo currentInstantBlockInfo = _levelInfo.m_currentInstantBlockInfo;
            if (currentInstantBlockInfo.m_blockCategory == BlockInfo.EBlockCategory.GRASS_FIELD_ELEPHANT)
            {
                _windGenerator.StartWind(_playerTransform, 0.325f, 4, 30, 40); // for the elephants level
            }
            else
            {
                _windGenerator.StopWind();
            }
        }

        /// <summary>
        /// The game's m_changeLevelByScore flag picks the trigger: score gained since the last
        /// change, or played time since the last change. Either way the next entry's duration, time
        /// scale, score and turning are copied before NEW_ENVIRONMENT is sent.
        /// </summary>
        void UpdateEnviromentInfo()
        {

            if (!_tutorialModeOn)
            {
                if (_gameInformation.m_changeLevelByScore == true)
                {
                    int scoreDifferenceSinceLastEnviromentChange = _gameInformation.m_score - _lastEnvironmentChangedScore;
                    // Strictly greater: with baseline 100 and threshold 50, score 150 keeps the
                    // entry and 151 advances it. Jump actions are not consulted in this mode, and
                    // the time baseline is left unchanged.
                    if (scoreDifferenceSinceLastEnviromentChange > m_currentEnvironmentScore)
                    {
                        _lastEnvironmentChangedScore = _gameInformation.m_score;
                        _currentEnvironmentPatternEntryIndex++;
                        if (_currentEnvironmentPatternEntryIndex >= _currentPatternEntriesCount)
                        {
                            // Wraps to the first entry of the same pattern; the pattern index is
                            // set only in the constructor and Reset.
                            _currentEnvironmentPatternEntryIndex = 0;
                        }
                        EnvironmentPatternInfo.PatternInfoEntry entry;
                        GetCurrentEnvironmentPatternInfoEntry(out entry);
                        _currentEnvironmentDuration = entry.m_duration;
                        _currentLevelTimeScale = entry.m_timeScale;
                        _currentEnvironmentScore = entry.m_score;
                        _currentTurningPercentage = entry.m_turning;

                        OnNewEnvironment();
                    }
                }
                else
                {
                    // Example: start 10 and duration 20; at played time 30 nothing happens, at
                    // 30.5 the entry switches and 30.5 becomes the new start.
                    float playedTimeSinceTheLastEnvironmentChanged = _gameInformation.m_playedTime - _lastEnvironmentChangedPlaytime;

                    if (playedTimeSinceTheLastEnvironmentChanged > m_currentEnvironmentDuration) // acturally not played time, but distance
                    {
                        EnvironmentPatternInfo.PatternInfoEntry entry;
                        GetCurrentEnvironmentPatternInfoEntry(out entry);

                        // The new start is this frame's played time, so time beyond the duration
                        // is not carried into the next entry.
                        _lastEnvironmentChangedPlaytime = _gameInformation.m_playedTime;

                        // Check For Jump
                        int lastEnvironmentPatternEntryIndex = _currentEnvironmentPatternEntryIndex;
                        // A jump is detected by comparing with the saved index, so a jump whose
                        // target equals the current entry looks like no jump and advances by one
                        // instead. The dictionary key allows at most one AT_JUMP per entry.
                        foreach (KeyValuePair<EnvironmentPatternInfo.PatternInfoEntry.EActionTypes, int> actionPair in entry.m_actions)
                        {
                            if (actionPair.Key == EnvironmentPatternInfo.PatternInfoEntry.EActionTypes.AT_JUMP)
                            {
                                _currentEnvironmentPatternEntryIndex = actionPair.Value;
                            }
                        }

                        if (_currentEnvironmentPatternEntryIndex == lastEnvironmentPatternEntryIndex)
                        {
                            _currentEnvironmentPatternEntryIndex++;
                        }
                        // Also catches jump targets at or past the entry count, which land on
                        // entry 0.
                        if (_currentEnvironmentPatternEntryIndex >= _currentPatternEntriesCount)
                        {
                            _currentEnvironmentPatternEntryIndex = 0;
                        }
                        EnvironmentPatternInfo.PatternInfoEntry nextEntry;
                        GetCurrentEnvironmentPatternInfoEntry(out nextEntry);
                        _currentEnvironmentDuration = nextEntry.m_duration;
                        _currentLevelTimeScale = nextEntry.m_timeScale;
                        _currentEnvironmentScore = nextEntry.m_score;
                        _currentTurningPercentage = nextEntry.m_turning;

                        // Logging
                        EnvironmentPatternInfo.PatternInfoEntry printEntry;
                        // Reads the new entry a second time to log its index, category and
                        // difficulty.
                        EnvironmentPatternInfo info = GetCurrentEnvironmentPatternInfo();
                        if (info != null)
                        {
                            printEntry = info.m_patternEntryList[_currentEnvironmentPatternEntryIndex];

                            Debug.Log("PatternIdx = " + _currentEnvironmentPatternEntryIndex + "Environment = " +
                                printEntry.m_categoryType.ToString() + " Difficulty = " +
                                printEntry.m_difficultyLevel);
                        }

                        OnNewEnvironment();
                    }
                }
            }
        }

        /// <summary>
        /// Entry switching runs first, then the wind start/stop decision, then the wind generator's
        /// own update, so the generator runs with this frame's start/stop state.
        /// </summary>
        public  void Update()
        {
            UpdateEnviromentInfo();
            UpdateNonGameplayEnviroment();
            _windGenerator.Update();
        }

        void OnNewEnvironment()
        {
            // Sent after the current fields are updated, so a listener that reads this manager's
            // properties sees the new entry.
            _parentEventMonoBehavior.SendEvent(EMTBEventType.NEW_ENVIRONMENT);
        }

        /// <summary>
        /// Logs every environment's category weights and every pattern's entries; actions, time
        /// scale and turning are not printed.
        /// </summary>
        void PrintEnvironmentInformation()
        {
            Debug.Log("------------ Environment Info Lookup ------------");

            foreach (var item in _environmentInfoLookUp)
            {
                Debug.Log("************Key = " + item.Key);
                var info = item.Value;

                foreach (var infoItem in info.m_environmentRandomMap)
                {
                    Debug.Log("                " + infoItem.Key +
                              " Value = " + infoItem.Value);
                }
            }

            Debug.Log("------------ Environment Pattern Info Lookup ------------");

            foreach (var item in _environmentPatternList)
            {
                Debug.Log("Pattern Number = " + item.m_patternNumber);

                foreach (var infoItem in item.m_patternEntryList)
                {
                    Debug.Log("              Type = " + infoItem.m_categoryType +
                              "  Time = " + infoItem.m_duration +
                              " Difficutly = " + infoItem.m_difficultyLevel +
                              "  Score = " + infoItem.m_score);
                }
            }

            Debug.Log("-------------------------------------------------------");
        }

        #endregion

       
        public void OnDrawGizmos()
        {
            // Gizmo drawing is delegated entirely to the wind generator.
            _windGenerator.OnDrawGizmos();
        }

        public void OnGUI()
        {
            _windGenerator.OnGUI();
        }
    }

}
