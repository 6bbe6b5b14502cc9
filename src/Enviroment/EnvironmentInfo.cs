/*
 * Plain data holders for environment generation. EnvironmentInfo pairs one category with a map
 * from block categories to integer ratios. EnvironmentPatternInfo holds a numbered, ordered list
 * of entries, each with duration, time scale, turning, difficulty, score and action counts.
 * Neither type reads or validates the values it stores.
 */
using System.Collections.Generic;
using Fenrivel.Level;
using UnityEngine;

namespace Fenrivel.Enviroment
{
    public class EnvironmentInfo
    {
        public EnvironmentInfo()
        {
            m_environmentRandomMap = new Dictionary<BlockInfo.EBlockCategory, int>();
        }
        public BlockInfo.EBlockCategory m_environmentCategory { get; set; }
        public Dictionary<BlockInfo.EBlockCategory, int> m_environmentRandomMap { get; set; }
        public void AddNewEnvironmentInfo(BlockInfo.EBlockCategory category, int ratio)
        {
            // Dictionary.Add throws ArgumentException if the same category is added twice, so each
            // category can hold only one ratio.
            m_environmentRandomMap.Add(category, ratio);
        }
    }

    public class EnvironmentPatternInfo
    {
        public struct PatternInfoEntry
        {
            public enum EActionTypes
            {
                AT_NONE,
                AT_JUMP
            }
            public Level.BlockInfo.EBlockCategory m_categoryType;
            public float m_duration;
            public float m_timeScale;
            public float m_turning;
            public int m_difficultyLevel;
            public int m_score;
            public Dictionary<EActionTypes, int> m_actions;
        }

        public int m_patternNumber;
        public List<PatternInfoEntry> m_patternEntryList;
        public EnvironmentPatternInfo()
        {
            m_patternNumber = 0;
            m_patternEntryList = new List<PatternInfoEntry>();
        }
    }
}
