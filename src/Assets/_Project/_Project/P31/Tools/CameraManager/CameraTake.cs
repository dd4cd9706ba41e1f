/*
 * Plays a timed camera shot in three phases: hold for WaitStart, animate over Duration, hold for
 * WaitEnd. ApplyTake(seconds) sets clip planes and field of view for the current phase, moves the
 * camera to the origin link and, unless the look-at link is Keep, aims it at the look-at point.
 * CameraManager calls it with its per-take timer until GetTotalDuration is reached.
 */
using UnityEngine;


[RequireComponent(typeof(Camera))]
public class CameraTake : MonoBehaviour
{
    /// <summary>
    /// Keep leaves the camera as it is, UseTransform follows a Transform's current position, and
    /// UseCatmullSpline moves along a path by the fraction of Duration elapsed.
    /// </summary>
    public enum LinkType { Keep, UseTransform, UseCatmullSpline };

    public string TakeName;
    public bool UseOnStart;
    
    //Times
    public float WaitStart;
    public float Duration = 5.0f;
    public float WaitEnd;

    //Origin
    public LinkType OriginLinkType;
    public Transform OriginTransform;
    public CatmullPath OriginCatmullPath;

    //LookAt
    public LinkType LookAtLinkType;
    public Transform LookAtTransform;
    public CatmullPath LookAtCatmullPath;
    public float LookAtUpAdd;

    //Roll
    public float StartRoll;
    public float EndRoll;
    
    //FOV
    public bool KeepRoll = true;
    public float StartFOV;
    public float EndFOV;
    /// <summary>
    /// A Keep flag set to true leaves that camera value untouched by ApplyTake.
    /// </summary>
    public bool KeepFOV = true;

    //Near
    public float StartNear;
    public float EndNear;
    public bool KeepNear = true;

    //Far
    public float StartFar;
    public float EndFar;
    public bool KeepFar = true;


    public float GetTotalDuration()
    {
        return WaitStart + Duration + WaitEnd;
    }

    /// <summary>
    /// Example: WaitStart 1, Duration 4 and fSeconds 3 give fraction (3 - 1) / 4 = 0.5, so FOV is
    /// halfway between StartFOV and EndFOV. At or past the total duration the projection values are
    /// left as they are, while position and aim are still evaluated.
    /// </summary>
    public void ApplyTake(float fSeconds)
    {       
        if (fSeconds < WaitStart)
        {           
            if (!KeepNear)
                camera.nearClipPlane = StartNear;
            if (!KeepFar)
                camera.farClipPlane = StartFar;
            if (!KeepFOV)
                camera.fieldOfView = StartFOV;        
        }
        else if (fSeconds < WaitStart + Duration)
        {
            // With Duration 0 this interval is empty, so the division is never reached.
            float fPercentOfTimeToNearTarget = (fSeconds - WaitStart) / Duration;
            if (!KeepNear)
                camera.nearClipPlane = Mathf.Lerp(StartNear, EndNear, fPercentOfTimeToNearTarget);
            if (!KeepFar)
                camera.farClipPlane = Mathf.Lerp(StartFar, EndFar, fPercentOfTimeToNearTarget);
            if (!KeepFOV)
                camera.fieldOfView = Mathf.Lerp(StartFOV, EndFOV, fPercentOfTimeToNearTarget);
        }
        else if (fSeconds < GetTotalDuration())
        {
            if (!KeepNear)
                camera.nearClipPlane = EndNear;
            if (!KeepFar)
                camera.farClipPlane = EndFar;
            if (!KeepFOV)
                camera.fieldOfView = EndFOV;
        }

        //Get position
        Vector3 v3NextPosition = GetTakeOriginPos(fSeconds);
        camera.transform.position = v3NextPosition;
        
        //Get orientation
        if (LookAtLinkType != LinkType.Keep)
        {
            camera.transform.LookAt(GetTakeLookAtPos(fSeconds));
        }
    }

    /// <summary>
    /// Returns the transform's position, or a spline point at path length times the elapsed
    /// fraction, held at the start before WaitStart and at t = 1 after the animation. Keep or an
    /// unassigned link returns the camera's own position.
    /// </summary>
    private Vector3 GetTakeOriginPos(float fSeconds)
    {
        //Evaluate link to origin
        if (OriginLinkType == LinkType.UseTransform && OriginTransform)
        {

            return OriginTransform.position;
        }
        else if (OriginLinkType == LinkType.UseCatmullSpline && OriginCatmullPath)
        {
            Vector3 v3NextPosition = Vector3.zero;
            if (fSeconds < WaitStart)
            {
                OriginCatmullPath.EvaluateUsingDistance(0.0f, out v3NextPosition);
            }
            else if (fSeconds < WaitStart + Duration)
            {
                OriginCatmullPath.EvaluateUsingDistance(OriginCatmullPath.GetPathLength() * ((fSeconds - WaitStart) / Duration), out v3NextPosition);
            }
            else
            {
                OriginCatmullPath.EvaluateUsingT(1.0f, out v3NextPosition);
            }

            return v3NextPosition;
        }

        return camera.transform.position;
    }
    /// <summary>
    /// Follows the same phase rules as the origin, raised by LookAtUpAdd along world up. An
    /// unassigned transform or path yields the world origin, which ApplyTake still looks at.
    /// </summary>
    private Vector3 GetTakeLookAtPos(float fSeconds)
    {
        if (LookAtLinkType == LinkType.UseTransform && LookAtTransform)
        {
            return LookAtTransform.position + Vector3.up * LookAtUpAdd;            
        }
        else if (LookAtLinkType == LinkType.UseCatmullSpline && LookAtCatmullPath)
        {
            Vector3 v3NextLookAtPos = Vector3.zero;
            if (fSeconds < WaitStart)
            {
                LookAtCatmullPath.EvaluateUsingDistance(0.0f, out v3NextLookAtPos);
            }
            else if (fSeconds < WaitStart + Duration)
            {
                LookAtCatmullPath.EvaluateUsingDistance(LookAtCatmullPath.GetPathLength() * ((fSeconds - WaitStart) / Duration), out v3NextLookAtPos);
            }
            else
            {
                LookAtCatmullPath.EvaluateUsingT(1.0f, out v3NextLookAtPos);
            }


            return v3NextLookAtPos  + Vector3.up * LookAtUpAdd;
        }

        return Vector3.zero;
    }
}
