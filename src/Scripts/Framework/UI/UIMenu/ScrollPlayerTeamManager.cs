/*
 * Tracks the team entry centered in a scroll view and announces it through OnDragFinishTeamEvent.
 * Start hooks one handler to both the end of a drag and the end of centering. The handler reads
 * the centered object, stores it as CurrentTeam and raises the event with it.
 */
using UnityEngine;
using Framework;
using RalreVio;

/// <summary>
/// Scroll selection class to choose a team
/// </summary>
public class ScrollPlayerTeamManager : MonoBehaviour
{
	#region Delegates
	public delegate void OnDragFinishTeam (GameObject lastFocusObject);
	#endregion

	#region EXPOSED VARIABLES
    [SerializeField] private UIScrollView _scrollViewTeam;
    [SerializeField] private UICenterOnChild _centerOnChildTeam;
	#endregion

	#region LOCAL VARIABLES
    private GameObject _focusTeamObject;
	#endregion

	#region EVENTS
	public event OnDragFinishTeam OnDragFinishTeamEvent;
	#endregion

	#region PUBLIC METHODS

    public UIScrollView ScrollTeam
    {
        get { return _scrollViewTeam; }
    }

    public UICenterOnChild CenterComponent
    {
        get { return _centerOnChildTeam; }
    }

	public GameObject CurrentTeam
    {
        get { return _focusTeamObject; }
        // A value set here lasts only until the next drag or centering finishes.
        set { _focusTeamObject = value; }
    }
	#endregion

	#region LAUNCHING METHODS
	void Start()
	{
        _scrollViewTeam.onDragFinished += OnFocusTeamChanged;
        _centerOnChildTeam.onFinished += OnFocusTeamChanged;
	}
	#endregion
	#region DELEGATE METHODS

	private void OnFocusTeamChanged()
	{
        _focusTeamObject = _centerOnChildTeam.centeredObject;
        // The event is raised without a null check, so a handler must be attached before the first
        // drag or centering finishes.
        OnDragFinishTeamEvent(_focusTeamObject);
	}

	#endregion

}
