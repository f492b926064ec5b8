using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Pages a horizontal scroll view: its content moves a page width at a time, and each page it snaps to is reported.
/// </summary>
public class ScrollRectSnap : MonoBehaviour
{
    [Serializable]
    public class PageChangedEvent : UnityEvent<int>
    {
    }

    public RectTransform Content;
    public float PageWidth = 1080f;
    public float SnapDuration = 0.3f;
    public PageChangedEvent OnPageChanged = new PageChangedEvent();

    private int pageCount;
    private int currentPage;

    public void Refresh(int count)
    {
        pageCount = count;
    }

    /// <summary>
    /// Moves the content to the page (kept within the pages there are), sliding if animate is set.
    /// </summary>
    public void SnapTo(int page, bool animate)
    {
        currentPage = Mathf.Clamp(page, 0, Mathf.Max(0, pageCount - 1));
        float x = -currentPage * PageWidth;
        Content.DOKill();
        if (animate)
        {
            Content.DOAnchorPosX(x, SnapDuration);
        }
        else
        {
            Content.anchoredPosition = new Vector2(x, Content.anchoredPosition.y);
        }
        OnPageChanged.Invoke(currentPage);
    }

    public void SnapToNext()
    {
        SnapTo(currentPage + 1, true);
    }

    public void SnapToPrevious()
    {
        SnapTo(currentPage - 1, true);
    }
}
