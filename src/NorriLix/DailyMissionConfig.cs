namespace NorriLix
{
    /// <summary>
    /// Free daily runs and the five prize tiers by yesterday's rank.
    /// </summary>
    [System.Serializable]
    public class DailyMissionConfig
    {
        public int maxPlayLimitPerDay;
        public PriceDailyMission price1st;
        public PriceDailyMission price2nd;
        public PriceDailyMission price3rd;
        public PriceDailyMission price4th;
        public PriceDailyMission price5th;
    }

    [System.Serializable]
    public class PriceDailyMission
    {
        public int minRank;
        public int maxRank;
        public int price;
    }
}
