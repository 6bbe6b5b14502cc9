/// Order in which matching quests are returned in the page of quests.
public enum GP_QuestSortOrder
{
    SORT_ORDER_RECENTLY_UPDATED_FIRST = 0,
    SORT_ORDER_ENDING_SOON_FIRST = 1
}

/// Valid states a Quest may be in.
public enum GP_QuestState
{
    /// <summary>
    /// States start at 1, so a default value of 0 matches no named state.
    /// </summary>
    STATE_UPCOMING = 1,
    STATE_OPEN = 2,
    STATE_ACCEPTED = 3,
    STATE_COMPLETED = 4,
    STATE_EXPIRED = 5,
    STATE_FAILED = 6
}
