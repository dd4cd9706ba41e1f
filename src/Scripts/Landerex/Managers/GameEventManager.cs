/*
 * Static front for an event system: listeners register, and events are sent through static methods
 * that build a GameEvent and hand it to the framework's EventManager. Awake keeps the first
 * instance and creates its EventManager; any later instance only logs an error.
 */
using UnityEngine;
using Framework.Logic.Events;

public class GameEventManager : MonoBehaviour
{
    static GameEventManager _instance = null;
    protected EventManager _eventManager;



    #region Unity_Methods
    // Use this for initialization
    void Awake()
    {
        if (_instance)
        {
            Debug.LogError("GameEventManager called more than once");
        }
        else
        {
            _instance = this;
            Init();
        }
    }

    void Start()
    {

    }
    // Update is called once per frame
    void Update()
    {

    }

    #endregion // Unity_Methods

    #region SendEvent_Methods
    static public void RegisterListener(IListener listener)
    {
        EventManager.RegisterListener(listener);
    }

    static public void SendEvent(GameEvent.EventID msg, int sender, int receiver, System.Object extraInfo)
    {
        GameEvent e = new GameEvent(msg, sender, receiver, extraInfo);
        EventManager.SendEvent(e);
    }
    #endregion SendEvent_Methods

    #region Inits
    protected virtual void Init()
    {
        _eventManager = new EventManager();
    }
    #endregion // Inits
}
