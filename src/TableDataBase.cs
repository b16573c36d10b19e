/*
 * Implements a virtualised vertical list: only enough row objects to fill the mask (plus one) are
 * created, and two transparent spacer objects stand in for the rows above and below them.
 * Initialize measures a row including the layout spacing, works out the total height and the
 * visible row count, then creates the rows and spacers and sizes them. Once canUse is set,
 * LateUpdate turns the content scroll offset into a top index. When that index changes, it resizes
 * the spacers and calls UpdateData, which subclasses override to rebind rows to the data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TableDataBase : MonoBehaviour
{
    private ScrollRect _sc;
    public ScrollRect ScrollRect
    {
        get
        {
            if( _sc == null)
            {
                _sc = GetComponent<ScrollRect>();
            }
            return _sc;
        }
    }

    public RectTransform maskSc;

    protected float heightOfElement;
    protected RectTransform bottom;
    protected RectTransform top;

    protected int objShowed;
    protected int topIndex;

    protected float heightAll;

    [Header("Prefab")]
    public RectTransform prefabRect;

    protected bool canUse;
    protected int countAll;
    protected List<RectTransform> objList = new List<RectTransform>();
    void OnEnable()
    {
    }
    public virtual void Initialize(int countData)
    {
        topIndex = 0;

        // Needs a VerticalLayoutGroup on the content; its spacing is counted as part of each row's
        // height.
        heightOfElement = prefabRect.sizeDelta.y + ScrollRect.content.GetComponent<VerticalLayoutGroup>().spacing;
        SetHeightAll(countData);
        SetObjectShowed();

        SpawnObjectShowed();
        SpawnBotAndTop();
        SetBottomAndTop();
    }

    public void SetHeightAll(int count)
    {
        heightAll = heightOfElement * count;
        countAll = count;
    }

    public void SetObjectShowed()
    {
        // Example: mask 450 and row 100 give ceil(4.5)=5, then 6 so a partly visible row is
        // covered while scrolling; with only 4 items it is capped at 4.
        objShowed = (int)Mathf.Ceil(maskSc.sizeDelta.y / heightOfElement);

        if (objShowed >= countAll)
        {
            objShowed = countAll;
        }
        else
        {
            objShowed++;
        }
    }

    protected virtual void SpawnObjectShowed()
    {
        
        // Only grows the pool, so a later Initialize with more visible rows adds rows without
        // recreating existing ones.
        while (objList.Count < objShowed)
        {
            RectTransform obj = Instantiate(prefabRect);
            obj.SetParent(ScrollRect.content, false);
            objList.Add(obj);
        }
    }

    protected virtual void LateUpdate()
    {
        if (canUse)
        {
            if (topIndex != CheckPosContent())
            {
                topIndex = CheckPosContent();
                if (topIndex < 0) topIndex = 0;

                SetBottomAndTop();
                UpdateData();
            }
        }
    }

    protected virtual void SpawnBotAndTop()
    {
        if (top == null)
        {
            top = new GameObject("Top", typeof(RectTransform), typeof(Image)).GetComponent<RectTransform>();
            top.transform.SetParent(ScrollRect.content, false);
            // The top spacer sits before every row and the bottom spacer after them, so together
            // they push the visible rows into place.
            top.SetAsFirstSibling();
            top.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        }

        if (bottom == null)
        {
            bottom = new GameObject("Bottom", typeof(RectTransform), typeof(Image)).GetComponent<RectTransform>();
            bottom.transform.SetParent(ScrollRect.content, false);
            bottom.SetAsLastSibling();
            bottom.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        }
    }

    protected virtual int CheckPosContent()
    {
        float contentY = ScrollRect.content.anchoredPosition.y;
        // Example: row height 100 and content y 250 give index 2. The index is clamped to countAll
        // − objShowed so the visible rows never run past the data.
        int rangeTop = (int)(contentY / heightOfElement);

        if (rangeTop < 0)
        {
            rangeTop = 0;
        }
        else if (rangeTop > (countAll - objShowed))
        {
            rangeTop = (countAll - objShowed);
        }
        return rangeTop;
    }


    protected virtual void SetBottomAndTop()
    {
        top.sizeDelta = new Vector2(prefabRect.sizeDelta.x, topIndex * heightOfElement);

        float heightObjShowed = heightOfElement * objShowed;
        // Example: 20 items of height 100, 6 shown, top index 3 gives top 300 and bottom 2000 −
        // 900 = 1100, keeping the content length at 2000.
        bottom.sizeDelta = new Vector2(prefabRect.sizeDelta.x, heightAll - (top.sizeDelta.y + heightObjShowed));

    }


    public virtual void UpdateData()
    {
        Debug.Log("TODO: Set data");
    }
}
