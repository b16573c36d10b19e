/*
 * Binds ranking entries from dataList onto the recycled rows of the base table, using each row's
 * RankingInfoView. Scroll-driven rebinding starts only after SetReadyForUse sets canUse.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TableRankingView : TableDataBase
{
    public List<UserInfo> dataList = new List<UserInfo>();
    public List<RankingInfoView> rankingInfoViewList = new List<RankingInfoView>();

    public void Initialize()
    {
        Initialize(dataList.Count);
    }

    public void SetReadyForUse()
    {
        canUse = true;
    }

    public override void Initialize(int countData)
    {
        base.Initialize(countData);
        // Must run after base setup, because the RankingInfoView list is gathered from the rows
        // the base class spawned.
        GetList();
        UpdateData();
        SetBottomAndTop();
    }

    void GetList()
    {
        rankingInfoViewList.Clear();
        foreach (var item in objList)
        {
            rankingInfoViewList.Add(item.GetComponent<RankingInfoView>());
        }
    }
    public override void UpdateData()
    {
        if (rankingInfoViewList.Count != 0)
        {
            for (int i = 0; i < rankingInfoViewList.Count; i++)
            {
                // Row i shows entry topIndex + i. Because topIndex is clamped to count − shown,
                // the index stays within dataList: with 20 entries and 6 rows the highest is 14 +
                // 5 = 19.
                rankingInfoViewList[i].SetData(dataList[i + topIndex]);
            }
        }
    }
}
