/*
 * Turns press and drag messages on this object's collider into three callbacks. Each callback
 * receives a copy of one TouchInputInfo holding the drag start, the latest touch position and the
 * last delta. A press begins a drag, drag messages update it only while pressed, and a release or
 * a disabled collider ends it.
 */
using UnityEngine;

[RequireComponent( typeof( Collider ) )]
public class InputShootController : MonoBehaviour
{
    public struct TouchInputInfo
    {
        public Vector2 _v2Position;
        public Vector2 _v2DragStart;
        public Vector2 _v2Delta;

        public TouchInputInfo(Vector2 v2Position, Vector2 v2Start, Vector2 v2Delta)
        {
            _v2Position = v2Position;
            _v2DragStart = v2Start;
            _v2Delta = v2Delta;
        }
    }

    public delegate void OnShotDragStartDelegate(InputShootController.TouchInputInfo info);
    public OnShotDragStartDelegate OnShotDragStart { get; set; }

    public delegate void OnShotDragDelegate(InputShootController.TouchInputInfo info);
    public OnShotDragDelegate OnShotDrag { get; set; }

    public delegate void OnShotDragReleaseDelegate(InputShootController.TouchInputInfo info);
    public OnShotDragReleaseDelegate OnShotDragRelease { get; set; }

    InputShootController.TouchInputInfo _inputInfo;
    bool _bIsInDragMode;

    void Start()
    {
        _inputInfo = new InputShootController.TouchInputInfo(); ;
        _bIsInDragMode = false;
    }

    void Update()
    {
        // Disabling the collider mid-drag still ends the drag: listeners get one release carrying
        // the last known info.
        if (!this.collider.enabled && _bIsInDragMode)
        {
            if (OnShotDragRelease != null) OnShotDragRelease(_inputInfo);
            _bIsInDragMode = false;
        }
    }

    void OnPress(bool isDown)
    {
        _bIsInDragMode = isDown;
        if (isDown)
        {
            _inputInfo._v2DragStart = UICamera.lastTouchPosition;
            _inputInfo._v2Position = UICamera.lastTouchPosition;
            _inputInfo._v2Delta = Vector2.zero;
            if (OnShotDragStart != null) OnShotDragStart(_inputInfo);
        }
        else
        {
            if (OnShotDragRelease != null) OnShotDragRelease(_inputInfo);
        }
    }

    void OnDrag(Vector2 v2Delta)
    {
        if (_bIsInDragMode)
        {
            _inputInfo._v2Position = UICamera.lastTouchPosition;
            // _v2Delta holds only this step's movement; the total movement is _v2Position minus
            // _v2DragStart.
            _inputInfo._v2Delta = v2Delta;
            if (OnShotDrag != null) OnShotDrag(_inputInfo);
        }
    }

    public bool IsPressed()
    {
        return _bIsInDragMode;
    }
}
