/*
 * Spreads a flat array of store slot data over a fixed pool of StoreRow objects: each row of
 * numPerRow items is one page, laid out horizontally rowWidth apart. SetItems stores the array,
 * returns to page zero, builds the page icons and calls RefreshRows, which gives each pooled row
 * its slice and position. Page clamps the new page, records where every row starts, measures the
 * scroll distance, queues items to slide off screen and disables colliders. Update then lerps
 * every row over animTime and, once t passes 1, refreshes without moving rows, hides items outside
 * the scroll icons and restores colliders. The scroll icons are found by name in Start and hidden
 * during animations.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class StoreDisplay : MonoBehaviour
{
    /// <summary>
    /// Pool of row objects; pooled rows are also indexed directly by page number elsewhere.
    /// </summary>
    public List<StoreRow> rows;

    StoreItemSelection.SlotInformation[] allItems;
    /// <summary>
    /// Index of the item row (page) centred on screen; PositionOfRow places it at x = 0.
    /// </summary>
    int curPage;
    float rowWidth;

    /// <summary>
    /// Half the pool size, used to centre the visible window of rows on curPage.
    /// </summary>
    int halfRows;

    float curAnimTime;
    /// <summary>
    /// Duration of one page slide, in seconds.
    /// </summary>
    float animTime = 0.75f;

    /// <summary>
    /// Direction of the current slide; row targets are offset by mLerpAmount * m_dir.
    /// </summary>
    int m_dir;
    bool animate;

    /// <summary>
    /// Each row's local x captured by Page before the slide, used as the lerp origin in Update.
    /// </summary>
    float[] startPos;
    /// <summary>
    /// Pool slot that receives the first visible row in RefreshRows.
    /// </summary>
    int startIndex;

    public PageIndicator pageIndicator;

    int numPerRow;

    public float displayHeight;

    float rowHeight;

    public bool forIphone;

    private GameObject mScrollPageLeftIcon = null;

    private GameObject mScrollPageRightIcon = null;

    private GameObject mBackButton = null;

    /// <summary>
    /// Distance one slide moves the rows, from CalculateLerpAmount.
    /// </summary>
    private float mLerpAmount;

    List<LerpAnimationInfo> mItemsToLerpOffScreen = new List<LerpAnimationInfo>();

    private bool bHasScaledScrollIcons = false;

    /// <summary>
    /// Tracks whether rows sit at the normal row spacing; CalculateLerpAmount flips it when the
    /// first or last page needs a different distance.
    /// </summary>
    private bool bIsStoreAligned = true;

    private Camera mGUICamera = null;

    /// <summary>
    /// Slides one item horizontally off screen while the rows animate, then snaps it back to its
    /// parent position on Dispose.
    /// </summary>
    class LerpAnimationInfo : IDisposable
    {
        /// <summary>
        /// Fields are filled only when the item has a MeshRenderer. The start is the midpoint of
        /// startingPos and the renderer's centre x: startingPos 2 and centre 4 give 3.
        /// </summary>
        public LerpAnimationInfo(StoreItemSelection item, float startingPos, float destination)
        {
            mRenderer = item.GetComponentInChildren<MeshRenderer>();
            if(mRenderer != null)
            {
                mLerpAmount = destination - startingPos;
                float width = mRenderer.bounds.center.x - startingPos;
                mStartingPosition = startingPos + (width / 2.0f);
                mItem = item;
            }
        }

        /// <summary>
        /// Takes the normalised animation time, not elapsed seconds, and clamps it to 0..1, so x
        /// runs linearly from the start to start plus the lerp amount.
        /// </summary>
        public void Update(float deltaTime)
        {
            if(mRenderer != null)
            {
                Vector3 position = mItem.transform.position;
                position.x = mStartingPosition + (mLerpAmount * Mathf.Clamp(deltaTime, 0.0f, 1.0f));
                mItem.transform.position = position;
            }
        }

        public void Dispose()
        {
            // Resets the whole position, not only x, so the item sits exactly on its parent.
            mItem.transform.position = mItem.transform.parent.position;
        }

        private float mStartingPosition;
        private float mLerpAmount;
        private MeshRenderer mRenderer;
        private StoreItemSelection mItem;
    }

    void Awake()
    {
        // Keeps only the instance built for the current device: tablets destroy forIphone
        // displays, other devices destroy the rest.
        if (GameManager.Instance.IsTablet)
        {
            if(forIphone)
            {
                Destroy(gameObject);
            }
        }
        else
        {
            if(!forIphone)
            {
                Destroy(gameObject);
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        // Uses the smallest item count and the largest height found among the rows. With counts 4
        // then 3 and width 2, numPerRow becomes 3 and rowWidth 6. The height loop starts at index
        // 1.
        if (rows.Count > 0)
        {
            halfRows = rows.Count / 2;

            numPerRow = rows[0].NumItemsInRow();
            rowWidth = numPerRow * rows[0].width;

            for (int i=1; i<rows.Count; ++i)
            {
                int num = rows[i].NumItemsInRow();
                if (num < numPerRow) {

                    if (numPerRow != rows[0].NumItemsInRow())
                        Debug.LogWarning ("Rows are not uniform counts, using smallest");

                    numPerRow = num;
                    rowWidth = numPerRow * rows[i].width;
                }

                float height = rows[i].height;
                if (height > rowHeight)
                {
                    if (rowHeight != rows[0].height)
                        Debug.LogWarning ("Rows are not uniform height, using largest");

                    rowHeight = height;
                }
            }
        }

        // The scroll icons must exist by these names; UpdateLerpingItemList and HideOffScreenItems
        // read their renderers.
        mScrollPageLeftIcon          = GameObject.Find("ScrollPageLeft");
        mScrollPageRightIcon         = GameObject.Find("ScrollPageRight");
        HideScrollPageIcons();
        
        GameObject guiCameraObject = GameObject.Find("GUICamera");
        mGUICamera = (guiCameraObject) ? guiCameraObject.GetComponent<Camera>() : null;

        Transform transformResult = this.transform.parent.FindChild("BackButton");
        mBackButton = (transformResult) ? transformResult.gameObject : null;
    }

    /// <summary>
    /// Ceiling division: 10 items at 4 per row give 9 / 4 + 1 = 3. An empty array gives 1, because
    /// -1 / 4 truncates to 0. A null array or a zero numPerRow gives 0.
    /// </summary>
    int NumRows()
    {
        if (allItems == null || numPerRow == 0)
            return 0;

        return (allItems.Length-1) / numPerRow + 1;
    }

    /// <summary>
    /// The window starts halfRows before curPage, but never below 0. With 4 rows and curPage 5 it
    /// covers 3 to 6.
    /// </summary>
    void VisibleRows(out int firstRow, out int lastRow)
    {
        firstRow = (curPage < halfRows) ? 0 : curPage - halfRows;
        lastRow = firstRow + rows.Count - 1;
    }

    /// <summary>
    /// Clamps the slice to 0..numPerRow. With 10 items at 4 per row, row 2 gets 2 items and row 3
    /// gets an empty array.
    /// </summary>
    StoreItemSelection.SlotInformation[] ItemsInRow(int row)
    {
        int startItem = row * numPerRow;
        int numInRow = allItems.Length - startItem;
        numInRow = (numInRow > numPerRow) ? numPerRow : numInRow;
        numInRow = (numInRow < 0) ? 0 : numInRow;

        StoreItemSelection.SlotInformation[] itemsInRow = new StoreItemSelection.SlotInformation[numInRow];
        for (int i = 0; i < numInRow; ++i)
        {
            itemsInRow[i] = allItems[i + startItem];
        }

        return itemsInRow;
    }

    /// <summary>
    /// Passing false leaves row positions untouched; Update does this after a slide, because the
    /// lerp has already placed the rows.
    /// </summary>
    void RefreshRows(bool autoAdjustRowPositions = true)
    {
        int firstRow = 0, lastRow = 0;
        VisibleRows(out firstRow, out lastRow);

        for (int i = 0; i <= lastRow - firstRow; ++i)
        {
            int roundRobin = i;
            int loc = i + firstRow;

            // Maps window slot i to a pool slot, wrapping once past the end of the pool; a
            // negative sum falls back to i.
            roundRobin = startIndex + i;

            if (roundRobin < 0)
            {
                roundRobin = i;
            }
            else if (roundRobin >= rows.Count)
            {
                roundRobin -= rows.Count;
            }

            if (autoAdjustRowPositions)
            {
                rows[roundRobin].SetXPosition(PositionOfRow(loc));

                // This block runs once per visible row. It hides items in rows 1 to NumRows, marks
                // the layout aligned and re-enables every collider.
                HidePages(1, NumRows());
                bIsStoreAligned = true;
                SetCollisionEnabledForAllStoreItems(true);

                if(mBackButton)
                {
                    mBackButton.collider.enabled = true;
                }

                // Icon scaling needs the first row's bounds, so it waits until that row holds
                // items and then happens only once.
                if(!bHasScaledScrollIcons && rows[0].Items.Count != 0)
                {
                    ScaleScrollPageIcons();
                    bHasScaledScrollIcons = true;
                }
                
            }
            rows[roundRobin].SetItems(ItemsInRow(loc));
        }

        for (int i = lastRow - firstRow + 1; i < rows.Count; ++i)
        {
            rows[i].Hide();
        }

        pageIndicator.SetCurPage(curPage);
        ShowScrollPageIcons();
    }

    /// <summary>
    /// Offset from the current page in row widths: rowWidth 6, row 3 and curPage 1 give 12.
    /// </summary>
    float PositionOfRow(int row)
    {
        return rowWidth * (row - curPage);
    }

    public bool IsAnimating()
    {
        return animate;
    }

    /// <summary>
    /// True only if a page exists in that direction; a dir of 0 always gives false.
    /// </summary>
    public bool CanPage(int dir)
    {
        if (dir > 0)
        {
            if (curPage < NumRows() - 1)
                return true;
        } else if (dir < 0)
        {
            if (curPage > 0)
                return true;
        }
        return false;
    }

    public void Page(int dir)
    {
        // Ignored during a slide or while the store panel itself animates, so startPos is not
        // overwritten mid-slide.
        if (animate || IsStorePanelAnimating())
        {
            return;
        }

        // Captured before curPage changes, even when the move is then clamped and no slide starts.
        startPos = new float[rows.Count];
        for (int i=0; i<rows.Count; i++)
        {
            startPos[i] = rows[i].transform.localPosition.x;
        }

        m_dir = dir;
        curPage += dir;

        if (curPage < 0)
        {
            curPage = 0;
        } else if (curPage > NumRows()-1)
        {
            curPage = NumRows()-1;
        } else {

            animate = true;
            curAnimTime = 0;

			// Activates the items between the old page and the end being scrolled toward, so they
			// are visible as they slide in.
			if(m_dir > 0)
			{
				ShowPages((curPage - 1), NumRows());
			}
			else
			{
				ShowPages(0, (curPage + 1));
			}
			
			HideScrollPageIcons();
			
			// Must come before UpdateLerpingItemList, which uses mLerpAmount and m_dir to predict
			// where items end up.
			mLerpAmount = CalculateLerpAmount();
			UpdateLerpingItemList();

            SetCollisionEnabledForAllStoreItems(false);
            if(mBackButton)
            {
                mBackButton.collider.enabled = false;
            }
		}

        // Recentres the pool on the new page: 4 rows and curPage 7 give (7 - 2) % 4 = 1; curPage 1
        // gives -1, clamped to 0.
        startIndex = (curPage - halfRows) % rows.Count;
        if (startIndex < 0) {
            startIndex = 0;
        }

    }

    public void Update()
    {
        if (animate)
        {
            curAnimTime += Time.deltaTime;

            // Mathf.Lerp clamps t, so the last frame lands exactly on the target before the
            // animation stops.
            float t = curAnimTime / animTime;

            for (int i = 0; i < rows.Count; i++)
            {
                // Moves every row the same distance, left for a positive direction.
                float pos = Mathf.Lerp( startPos[i], startPos[i] - (mLerpAmount * m_dir), t );
                
                rows[i].SetXPosition( pos );
            }
			
			foreach(LerpAnimationInfo livingItem in mItemsToLerpOffScreen)
			{
				livingItem.Update(t);
			}

			// HideOffScreenItems runs before StopLerpingAnimations, so items slid off screen are
			// tested at their off-screen positions and deactivated before Dispose returns them to
			// their parents.
			if(t > 1.0f)
			{
				animate = false;
                RefreshRows(false);
				HideOffScreenItems();
				StopLerpingAnimations();
			}
		}
    }
    // scroll amount from -1 to 1
    public void Scroll(float amount)
    {
    }

    public void SetItems(StoreItemSelection.SlotInformation[] items)
    {
        // A null array with numPerRow of 0 takes the else branch: rows are shown, no page icons
        // are made and no refresh happens.
        if (items == null && numPerRow != 0)
            Hide();
        else {
            Show();
            allItems = items;
            startIndex = 0;
            curPage = 0;

            pageIndicator.CreatePageIcons(NumRows());

            if (allItems != null) {
                RefreshRows();
            }
        }
    }

    /// <summary>
    /// Also cancels any slide, returning lerped items to their parents and re-enabling colliders.
    /// </summary>
    void Hide()
    {
        for (int i = 0, count = rows.Count; i < count; ++i)
        {
            rows[i].gameObject.SetActive(false);
        }

        HideScrollPageIcons();
        StopLerpingAnimations();
		animate = false;
    }

    void Show()
    {
        for (int i = 0, count = rows.Count; i < count; ++i)
        {
            rows[i].gameObject.SetActive(true);
        }
    }


    /// <summary>
    /// Draws red marks 10 units wide at the top and displayHeight below, along the object's own
    /// axes, to show the display's vertical extent.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Vector3 top = transform.position;
        Vector3 bottom = transform.position - transform.up * displayHeight;

        Debug.DrawLine(top - transform.right*5f, top + transform.right*5f, Color.red);
        Debug.DrawLine(bottom - transform.right*5f, bottom + transform.right*5f, Color.red);
    }

    /// <summary>
    /// True only when a PanelManager exists, the current panel is named "StorePanel", and the
    /// showing panel reports that it is animating.
    /// </summary>
    bool IsStorePanelAnimating()
    {
		bool bIsAnimating = false;
        if (PanelManager.Get() != null)
		{
			if(PanelManager.Get().CurrentPanelName() == "StorePanel")
			{
				Panel curPanel = PanelManager.Get().GetCurrentShowingPanel();
				bIsAnimating = (curPanel) != null && curPanel.IsAnimating() == true;
			}
		}

        return bIsAnimating;
	}

    /// <summary>
    /// Called after curPage has changed. Reaching the last page while aligned, or the first page
    /// while not aligned, uses the gap between the right edge of the items in row lastPage - 1 and
    /// row lastPage's bounds, and flips bIsStoreAligned. Every other move uses the spacing between
    /// the left edges of rows 0 and 1.
    /// </summary>
    private float CalculateLerpAmount()
    {
        float result = 0.0f;

        int firstPage = 0;
        int lastPage = NumRows() - 1;
        if((curPage == firstPage && bIsStoreAligned == false) ||
           (curPage == lastPage && bIsStoreAligned == true))
        {
            StoreRow currentStorePageLeft = rows[lastPage];
            Bounds storePageLeftBounds = (currentStorePageLeft != null) ? currentStorePageLeft.Bounds : new Bounds();

            Vector3 maxPoint = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
            Vector3 minPoint = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);

            List<StoreItemSelection> nextStorePageRight = GetItemsForPage(lastPage - 1);
            bIsStoreAligned = (curPage == firstPage) ? true : false;

            foreach (StoreItemSelection item in nextStorePageRight)
            {
                MeshRenderer renderer = item.GetComponentInChildren<MeshRenderer>();
                if(renderer != null)
                {
                    if(maxPoint.x < renderer.bounds.max.x)
                    {
                        maxPoint.x = renderer.bounds.max.x;
                    }
                    if(minPoint.x > renderer.bounds.min.x)
                    {
                        minPoint.x = renderer.bounds.min.x;
                    }
                }
            }

            result = Mathf.Abs(maxPoint.x - storePageLeftBounds.max.x);
        }
        else
        {
            StoreRow leftStorePage = rows[firstPage];
            StoreRow rightStorePage = rows[firstPage + 1];
            // Stays 0 if either row is missing.
            if(leftStorePage && rightStorePage)
            {
                result = Mathf.Abs(rightStorePage.Bounds.min.x - leftStorePage.Bounds.min.x);
            }
        }

        return result;
    }

    private void StopLerpingAnimations()
    {
        // Each Dispose snaps its item back to its parent before the list is emptied.
        foreach(LerpAnimationInfo info in mItemsToLerpOffScreen)
        {
            info.Dispose();
        }
        mItemsToLerpOffScreen.Clear();

        SetCollisionEnabledForAllStoreItems(true);
        if(mBackButton)
        {
            mBackButton.collider.enabled = true;
        }
    }

    /// <summary>
    /// Predicts each item's bounds after the slide by subtracting mLerpAmount * m_dir. It needs
    /// both scroll icons and the GUI camera.
    /// </summary>
    private void UpdateLerpingItemList()
    {
        List<StoreItemSelection> storeItems = GetItemsForPages(0, NumRows());
        Bounds rightScrollIconBounds    = mScrollPageRightIcon.GetComponent<MeshRenderer>().bounds;
        Bounds leftScrollIconBounds     = mScrollPageLeftIcon.GetComponent<MeshRenderer>().bounds;

        foreach(StoreItemSelection item in storeItems)
        {
            MeshRenderer renderer = item.GetComponentInChildren<MeshRenderer>();
            if(renderer)
            {
                Bounds itemBounds = renderer.bounds;
                // The item would still lie past the right icon. Going forward it is hidden; going
                // backward it is queued to slide just past the right screen edge.
                if((itemBounds.max.x - (mLerpAmount * m_dir)) > rightScrollIconBounds.center.x)
                {
                    if(m_dir > 0)
                    {
                        item.gameObject.SetActive(false);
                    }
                    else
                    {
                        Vector3 itemMin = itemBounds.min;
                        float offset = Mathf.Abs(mGUICamera.WorldToScreenPoint(itemMin).x);

                        // Target x is the screen width plus the item's left-edge screen x,
                        // converted back to world space with the GUI camera.
                        Vector3 position = mGUICamera.ScreenToWorldPoint(new Vector3(Screen.width + offset, itemMin.y, itemMin.z));

                        mItemsToLerpOffScreen.Add(new LerpAnimationInfo(item, itemMin.x, position.x));
                    }
                }
                
                // Mirror case on the left icon. Going backward the item is hidden; going forward
                // it slides just past the left screen edge.
                if((itemBounds.min.x - (mLerpAmount * m_dir)) < leftScrollIconBounds.center.x)
                {
                    if(m_dir < 0)
                    {
                        item.gameObject.SetActive(false);
                    }
                    else
                    {
                        Vector3 itemMax = itemBounds.max;
                        float offset = Mathf.Abs(Screen.width - mGUICamera.WorldToScreenPoint(itemMax).x);
                        
                        Vector3 position = mGUICamera.ScreenToWorldPoint(new Vector3(0.0f - offset, itemMax.y, itemMax.z));
                        
                        mItemsToLerpOffScreen.Add(new LerpAnimationInfo(item, itemMax.x, position.x));
                    }
                }
            }
        }
    }

    private void HidePage(int page)
    {
        HidePages(page, page);
    }

    /// <summary>
    /// Both bounds are inclusive pool row indices.
    /// </summary>
    private void HidePages(int firstPage, int lastPage)
    {
        List<StoreItemSelection> storeItems = GetItemsForPages(firstPage, lastPage);
        foreach (StoreItemSelection item in storeItems)
        {
            item.gameObject.SetActive(false);
        }
    }

    // Optimization so we only hide storesItems that are off camera
    private void HideOffScreenItems()
    {
        // The visible band lies between the centres of the two scroll icons; a missing renderer
        // puts that edge at 0.
        MeshRenderer scrollLeftRenderer = mScrollPageLeftIcon.GetComponent<MeshRenderer>();
        float minX = (scrollLeftRenderer) ? scrollLeftRenderer.bounds.center.x : 0.0f;

        MeshRenderer scrollRightRenderer = mScrollPageRightIcon.GetComponent<MeshRenderer>();
        float maxX = (scrollRightRenderer) ? scrollRightRenderer.bounds.center.x : 0.0f;

        List<StoreItemSelection> storeItems = GetItemsForPages(0, NumRows());
        foreach (StoreItemSelection item in storeItems)
        {
            MeshRenderer renderer = item.GetComponentInChildren<MeshRenderer>();
            if(renderer != null)
            {
                if(renderer.bounds.min.x < minX ||
                   renderer.bounds.max.x > maxX)
                {
                    item.gameObject.SetActive(false);
                }
            }
        }
    }

    private void HideScrollPageIcons()
    {
        if (mScrollPageLeftIcon)
        {
            mScrollPageLeftIcon.SetActive(false);
        }

        if (mScrollPageRightIcon)
        {
            mScrollPageRightIcon.SetActive(false);
        }
    }

    /// <summary>
    /// Both icons are scaled using the left icon's size and its gap to the first row. A gap of 2
    /// and an icon width of 1 give scale 1: the scale doubles, the left icon moves right by 0.5 and
    /// the right icon moves left by 0.5.
    /// </summary>
    private void ScaleScrollPageIcons()
    {
        MeshRenderer leftScrollPageIconRenderer = mScrollPageLeftIcon.GetComponent<MeshRenderer>();

        Bounds firstRowBounds = rows[0].Bounds;
        if (leftScrollPageIconRenderer != null)
        {
            float diff          = firstRowBounds.min.x - leftScrollPageIconRenderer.bounds.max.x;
            float scrollIconWidth = leftScrollPageIconRenderer.bounds.max.x - leftScrollPageIconRenderer.bounds.min.x;
            float scale = 0.5f * (diff / scrollIconWidth );

            for (int i = 0; i < 2; ++i)
            {
                GameObject icon = (i == 0) ? mScrollPageLeftIcon : mScrollPageRightIcon;

                if (icon != null)
                {
                    Vector3 iconScale = icon.transform.localScale;
                    
                    iconScale.x += iconScale.x*scale;
                    iconScale.y += iconScale.y*scale;
                    iconScale.z += iconScale.z*scale;
                    
                    icon.transform.localScale = iconScale;
                    
                    Vector3 iconPosition = icon.transform.position;
                    iconPosition.x += (i == 0) ? 0.5f*(scrollIconWidth*scale) : -0.5f*(scrollIconWidth*scale);
                    icon.transform.position = iconPosition;
                    
                }
            }
        }
    }

    /// <summary>
    /// Acts only while the StorePanel is open. The left icon shows when curPage &gt; 0. The right
    /// icon shows when a later page exists and pool row curPage + 1 holds items.
    /// </summary>
    private void ShowScrollPageIcons()
    {
        if(PanelManager.IsPanelOpen("StorePanel"))
        {
            StoreRow leftRow = (curPage > 0) ? rows[curPage - 1] : null;
            StoreRow rightRow = (curPage + 1 < NumRows()) ? rows[curPage + 1] : null;

            if(rightRow != null)
            {
                rightRow = (rightRow.Items == null || rightRow.Items.Count == 0) ? null : rightRow;
            }

            // Display the page scroll icons
            if(mScrollPageLeftIcon != null)
            {
                mScrollPageLeftIcon.SetActive(leftRow != null);
            }
            if(mScrollPageRightIcon != null)
            {
                mScrollPageRightIcon.SetActive(rightRow != null);
            }
        }
    }

    private void ShowPage(int page)
    {
        ShowPages(page, page);
    }

    private void ShowPages(int firstPage, int lastPage)
    {
        List<StoreItemSelection> storeItems = GetItemsForPages(firstPage, lastPage);
        foreach (StoreItemSelection item in storeItems)
        {
            item.gameObject.SetActive(true);
        }
    }

    private List<StoreItemSelection> GetItemsForPage(int page)
    {
        return GetItemsForPages(page, page);
    }

    /// <summary>
    /// Reversed bounds are swapped. Both ends are inclusive, so a call with (0, NumRows()) reads
    /// NumRows() + 1 entries of rows.
    /// </summary>
    private List<StoreItemSelection> GetItemsForPages(int firstPage, int lastPage)
    {
        List<StoreItemSelection> items = new List<StoreItemSelection>();
        if (firstPage > lastPage) // sanity
        {
            int temp = firstPage;
            firstPage = lastPage;
            lastPage = temp;
        }

        for (int i = firstPage; i <= lastPage; ++i)
        {	
            foreach (StoreItemSelection item in rows[i].Items)
            {
                items.Add(item);
            }
        }

        return items;
    }

    /// <summary>
    /// Filters on activeSelf, so an item counts even if its row is inactive.
    /// </summary>
    public List<StoreItemSelection> GetOnScreenItems()
    {
        List<StoreItemSelection> outItems = new List<StoreItemSelection>();

        List<StoreItemSelection> storeItems = GetItemsForPages(0, NumRows());
        foreach(StoreItemSelection item in storeItems)
        {
            if(item.gameObject.activeSelf)
            {
                outItems.Add(item);
            }
        }

        return outItems;
    }

    /// <summary>
    /// Toggles only the first Collider found under each item.
    /// </summary>
    private void SetCollisionEnabledForAllStoreItems(bool active)
    {
        List<StoreItemSelection> storeItems = GetItemsForPages(0, NumRows());
        foreach (StoreItemSelection item in storeItems)
        {
            Collider collider = item.GetComponentInChildren<Collider>();
            if(collider)
            {
                collider.enabled = active;
            }
        }
    }

}
