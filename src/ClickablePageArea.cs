/*
 * A rectangular page area that passes clicks, hovers and exits on as events carrying its metadata
 * string, and tints itself while hovered. Start attaches a MouseEventSystem and turns on
 * mouse-move capture so OVER and EXIT events arrive. InitArea creates the renderer that
 * ShowOverlay writes to, so it must run before any hover.
 */
using System;
using UnityEngine;
using EduUtils.Events;

public class ClickablePageArea : MonoBehaviour
{
    [SerializeField][ReadOnly] private string _metadata;

    public string Metadata { get { return _metadata; } private set { _metadata = value; } }

    /// <summary>
    /// When false, none of the three events fire and the overlay does not change.
    /// </summary>
    public bool CaptureEvents = true;
    public event Action<string> OnAreaClick;
    public event Action<string> OnAreaOver;
    public event Action OnAreaExit;

    #region overlay
    SpriteRenderer _areaRenderer;
    /// <summary>
    /// Used as a colour: grey at 25% alpha.
    /// </summary>
    Vector4 _overlayColorVector = new Vector4(0.25f, 0.25f, 0.25f, 0.25f);
    #endregion

    public void Start()
    {
        gameObject.AddComponent<MouseEventSystem>().MouseEvent += OnBookAreaClick;
        MouseEventProccessor.Instance.captureMouseMouveEvents = true;
    }

    public void InitArea(Rect rect, string metadata)
    {
        Metadata = metadata;
        transform.position = rect.center;

        // Create overlay
        const string s_sortingLayerName = "layer5";
        // Scaling by 100 matches Sprite.Create's default of 100 pixels per unit. A 2 by 1 rect
        // gives a 200 by 100 pixel sprite, which is again 2 by 1 units.
        Sprite rectSprite = Sprite.Create(Resources.Load<Texture2D>("Draw/rect"), new Rect(0, 0, rect.width * 100, rect.height * 100), new Vector2(0.5f, 0.5f));
        _areaRenderer = gameObject.AddComponent<SpriteRenderer>();
        _areaRenderer.sprite = rectSprite;
        _areaRenderer.sortingLayerName = s_sortingLayerName;
        // A zero colour is fully transparent, so the area stays invisible until hovered.
        _areaRenderer.color = Vector4.zero;

        BoxCollider2D collider = gameObject.AddComponent<BoxCollider2D>();
        // The collider takes the sprite's bounds, so the clickable region matches the drawn
        // rectangle.
        Vector3 spriteSize = _areaRenderer.bounds.size;
        collider.size = spriteSize;
    }

    private void OnBookAreaClick(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK_RELEASED && CaptureEvents)
        {
            OnAreaClick?.Invoke(Metadata);
        }

        if (type == MouseEventType.OVER && CaptureEvents)
        {
            OnAreaOver?.Invoke(Metadata);
            ShowOverlay(true);
        }
        else if (type == MouseEventType.EXIT && CaptureEvents)
        {
            OnAreaExit?.Invoke();
            ShowOverlay(false);
        }
    }

    public void ShowOverlay(bool show)
    {
        _areaRenderer.color = show ? _overlayColorVector : Vector4.zero;
    }
}
