using System.Collections.Generic;
using Framework.GUI;
using UnityEngine;

[RequireComponent(typeof(UIGrid))]
public class UIMultiPageGrid : MonoBehaviour
{
    public delegate void OnRefreshItemDelegate(GameObject gridItem, int itemIdx);
    public event OnRefreshItemDelegate OnRefreshItemEvent;
    
    /// <summary>
    /// Must be above 0, as TotalPages divides by it. Awake creates this many children; changing it
    /// later moves the page math away from the children, skipping items when raised and repeating
    /// them when lowered.
    /// </summary>
    public int        ItemsPerPage    = 4;   // Set to number of items per page.
    public GameObject GridItemPrefab  = null;
    
    public List<GameObject> GridItems;

    [SerializeField]
    private UISprite _btnPrev = null;
    [SerializeField]
    private UISprite _btnNext = null;

    private UIGrid _uiGrid = null;
    private int _currentPage = 0;
    private int _totalItems = 0;
    
    private bool _resetScrollPosition = false;

    public UIGrid Grid
    {
        get { return _uiGrid; }
    }

    public int TotalItems
    {
        get
        {
            return _totalItems;
        }
        // Negative counts become 0. The current page is kept, so if it now lies past the last
        // page, every child is hidden and only the previous button shows until CurrentPage is set.
        set
        {
            // Update _totalItems and populate grid.
            _totalItems = Mathf.Max(0, value);
            RefreshGrid();
        }
    }

    public int TotalPages
    {
        // Pages round up: 9 items at 4 per page gives (8 / 4) + 1 = 3 pages, and 0 items gives 0
        // pages.
        get { return TotalItems > 0 ? ((TotalItems - 1) / ItemsPerPage) + 1 : 0; }
    }

    public int CurrentPage
    {
        get
        {
            return _currentPage;
        }
        // Clamped to the last page, or to 0 when there are no items. Setting it always refreshes,
        // even to the same page.
        set
        {
            // Change current page and refresh grid.
            _currentPage = Mathf.Clamp(value, 0, Mathf.Max(0, TotalPages - 1));
            RefreshGrid();
        }
    }

    public void NavigateNext()
    {
        // Increment page (wrap around to first page if attempt to navigate forwards beyond final page).
        CurrentPage = (TotalPages > 0 ? (_currentPage + 1) % TotalPages : 0);
    }

    /// <summary>
    /// TotalPages is added before subtracting because C# % keeps the sign of a negative left
    /// operand: from page 0 of 3, (0 + 3 - 1) % 3 = 2.
    /// </summary>
    public void NavigatePrev()
    {
        // Decrement page (wrap around to last page if attempt to navigate backwards beyond first page).
        CurrentPage = (TotalPages > 0 ? (_currentPage + TotalPages - 1) % TotalPages : 0);
    }

    void Awake()
    {
        _uiGrid = GetComponent<UIGrid>();

        GridItems = new List<GameObject>(ItemsPerPage);
        
        if (_btnPrev != null)
        {
            _btnPrev.transform.name = "_" + _btnPrev.transform.name;
            ControlInput controlBtnPrev = _btnPrev.GetComponent<ControlInput>();
            if (controlBtnPrev != null)
            {
                controlBtnPrev.OnClickEvent -= OnNavigatePrev;
                controlBtnPrev.OnClickEvent += OnNavigatePrev;
            }
        }

        if (_btnNext != null)
        {
            _btnNext.transform.name = "Z" + _btnNext.transform.name;
            ControlInput controlBtnNext = _btnNext.GetComponent<ControlInput>();
            if (controlBtnNext != null)
            {
                controlBtnNext.OnClickEvent -= OnNavigateNext;
                controlBtnNext.OnClickEvent += OnNavigateNext;
            }
        }

        // Remove any existing UIMultiPageGrid children from Prefab.
        foreach (Transform child in transform)
        {
            // The navigation buttons are kept and every other child is destroyed. Destroy takes
            // effect at the end of the frame, so the loop still visits every child, and the items
            // instantiated below are never part of it.
            if (child != (_btnPrev != null ? _btnPrev.transform : null))
            {
                if (child != (_btnNext != null ? _btnNext.transform : null))
                {
                    Destroy(child.gameObject);
                }
            }
        }

        // Instantiate grid items (don't set any data on these)
        for (int itemIdx = 0; itemIdx < ItemsPerPage; itemIdx++)
        {
            // GridItemPrefab must be set before Awake. Setting the parent keeps the world
            // transform, so the local scale is reset to 1 afterwards to undo the parent's scale.
            GameObject gridItem = Instantiate(GridItemPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            gridItem.transform.parent = transform;
            gridItem.transform.localScale = new Vector3(1, 1, 1);
            GridItems.Add(gridItem);
        }
    }
	
	void Update()
    {
        // Now we can grab hold of the parent UIScrollView and reset it once it's grid is updated.
        if (_resetScrollPosition)
        {
            _resetScrollPosition = false;
            UIScrollView parentScrollView = transform.parent != null ? transform.parent.GetComponent<UIScrollView>() : null;
            if (parentScrollView != null)
                parentScrollView.ResetPosition();
        }
	}

    void OnNavigateNext(GameObject go)
    {
        NavigateNext();
    }

    void OnNavigatePrev(GameObject go)
    {
        NavigatePrev();
    }

    void RefreshGrid()
    {
        int itemIdx = 0;
        // The scroll view is reset now and again on the next Update, after the grid has
        // repositioned.
        UIScrollView parentScrollView = transform.parent != null ? transform.parent.GetComponent<UIScrollView>() : null;
        if (parentScrollView != null)
            parentScrollView.ResetPosition();

        // Prev shows past page 0 and Next before the last page; with no pages both are hidden.
        if (_btnPrev != null) _btnPrev.transform.gameObject.SetActive(_currentPage > 0);
        if (_btnNext != null) _btnNext.transform.gameObject.SetActive(_currentPage < TotalPages - 1);

        // Iterate through grid items, activating or deactivating each and refreshing the items that correspond to the current page.
        foreach (GameObject gridItem in GridItems)
        {
            // Page 2 with 4 per page makes child 1 show item 9.
            int currentItemIdx = (_currentPage * ItemsPerPage) + itemIdx;

            if (currentItemIdx >= TotalItems)
            {
                // No item to populate this grid item. Deactivate.
                gridItem.SetActive(false);
                Vector3 inactivePos = gridItem.transform.localPosition;
                inactivePos.y       = 1200;
                gridItem.transform.localPosition = inactivePos;
            }
            else
            {
                // This grid item has an item, activate grid item and call OnRefreshItemEvent.
                gridItem.SetActive(true);

                // Without a subscriber, shown children keep whatever they displayed before.
                if (OnRefreshItemEvent != null)
                    OnRefreshItemEvent(gridItem, currentItemIdx);
            }

            ++itemIdx;
        }

        // Ensure that refresh isn't done until next frame (ensures UI elements update correctly)
        _uiGrid.gameObject.SetActive(true);
        _uiGrid.repositionNow = true;

        _uiGrid.Reposition();

        // Flag that scroll position should be reset on next update.
        _resetScrollPosition = true;
    }
}
