/*
 * Turns raw input into left, right and two-finger events for subscribers, and casts rays along
 * this object's forward direction. Each Update runs the touch path. A touch that begins or ends
 * fires the left or right event, depending on which half of the screen it is on. Two simultaneous
 * touches fire the double-tap event once, until fewer than two remain. A mouse path maps the left
 * and right buttons the same way, and Layer_Landerex computes the mask bit for the named input
 * layer on first use and caches it.
 */
using UnityEngine;
using Framework.Utils;

public class LanderexInputManager : MonoBehaviour
{
    public delegate void OnLeftInputDelegate(bool isDown);
    public delegate void OnRightInputDelegate(bool isDown);
    public delegate void OnDoubleTapInputDelegate();

    #region Variables
    private Transform
        _transform;
    #endregion

    #region Constants
    private const int
        LeftMouseButton = 0,
        RightMouseButton = 1;
    #endregion // Constants

    #region Data Members

    public OnLeftInputDelegate OnLeftInputEvent;
    public OnRightInputDelegate OnRightInputEvent;
    public OnDoubleTapInputDelegate OnDoubleTapInputEvent;

    private bool _doubleTap = false;
    private int _layerLanderex = -1;

    public int Layer_Landerex
    {
        get
        {
            if (_layerLanderex == -1)
            {
                // Turns the layer index into a mask bit for Physics.Raycast; for example, layer 8
                // gives 256.
                _layerLanderex = (1 << LayerMask.NameToLayer("LanderexInput"));
            }
            return _layerLanderex;
        }
    }
    #endregion // Data Members

    #region Methods
    /// <summary>
    /// Casts a ray of unlimited length along the object's forward axis against the given mask.
    /// Returns the transform of the collider that was hit, or null when nothing is hit.
    /// </summary>
    public Transform LaunchRaycast(int layer)
    {
        RaycastHit hit;

        if (Physics.Raycast(_transform.position, _transform.forward, out hit, float.PositiveInfinity, layer) && hit.collider != null)
        {
            return hit.collider.transform;
        }
        else
        {
            return default(Transform);
        }
    }
    #endregion

    #region Unity Methods

    void Awake()
    {
        // Caches instance reference
        _transform = transform;
    }

    void Update()
    {
        CheckInput();
    }

    #endregion Unity Methods

    #region Input Methods

    private void CheckInput()
    {
        DeviceCheckInput();
    }

    private void EditorCheckInput()
    {
        if (Input.GetMouseButtonDown(LeftMouseButton) && OnLeftInputEvent != null)
        {
            OnLeftInputEvent(true);
        }
        else if (Input.GetMouseButtonUp(LeftMouseButton) && OnLeftInputEvent != null)
        {
            OnLeftInputEvent(false);
        }

        if (Input.GetMouseButtonDown(RightMouseButton) && OnRightInputEvent != null)
        {
            OnRightInputEvent(true);
        }
        else if (Input.GetMouseButtonUp(RightMouseButton) && OnRightInputEvent != null)
        {
            OnRightInputEvent(false);
        }

        // Holding both buttons fires the double tap once; releasing either button re-arms it.
        if (_doubleTap)
        {
            if (Input.GetMouseButtonUp(RightMouseButton) || Input.GetMouseButtonUp(LeftMouseButton))
            {
                _doubleTap = false;
            }
        }
        else
        {
            if (Input.GetMouseButton(RightMouseButton) && Input.GetMouseButton(LeftMouseButton))
            {
                _doubleTap = true;

                if (OnDoubleTapInputEvent != null) OnDoubleTapInputEvent();
            }
        }
    }

    private void DeviceCheckInput()
    {
        // Each touch is handled by its own phase, so several fingers in one frame can each fire a
        // press or a release.
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);

            switch (touch.phase)
            {
                case TouchPhase.Began:
                    LaunchPressInput(touch, true);
                    break;
                case TouchPhase.Ended:
                case TouchPhase.Canceled:
                    LaunchPressInput(touch, false);
                    break;
            }
        }

        // The flag makes the double tap fire once per two-finger contact, and it re-arms only when
        // fewer than two touches remain. Three touches neither fire it nor reset it.
        if (_doubleTap)
        {
            if (Input.touchCount < 2)
            {
                _doubleTap = false;
            }
        }
        else
        {
            if (Input.touchCount == 2)
            {
                _doubleTap = true;

                if (OnDoubleTapInputEvent != null) OnDoubleTapInputEvent();
            }
        }
    }

    private void LaunchPressInput(Touch touch, bool isDown)
    {
        // Splits the screen at half its width: on a 1920-pixel-wide screen, a touch at x 900 goes
        // left and a touch at x 960 goes right.
        float screenWidthMarker = Screen.width / 2F;

        if (touch.position.x < screenWidthMarker)
        {
            if (OnLeftInputEvent != null) OnLeftInputEvent(isDown);
        }
        else
        {
            if (OnRightInputEvent != null) OnRightInputEvent(isDown);
        }
    }

    #endregion
}
