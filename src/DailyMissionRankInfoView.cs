/*
 * Reuses RankingInfoView unchanged, under its own type for daily missions.
 */
using UnityEngine;

public class DailyMissionRankInfoView : RankingInfoView
{

}
