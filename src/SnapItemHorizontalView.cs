/*
 * Turns a horizontal ScrollRect into a paged carousel with indicator dots. Initialzed sizes the
 * grid for the item count and computes the page count and the normalized distance between pages.
 * Drag callbacks record the swipe direction, and after release Update waits for the scroll to
 * slow, then picks a page and animates to it over _secToMoveStep seconds. Page changes are
 * announced through OnChangeIndexPage, and the current page's dot is drawn opaque. Initialzed must
 * run before any reset or snap, since those rely on MaxValue and _valuePerStep.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

[RequireComponent(typeof(ScrollRect))]
public class SnapItemHorizontalView : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IInitializePotentialDragHandler
{
    #region Fields 
    private float _stepMove;
    private ScrollRect _scRect;
    /// <summary>
    /// Current page, 0-based, expected within 0..MaxValue-1; it also indexes _dotsUsingList.
    /// </summary>
    private int _currentValue;
    /// <summary>
    /// Normalized distance between neighbouring pages: with 4 pages it is 1/3, so 0-based page 2
    /// sits at 0.667.
    /// </summary>
    private float _valuePerStep;
    private bool _isMoving;
    private float _startValue;
    private float _targetValue;
    [Tooltip("Set start page when on enabled")]
    public int StartPage = 1;

    [Header("Settings")]
    [SerializeField] int _maxItemPerPage;
    [SerializeField] float _secToMoveStep = 0.25f;
    [SerializeField] RectTransform _grid;
    HorizontalLayoutGroup _horizontalLayoutGroupGrid;

    [Header("Dot")]
    [SerializeField] List<Image> _dotsList;
    List<Image> _dotsUsingList = new List<Image>();
    Image _currentDotActive;
    Color _dotActiveColor = new Color(1, 1, 1, 1);
    Color _dotInactiveColor = new Color(1, 1, 1, 0.5f);

    int _currentCountItems;
    Vector2 _currentSizeOfItem;

    [SerializeField] int _stepDebug;
    [SerializeField] float _horzontalNmDebug;

    [Tooltip("The opportunity to move automatically")]
    [Range(0f, 100f)]
    [SerializeField]
    int _percentMoveAuto = 20;
    #endregion

    #region Properties
    public UnityAction<int> OnChangeIndexPage;
    public ScrollRect ScRect
    {
        get
        {
            if (_scRect == null)
            {
                _scRect = GetComponent<ScrollRect>();
            }
            return _scRect;
        }
    }
    public int MaxValue { get; private set; }

    #endregion

    #region UnityFunction
    private void Awake() 
    {    
        
    }

    private void OnEnable()
    {
        if(needResetOnEnable)
        {
            // Only when needResetOnEnable is set is the view sent back to StartPage; otherwise it
            // keeps its last position.
            Invoke("MoveToStartPage", 0.01F);   
        }
    }

    public void MoveToStartPage()
    {
        // StartPage is 1-based: StartPage 1 maps to position 0, and StartPage 3 with 4 pages maps
        // to 2 × 1/3 = 0.667.
        ResetScrollRect((StartPage-1) * _valuePerStep);
    }

    public void SetPositionScrollRect(int indexItem)
    {
        ResetScrollRect(indexItem * _valuePerStep);
    }

    private void ResetScrollRect(float value)
    {
        // A single page has no step to scroll by, so it stays at the start.
        ScRect.horizontalNormalizedPosition = MaxValue > 1 ? Mathf.Clamp(value, 0f, 1f) : 0f;

        // The page index follows the position set, also when SetPositionScrollRect moved to
        // another item than the start page.
        _currentValue = (int)Mathf.Floor(ScRect.horizontalNormalizedPosition / _valuePerStep + 0.5f);
        IndexPageHaveChanged(_currentValue);
        CheckDotActive();
    }

    public void Initialzed(int countItems, Vector2 sizeOfItem)
    {
        _currentCountItems = countItems;
        _currentSizeOfItem = sizeOfItem;

        // Pages are items divided by items per page, rounded up: 7 items at 3 per page give 3
        // pages.
        int maxValue = Mathf.CeilToInt((float)countItems / _maxItemPerPage);

        if (_horizontalLayoutGroupGrid == null)
        {
            _horizontalLayoutGroupGrid = _grid.GetComponent<HorizontalLayoutGroup>();
        }

        // Width covers whole pages with spacing after every item, even when the last page is
        // partly empty: items 200 wide, 3 per page, spacing 10 and 3 pages give (600 + 30) × 3 =
        // 1890.
        float sizeX = ((sizeOfItem.x * _maxItemPerPage) + (_horizontalLayoutGroupGrid.spacing * _maxItemPerPage)) * maxValue;
        float sizeY = sizeOfItem.y;
        _grid.sizeDelta = new Vector2(sizeX, sizeY);

        MaxValue = maxValue;
        Debug.Log("Max Value : " + MaxValue);

        // Pages are spread evenly over the normalized 0..1 range, so the first page sits at 0 and
        // the last at 1.
        _valuePerStep = 1f / (MaxValue-1);

        // The page index follows the position, so it stays within the new page count.
        _currentValue = CheckCurrentValue();

        SetDotActive();
    }
    
    void Update()
    {
        if (_isMoving)
        {
            // _stepMove goes from 0 to 1 over _secToMoveStep seconds: with 0.25 s, a 60 fps frame
            // adds about 0.067, so a snap lasts about 15 frames.
            _stepMove += Time.deltaTime / _secToMoveStep;
            _scRect.horizontalNormalizedPosition = Mathf.Lerp(_startValue, _targetValue, _stepMove);

            if (_stepMove >= 1f)
            {
                _scRect.horizontalNormalizedPosition = _targetValue;
                _isMoving = false;
                _stepMove = 0f;

                // The page event fires when the animation ends, not when the snap starts.
                IndexPageHaveChanged(_currentValue);
            }
        }

        _stepDebug = _currentValue;
        _horzontalNmDebug = ScRect.horizontalNormalizedPosition;

        if(_waitForCheckAutoSnap)
        {
            // The snap waits until the inertial scroll drops below _valueForCheck (3000 by
            // default), so a fling is not cut off at once; the velocity is then zeroed so inertia
            // does not pull against the animation.
            if(Mathf.Abs(_scRect.velocity.x) < _valueForCheck)
            {
                _scRect.velocity = Vector2.zero;
                CheckAutoSnap();
                _waitForCheckAutoSnap = false;
            } 
        }
    }


    public virtual void OnEndDrag(PointerEventData eventData)
    {
        // With at most one page there is nothing to snap to, and the release leaves the position
        // alone.
        if(MaxValue <= 1)
        {
            return;
        }

        _waitForCheckAutoSnap = true;
    }

    [SerializeField] float _valueForCheck = 3000;


    void CheckAutoSnap()
    {
        // Floor takes the page at or to the left of the position: position 0.5 with step 1/3 gives
        // page 1.
        _currentValue = CheckCurrentValue();

        // Past either end, only the edge page is announced and no snap animation starts.
        if (ScRect.horizontalNormalizedPosition < 0f || ScRect.horizontalNormalizedPosition > 1)
        {
            IndexPageHaveChanged(ScRect.horizontalNormalizedPosition < 0 ? 0 : MaxValue - 1);

            return;
        }

        if (currentSwipe == Swipe.LEFT)
        {
            // A leftward drag advances once the view is at least _percentMoveAuto percent of a
            // step past the current page. With step 1/3 and 20 percent, page 1 moves on to page 2
            // from 0.333 + 0.067 = 0.4; below that it settles back on page 1.
            if (ScRect.horizontalNormalizedPosition >= _currentValue * _valuePerStep + _valuePerStep * (_percentMoveAuto/100f))
            {
                if (_currentValue < MaxValue - 1)
                { _currentValue += 1; }

                SetAutoMove();
            }

            else if (ScRect.horizontalNormalizedPosition < _currentValue * _valuePerStep + _valuePerStep * (_percentMoveAuto/100f))
            {
                SetAutoMove();
            }

            else
            {
                SetAutoMove();
            }
        }

        else
        {
            // A rightward drag settles on the floored page unless the view is still within
            // _percentMoveAuto percent of the next one. Dragging from page 2 (0.667) to 0.62
            // returns to page 2, since 0.62 > 0.333 + 0.8 × 0.333 ≈ 0.6; stopping at 0.55 settles
            // on page 1.
            if (ScRect.horizontalNormalizedPosition <= _currentValue * _valuePerStep + _valuePerStep * ((100-_percentMoveAuto)/100f))
            {
                SetAutoMove();
            }

            else if (ScRect.horizontalNormalizedPosition > _currentValue * _valuePerStep + _valuePerStep * ((100-_percentMoveAuto)/100f))
            {
                if (_currentValue < MaxValue - 1)
                { _currentValue += 1; }

                SetAutoMove();
            }

            else
            {
                SetAutoMove();
            }
        }

        CheckDotActive();
    }

    private void SetAutoMove()
    {
        _stepMove = 0f;
        _startValue = ScRect.horizontalNormalizedPosition;
        // The target is the exact page position; Update blends toward it from wherever the view
        // stopped.
        _targetValue = _valuePerStep * _currentValue;
        _isMoving = true;
    }

    public void IndexPageHaveChanged(int index)
    {
        OnChangeIndexPage?.Invoke(index);
    }


    public void RemoveItem(int countRemove)
    {
        Initialzed(_currentCountItems - countRemove, _currentSizeOfItem);
    }
    #endregion

    #region Private Function
    int CheckCurrentValue()
    {
        // Floors, whereas ResetScrollRect rounds: position 0.6 with step 1/3 gives page 1 here and
        // page 2 there.
        return (int)Mathf.Floor(ScRect.horizontalNormalizedPosition / _valuePerStep);
    }

    void SetDotActive()
    {
        _dotsUsingList.Clear();

        // Shows one dot per page, up to the number of dots in _dotsList, and hides the rest.
        for (int i = 0; i < _dotsList.Count; i++)
        {
            if (i < MaxValue)
            {
                _dotsList[i].gameObject.SetActive(true);
                _dotsList[i].color = _dotInactiveColor;
                _dotsUsingList.Add(_dotsList[i]);
            }

            else
            {
                _dotsList[i].gameObject.SetActive(false);
            }
        }
        
        if(_dotsUsingList.Count > 0)
        {
            _dotsUsingList[_currentValue].color = _dotActiveColor;
            _currentDotActive = _dotsUsingList[_currentValue];
        }
    }

    void CheckDotActive()
    {
        if (_currentDotActive != null)
        {
            // Only the previously lit dot is dimmed, which keeps a single lit dot as long as
            // colors change only here or in SetDotActive.
            _currentDotActive.color = _dotInactiveColor;
        }

        if(_dotsUsingList.Count > 0)
        {
            _currentDotActive = _dotsUsingList[_currentValue];
            _currentDotActive.color = _dotActiveColor;
        }
    }

    public enum Swipe
    {
        LEFT, RIGHT
    }
    float _pressX;
    Swipe currentSwipe;

    public void OnInitializePotentialDrag(PointerEventData eventData)
    {
        // The press position is kept so OnBeginDrag can compare the first drag position against
        // it.
        _pressX = eventData.position.x;
    }

    public bool needResetOnEnable;
    bool _waitForCheckAutoSnap;
    public void OnBeginDrag(PointerEventData eventData)
    {
        // A new drag cancels a snap still pending from the previous release.
        _waitForCheckAutoSnap = false;
        CheckDirectionSwipe(eventData.position.x);
    }

    void CheckDirectionSwipe(float currentX)
    {
        // The direction comes from the first drag event only; an unchanged x counts as LEFT.
        if (currentX > _pressX)
        {
            currentSwipe = Swipe.RIGHT;
            return;
        }
        else
        {
            currentSwipe = Swipe.LEFT;
            return;
        }
    }
    #endregion
}
