/*
 * Singleton holding the device orientation as pitch, yaw and roll, which camera rigs read every
 * frame. Awake initializes it once: it turns off Unity's gyroscope, keeps the screen awake,
 * creates and initializes an Android Java sensor object, and schedules UpdateSensors. The Java
 * object is paused and resumed together with the application. Enable and Disable set a flag and
 * switch the screen between landscape-left and portrait.
 */
using UnityEngine;
using Framework.Utils;

public class LanderexCameraManager : SingletonComponent<LanderexCameraManager>
{
    #region Constants
    private const int 
        MiddleMouseButton = 2;
    #endregion

    #region Members
    private static AndroidJavaObject MVRinstance;

    private bool _init;
    private bool _enable;

    private Vector3
        _orientation,
        _lastMousePosition;
    #endregion

    #region Methods

    protected override void Awake()
    {
        base.Awake();

        Init();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Pause and resume are only forwarded after Init has created the Java object.
        if (_init)
        {
            if (pauseStatus)
            {
                MVRinstance.Call("pause");
            }
            else
            {
                MVRinstance.Call("resume");
            }
        }
    }
    
    public void Enable()
    {
        _enable = true;
        Screen.orientation = ScreenOrientation.LandscapeLeft;
    }

    public void Disable()
    {
        _enable = false;
        Screen.orientation = ScreenOrientation.Portrait;
    }

    private void Init()
    {
        if (!_init)
        {
            _init = true;

            Input.gyro.enabled = false;
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            _orientation = Vector3.zero;

            MVRinstance = new AndroidJavaObject("com.landerex.mvr.MVR");

            MVRinstance.Call("init");

            // Polling starts after half a second and repeats every 0.0333 s, which is about 30
            // times per second.
            InvokeRepeating("UpdateSensors", 0.5F, 0.033333333F);
        }
    }

    private void UpdateSensors()
    {
        CheckError(MVRinstance.Call<int>("update"));
        // Each poll overwrites all three axes, so the orientation is the sensor's latest absolute
        // reading and is not accumulated.
        _orientation.x = MVRinstance.Call<float>("getPitch");
        _orientation.y = MVRinstance.Call<float>("getYaw");
        _orientation.z = MVRinstance.Call<float>("getRoll");
    }

    /// <summary>
    /// Check for possible errors in MVR
    /// </summary>
    /// <param name="error"></param>
    private void CheckError(int error)
    {
        switch (error)
        {
            case 0:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Editor simulation of device rotation by clicking mouse middle button
    /// </summary>
    private void EditorUpdateSensors()
    {
        if (_enable)
        {
            // On the press frame only the position is recorded below, so the first drag delta is
            // measured from where the button went down.
            if (Input.GetMouseButtonDown(MiddleMouseButton))
            {
            }
            else if (Input.GetMouseButton(MiddleMouseButton))
            {
                // Mouse movement in pixels maps one-to-one onto degrees: dragging up 10 pixels
                // lowers pitch by 10, and dragging right 10 pixels raises yaw by 10.
                Vector3 delta = Input.mousePosition - _lastMousePosition;

                _orientation.x -= delta.y;
                _orientation.y += delta.x;
            }

            _lastMousePosition = Input.mousePosition;
        }
    }

    #endregion

    #region Properties

    public Vector3 Orientation { get { return _orientation; } }

    #endregion
}
