/*
 * Shows a long list in a ScrollRect with a small pool of prefab instances. The content is sized
 * for every item, and a Spacer LayoutElement at the start of the content grows by one slot size
 * per item scrolled past. The pool is rotated one element at a time as the position moves.
 * Initialize hooks ScrollMoved to the ScrollRect's value changes and builds the pool through
 * UpdateElements, RefreshElements and InitializeElements, which calls ScrollMoved in turn.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.Assertions;
using WelbeVel.UI;

/// <summary>
/// UIScroll uses a scroll system with user defined slot sizes, this system can be used in any way imagineable!
/// 
/// THIS SCRIPT IS TESTED WITH A SCROLLRECT OBJECT THAT IS SCALED TO fit its tightly fitting screen!!
/// </summary>

[RequireComponent(typeof(ScrollRect))]
public class UIScroll : MonoBehaviour
{
    [SerializeField]
    public List<GameObject> scrollItemList = new List<GameObject>();
    public List<GameObject> _scrollItemList { get { return scrollItemList; } set { scrollItemList = value; } }
    //sets the minimal required sizes for the object to be when the scroll box is empty.
    public float ScrollSlotSize = -1;
    public float ScrollKeySize = -1;
    /// <summary>
    /// UpdateElements pads the item list with null entries up to this count, so the list is never
    /// shorter than it.
    /// </summary>
    public int minimumSlots = 3;

    /// <summary>
    /// Counts scrollItemList, which the _scrollItemList setter replaces with the list it is given.
    /// </summary>
    protected int _itemCount { get { return _scrollItemList.Count; } }

    private List<GameObject> _activeElements = new List<GameObject>();
    public List<GameObject> ActiveElements
    {
        get { return _activeElements; }
    }
    public bool PlayerCanSwitchScrollKeys = false;
    public bool PlayerCanRelocateScrollKeys = false;
    public GameObject ElementPrefab;
    public UIDraggable KeyDrag;
    public UIDroppable SlotDrag;
    public Transform KeyParent;
    private int _lastCulledAbove = -1;
    /// <summary>
    /// -1 marks that Init has not measured the viewport yet; it is measured once and not recomputed
    /// if the ScrollRect is later resized.
    /// </summary>
    protected int numSlotsVisibleInScrollArea = -1;

    ScrollRect sr;
    protected ScrollRect _scrollRect
    {
        get
        {
            if (sr == null)
            {
                Initialize();
            }
            return sr;
        }
        set
        {
            sr = value;
        }
    }

    LayoutElement _spacer;

    private float normalizedScroll = 1;
    private bool initialized;

    public bool InitialSlide = true;
    public int SlideSlotAmount = 5;
    float scrollAreaSize;
    int requiredSlotsInList;

    IEnumerator movingScroll;

    public virtual void OnEnable()
    {
        Initialize();
        if (InitialSlide)
        {
            float test = 0;
            // The slide target leaves the last SlideSlotAmount items for the slide, e.g. 20 items
            // with SlideSlotAmount 5 give (20 - 5) / 20 = 0.75; with 5 or fewer items it stays 0.
            if (_itemCount > SlideSlotAmount)
            {
                test = _itemCount - SlideSlotAmount;
                test = test / _itemCount;
            }
            // CompletedAutomaticMove, passed here, clears InitialSlide, so later enables restore
            // the saved normalizedScroll instead of sliding again.
            movingScroll = _scrollRect.ScrollTo(1, 1, test, CompletedAutomaticMove);
            StartCoroutine(movingScroll);
        }
        else
        {
            _scrollRect.ScrollTo(normalizedScroll);
        }
    }
    protected virtual void OnDisable()
    {
        // Saves the position on the axis the ScrollRect scrolls on; clearing initialized lets the
        // next OnEnable run Initialize again, re-adding the listener removed here.
        normalizedScroll = _scrollRect.vertical ? _scrollRect.verticalNormalizedPosition : _scrollRect.horizontalNormalizedPosition;
        _scrollRect.onValueChanged.RemoveListener(ScrollMoved);
        initialized = false;
    }
    public void CompletedAutomaticMove()
    {
        InitialSlide = false;
    }
    public void StopMovement()
    {
        _scrollRect.velocity = Vector2.zero;
    }
    public void StopAutomaticMovement()
    {
        if (movingScroll != null)
        {
            StopCoroutine(movingScroll);
        }
    }
    public virtual void Initialize()
    {
        if (initialized)
        {
            return;
        }
        // Assigned first because the later steps read _scrollRect, whose getter would otherwise
        // call back into Initialize.
        _scrollRect = GetComponent<ScrollRect>();
        if (_spacer == null)
        {
            _spacer = SpawnSpacer();
        }
        _scrollRect.onValueChanged.AddListener(ScrollMoved);
        UpdateElements(_scrollItemList);
        initialized = true;
    }
    public void UpdateElements(List<GameObject> newList)
    {
        // Keeps the caller's list itself and appends nulls to it, e.g. one item with minimumSlots
        // 3 gains two null entries and _itemCount becomes 3.
        _scrollItemList = newList;
        if (newList.Count < minimumSlots)
        {
            int count = minimumSlots - newList.Count;
            for (int i = 0; i < count; i++)
            {
                newList.Add(null);
            }
        }
        RefreshElements();
    }

    private void Init()
    {
        scrollAreaSize = _scrollRect.vertical ? ((RectTransform)_scrollRect.transform).rect.height : ((RectTransform)_scrollRect.transform).rect.width;
        // Counts slots that can be partly visible at once, e.g. a viewport 500 high with slots of
        // 120 gives ceil(4.17) = 5, and one extra slot is pooled for the item entering view.
        numSlotsVisibleInScrollArea = Mathf.CeilToInt(scrollAreaSize / ScrollSlotSize);
        requiredSlotsInList = numSlotsVisibleInScrollArea + 1;
    }
    public virtual void ScrollMoved(Vector2 delta)
    {
        // Content length covers every item, e.g. 20 items of 120 give 2400, so the scrollbar
        // reflects the whole list.
        AdjustContentSize(ScrollSlotSize * _itemCount);

        if (numSlotsVisibleInScrollArea == -1)
        {
            Init();
        }

        //Culled existing items above the box
        int itemsCulledAbove = Mathf.Clamp(Mathf.FloorToInt(GetScrollRectNormalizedPosition() * (_itemCount - numSlotsVisibleInScrollArea)), 0, Mathf.Clamp(_itemCount - (numSlotsVisibleInScrollArea + 1), 0, Int32.MaxValue));

        // Items scrolled past are clamped to between 0 and count minus visible minus 1: with 20
        // items, 5 visible and position 0.5, floor(0.5 * 15) = 7, while at position 1 the 15 is
        // held to 14; the spacer then takes 7 slot sizes.
        AdjustSpacer(itemsCulledAbove * ScrollSlotSize);
        
        //check to see if we need to update
        bool _numItemsNotEqualToRequiredAmount = _activeElements.Count != requiredSlotsInList;
        bool _correctCulledValue = _lastCulledAbove == itemsCulledAbove;
        bool isDirty = _numItemsNotEqualToRequiredAmount || !_correctCulledValue;
        if (isDirty)
        {

            //Clamp the change in the culled items so that the scrolling doesn't jump too much
            int deltaCulled = itemsCulledAbove - _lastCulledAbove;
            // RepurposeSlot moves one slot per call, so a jump from 3 to 7 is taken as 3 to 4; not
            // applied on the first pass, nor when the slots are built anew.
            if (Mathf.Abs(deltaCulled) > 1 && _lastCulledAbove != -1 && !_numItemsNotEqualToRequiredAmount)
            {
                itemsCulledAbove = _lastCulledAbove + (int)Mathf.Sign(deltaCulled);
            }

            // A pool of the wrong size is destroyed and rebuilt at the current offset, and
            // InitializeElements then calls ScrollMoved again.
            if (_activeElements.Count != requiredSlotsInList)
            {
                InitializeElements(requiredSlotsInList, itemsCulledAbove, true);
            }
            else
            {
                var repurposeMethod = itemsCulledAbove > _lastCulledAbove ? RepurposeMethod.TopGoesToBottom : RepurposeMethod.BottomGoesToTop;
                RepurposeSlot(repurposeMethod, itemsCulledAbove);
            }
        }

        // Stored after the one-step clamp, so a larger jump is closed one slot per later call
        // while the computed offset still differs.
        _lastCulledAbove = itemsCulledAbove;

    }

    /// <summary>
    /// used in the initialization of the object, used to refresh everything within the script!
    /// </summary>
    public void RefreshElements()
    {
        if (numSlotsVisibleInScrollArea == -1)
        {
            Init();
        }
        int itemsCulledAbove = Mathf.Clamp(Mathf.FloorToInt(GetScrollRectNormalizedPosition() * (_itemCount - numSlotsVisibleInScrollArea)), 0, Mathf.Clamp(_itemCount - (numSlotsVisibleInScrollArea + 1), 0, Int32.MaxValue));

        // Unlike Init, this caps the pool at the item count, e.g. 3 items with 5 visible need only
        // 3 elements; refresh is false, so existing elements are kept and only missing ones are
        // added.
        requiredSlotsInList = Mathf.Min(numSlotsVisibleInScrollArea + 1, _itemCount);
        InitializeElements(requiredSlotsInList, itemsCulledAbove, false);
    }

    void AdjustContentSize(float size)
    {
        Vector2 sizeDelta = _scrollRect.content.sizeDelta;
        if (_scrollRect.vertical)
        {
            sizeDelta.y = size;
        }
        else
        {
            sizeDelta.x = size;
        }
        _scrollRect.content.sizeDelta = sizeDelta;
    }

    void AdjustSpacer(float size)
    {
        if (_scrollRect.vertical)
        {
            _spacer.minHeight = size;
        }
        else
        {
            _spacer.minWidth = size;
        }
    }

    float GetScrollRectNormalizedPosition()
    {
        // Unity puts a vertical list's top at 1, so the value is flipped to make 0 the start on
        // both axes.
        return Mathf.Clamp01(_scrollRect.vertical ? (1 - _scrollRect.verticalNormalizedPosition) : _scrollRect.horizontalNormalizedPosition);
    }

    LayoutElement SpawnSpacer()
    {
        LayoutElement le = new GameObject("Spacer").AddComponent<LayoutElement>();
        if (_scrollRect.vertical)
        {
            le.minHeight = 100;
        }
        else
        {
            le.minWidth = 100;
        }
        le.transform.SetParent(_scrollRect.content.transform, false);
        return le;
    }

    protected void InitializeElements(int requiredSlotsInList, int itemsCulledAbove, bool refresh = false)
    {
        if (_activeElements.Count != requiredSlotsInList)
        {
            if (refresh)
            {
                for (int i = 0; i < _activeElements.Count; i++)
                {
                    Destroy(_activeElements[i].gameObject);
                }
                _activeElements.Clear();
            }
            // Adds elements from the current count until the pool reaches the required size or
            // runs out of items after the offset, e.g. 6 required at offset 14 of 20 creates 6.
            for (int i = _activeElements.Count; i < requiredSlotsInList && (i + itemsCulledAbove) < _itemCount; i++)
            {
                if (i >= _activeElements.Count)
                {
                    GameObject _tempgameObject = Instantiate(ElementPrefab, _scrollRect.content);
                    _activeElements.Add(_tempgameObject);
                }
            }
        }

        ScrollMoved(Vector2.zero);
    }

    enum RepurposeMethod
    {
        TopGoesToBottom, BottomGoesToTop
    }

    void RepurposeSlot(RepurposeMethod repurposeMethod, int itemsCulledAbove)
    {
        GameObject gameObject = null;
        switch (repurposeMethod)
        {
            case (RepurposeMethod.TopGoesToBottom):
                gameObject = _activeElements[0];
                _activeElements.RemoveAt(0);
                _activeElements.Add(gameObject);
                // Placed just after the element now before it, e.g. pool A to F becomes B to F
                // then A, with A after F in the hierarchy.
                gameObject.transform.SetSiblingIndex(_activeElements[_activeElements.Count - 2].transform.GetSiblingIndex() + 1);
                break;
            case (RepurposeMethod.BottomGoesToTop):
                gameObject = _activeElements[_activeElements.Count - 1];
                _activeElements.RemoveAt(_activeElements.Count - 1);
                _activeElements.Insert(0, gameObject);
                // Takes the sibling index of the old first element, which shifts that element and
                // the ones after it back by one.
                gameObject.transform.SetSiblingIndex(_activeElements[1].transform.GetSiblingIndex());
                break;
        }
    }
}
