/*
 * A row in the DevLoginDialog that shows one saved QuickLogin, logs in with it through DoLogin,
 * and can be swiped sideways to delete it. Drags that start mostly horizontal move the inner item
 * with the pointer. Other drags are forwarded to the parent's drag handlers. On release, a swipe
 * past half the row's width slides the item off, fades the deleted image, collapses the row's
 * layout height, then destroys the row and asks LoginManager to delete the saved login; a shorter
 * swipe springs back. Populate must run first to supply the dialog, manager, login data and
 * callback.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class QuickLoginPanel : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    [SerializeField]
    private Text header;

    [SerializeField]
    private Text subheader;

    [SerializeField]
    private GameObject item;

    [SerializeField]
    private Image deletedImage;

    [SerializeField]
    private LayoutElement layoutElement;

    /// <summary>
    /// Minimum horizontal size of the first drag delta, in canvas reference units, for a drag to
    /// count as a swipe. The comparison is strictly greater than.
    /// </summary>
    public int horizontalThreshold = 5;

    private CanvasScaler scaler;
    public QuickLogin QuickLogin;
    public LoginManager LoginManager;
    private DevLoginDialog LoginDialog;
    private bool isHorizontalDrag;
    private Vector2 originalPosition;
    private System.Action<LoginResult> loginCallBack;

    public void Populate(DevLoginDialog loginDialog, LoginManager loginManager, QuickLogin quickLogin, System.Action<LoginResult> loginCallBack)
    {
        LoginDialog = loginDialog;
        this.QuickLogin = quickLogin;
        this.LoginManager = loginManager;
        this.loginCallBack = loginCallBack;
        header.text = quickLogin.GetDescription();
        subheader.text = quickLogin.GetSubDescription();
        gameObject.SetActive(true);
        // Cached for scaleX. It is null when no CanvasScaler sits above this object, and then no
        // scaling is applied.
        scaler = GetComponentInParent<CanvasScaler>();
    }

    public void DoLogin()
    {
        if (LoginManager != null)
        {
            // With no LoginManager the dialog still closes, but no login is attempted.
            LoginManager.UsernameLogin(QuickLogin, loginCallBack);
        }
        LoginDialog.Close();
    }

    public float scaleX()
    {
        // Converts screen pixels to canvas reference units. A 1080-wide reference on a
        // 2160-pixel-wide screen gives 0.5, so a 10-pixel delta moves the item 5 units.
        return (scaler == null) ? 1f : scaler.referenceResolution.x / Screen.width;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!isHorizontalDrag)
        {
            // Non-swipe drags go to the parent hierarchy, so the item stays where it is.
            ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.dragHandler);
            return;
        }

        item.transform.localPosition = new Vector2(item.transform.localPosition.x + eventData.delta.x * scaleX(), item.transform.localPosition.y);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Direction is decided once, from the first delta only. With threshold 5 and scale 1, a
        // first delta of x=6 starts a swipe, while x=3 hands the whole drag to the parent.
        if (System.Math.Abs(eventData.delta.x * scaleX()) > horizontalThreshold)
        {
            isHorizontalDrag = true;
            // The rest position uses x 0 at the current height rather than the item's starting x,
            // so a spring-back always recenters it.
            originalPosition = new Vector2(0, item.transform.localPosition.y);
        }
        else
        {
            isHorizontalDrag = false;
            ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.beginDragHandler);
        }
        Debug.Log("start " + isHorizontalDrag);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        Debug.Log("end " + isHorizontalDrag);
        if (isHorizontalDrag)
        {
            Spring();
        }
        else
        {
            ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.endDragHandler);
        }
    }

    IEnumerator Delete()
    {
        DOTween.ToAlpha(() => deletedImage.color, x => deletedImage.color = x, 0f, 2f).SetEase(Ease.InQuart);
        // Waits out the two-second fade before collapsing the row.
        yield return new WaitForSeconds(2f);
        float duration = 0.3f;
        DOTween.To(() => layoutElement.preferredHeight, x => layoutElement.preferredHeight = x, 0.00f, duration).SetEase(Ease.InOutCubic);
        // Destruction and DeleteLogin run only when the minHeight tween completes. The row is
        // detached first so the parent layout stops counting it before the deferred Destroy takes
        // effect.
        DOTween.To(() => layoutElement.minHeight, x => layoutElement.minHeight = x, 0.00f, duration).SetEase(Ease.InOutCubic).OnComplete(delegate ()
        {
            transform.SetParent(null);
            Destroy(gameObject);
            LoginManager.DeleteLogin(QuickLogin);
        });
    }

    private void Spring()
    {
        RectTransform rect = GetComponent<RectTransform>();
        float halfWidth = rect.rect.width / 2;
        // Past half the width the row is deleted. On a 200-wide row, an item at -130 slides to
        // -200 and is deleted, while one at -80 tweens back to originalPosition.
        if (System.Math.Abs(item.transform.localPosition.x) > halfWidth)
        {
            float endPos = rect.rect.width;
            if (item.transform.localPosition.x < 0)
            {
                endPos = endPos * -1;
            }
            DOTween.To(() => (Vector2)item.transform.localPosition, x => item.transform.localPosition = x, new Vector2(endPos, originalPosition.y), 0.1f).SetEase(Ease.InOutCubic).OnComplete(delegate ()
            {
                StartCoroutine(Delete());
            });
        }
        else
        {
            DOTween.To(() => (Vector2)item.transform.localPosition, x => item.transform.localPosition = x, originalPosition, 0.1f).SetEase(Ease.InOutCubic);
        }
    }
}
