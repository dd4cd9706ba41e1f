/*
 * Runs the last-possession tactics screen. The player fills five roster slots through team
 * selection, places three of them on the court lines for attack or defense, and chooses the
 * defensive actions. The player then plays the round or sends it. Each round is kept as a
 * StepActions record in a dictionary keyed by step number. StepActions converts to and from
 * SimpleJSON, so the rounds can be submitted as a challenge result and rebuilt later by
 * ProcessStoredActions. Whether a round is attack or defense comes from the step parity, the
 * challenger flag and whether the step's game was played; Init must run before the handlers, since
 * it builds the slot and position tables they index.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using Framework.Utils;
using Framework.GUI;
using ScreenActions = Framework.GUI.ScreenActions;
using Framework.Audio;
using Framework.PlatformNetwork;
using RalreVio;

/// <summary>
/// Step state (_nStep, _bChallenger, _bCurrentStepGamePlayed) is read through GetCurrentMode by
/// most handlers. Changing that state during an interaction switches which table the handlers
/// touch: the ten attack positions or the three defense zones.
/// </summary>
public class Screen_LastPossessionTacticsBehaviour : ScreenBehaviour
{
    /// <summary>
    /// Side the player is on in the current round. GetCurrentMode chooses it, and it decides
    /// whether handlers work on the attack positions or the defense zones.
    /// </summary>
    public enum Mode
    {
        Defense=0,
        Attack=1
    }

    /// <summary>
    /// Court line of a position. Attack indices 0-2 map to LineBack, 3-5 to LineMedium and 6-9 to
    /// LineForward. Defense zones 0, 1 and 2 map one to one. LineNone only turns every line
    /// highlight off, and PlayerPositionToIndex gives -1 for it.
    /// </summary>
    public enum PlayerPosition
    {
        LineBack=0,
        LineMedium=1,
        LineForward=2,
        LineNone=3
    }
	
	/// <summary>
	/// UI and placement state for one position, built in Init for each attack position and each
	/// defense zone. _goTaken and _goAvailable are switched as a pair. _goInstancedPlayer is the 3D
	/// player spawned at _goSpawnPos and destroyed when the position is cleared. _nSlotReferenced
	/// and _playerSlotUsed link back to the roster slot placed there; they are -1 and null when the
	/// position is empty.
	/// </summary>
	private class PlayerPositionInfo
	{
		public PlayerPosition _ePosition;
		public GameObject _goTaken;
		public GameObject _goAvailable;
		public GameObject _goButtonRemove;
		public GameObject _goButtonTake;
		public GameObject _goSpawnPos;
		public GameObject _goInstancedPlayer;
		public int _nSlotReferenced;
		public PlayerSlotInfo _playerSlotUsed;
		/// <summary>
		/// Index of this entry in its own array. It is used to map the position back to its line
		/// and to match the attack index stored in PlayerSlotInfo.
		/// </summary>
		public int _nPlayerPositionIndex;
        /// <summary>
        /// Only defense zones fill the tweeners, the ability fill, the action label and the three
        /// action buttons; attack entries leave these empty or null.
        /// </summary>
        public List<UITweener > _listDefensiveTweeners;
        public UISprite _spriteFillDefensiveAbility;
        public UILabel _labelDefensiveAction;
        public UIButton _buttonIntercept;
        public UIButton _buttonSteal;
        public UIButton _buttonBlock;
	};
	
	/// <summary>
	/// One of the NUM_SLOTS roster slots. _nStars is one more than the player's index in the team's
	/// Players array, so it is 1 to 3 when filled and 0 or -1 when empty. _attackSlotIdx and
	/// _defenseSlotIdx hold the attack position or defense zone this slot's player occupies, or -1.
	/// OnClickPlay stores the whole array in PersistenceManager so OnEnable can restore it.
	/// </summary>
	public class PlayerSlotInfo
	{
		public BasketballPlayerDesc _playerDesc;
		public string _strTeam;
		public UILabel _labelName;
		public UISprite _spriteTeam;
		public GameObject _goStatsLabelsActive;
		public UISprite _spriteFillDefense;
		public UISprite _spriteFillJump;
		public UISprite _spriteFillShoot;
		public UISprite _spriteFillSpeed;
		public int _nStars;
		public GameObject _spriteStar1;
		public GameObject _spriteStar2;
		public GameObject _spriteStar3;
		/// <summary>
		/// Own index in _aPlayerSlotInfo, so a slot found with Array.Find can be written back
		/// through the array.
		/// </summary>
		public int _idx;
        public int _defenseSlotIdx;
        public int _attackSlotIdx;
        /// <summary>
        /// Defensive action chosen for the zone this slot occupies; NONE until one is picked or
        /// after removal.
        /// </summary>
        public BasketballGameLastPossession.eDefensiveSelect _defenseType;
	};

    /// <summary>
    /// Record of one round. It holds both sides' rosters (team name and stars per slot), the slot
    /// standing on each of the three lines, the attacker's position on each line, the three
    /// defensive actions, shot inputs, action lists and result stats. The challenger and challenged
    /// lists let one record describe both participants; _bSourceIsChallenger tells
    /// GetPlayerFieldPosition whose line positions to read.
    /// </summary>
    public class StepActions
    {
        public bool _bSourceIsChallenger;
        public int _nStep;
        public bool _bIsLastStep;
        public List<string> _listChallengerSlotsTeamNames;
        public List<int> _listChallengerSlotsStars;
        public List<string> _listChallengedSlotsTeamNames;
        public List<int> _listChallengedSlotsStars;

        /// <summary>
        /// Three entries, ordered back, medium, forward, each a slot index into the five-slot
        /// roster.
        /// </summary>
        public List<int> _listChallengerSlotIndices;
        /// <summary>
        /// Attack position indices 0-9, one per line, in the same back, medium, forward order.
        /// </summary>
        public List<int> _listChallengerLinePositions;

        public List<int> _listChallengedSlotIndices;
        public List<int> _listChallengedLinePositions;

        /// <summary>
        /// Three entries, one per defense zone. There is a single list shared by both sides.
        /// </summary>
        public List<BasketballGameLastPossession.eDefensiveSelect> _listDefensiveSelections;
        public float _fShotLeftRight;
        public float _fShotStrength;

        /// <summary>
        /// One inner list of ints per player; serialize writes each inner list as its own nested
        /// JSON array.
        /// </summary>
        public List<List<int >> _listActionsDefPlayers;
        public List<List<int >> _listActionsAttackPlayers;

        public BasketballGameLastPossession.ResultStats _resultStats;

        /// <summary>
        /// Creates every list empty so serialize and the Fill methods can run on a new record.
        /// _resultStats stays null until it is set.
        /// </summary>
        public StepActions ()
        {
            _listChallengerSlotsTeamNames = new List<string>();
            _listChallengerSlotsStars = new List<int>();
            _listChallengedSlotsTeamNames = new List<string>();
            _listChallengedSlotsStars = new List<int>();
            _listDefensiveSelections = new List<BasketballGameLastPossession.eDefensiveSelect>();
            _listChallengerSlotIndices = new List<int>();
            _listChallengerLinePositions = new List<int>();
            _listChallengedSlotIndices = new List<int>();
            _listChallengedLinePositions = new List<int>();
            _listActionsDefPlayers = new List<List<int>>();
            _listActionsAttackPlayers = new List<List<int>>();
            _bIsLastStep = false;
	    }

        /// <summary>
        /// Builds a JSONClass in which each list becomes an array of one-key objects. For example,
        /// stars [2,3] become [{"ChallengerSlotsStars":"2"},{"ChallengerSlotsStars":"3"}]. Every
        /// number is written as a string and read back by deserialize with AsInt or AsFloat, so the
        /// key names here and in deserialize must stay matched.
        /// </summary>
        public JSONClass serialize()
        {
            JSONClass result = new JSONClass ();

            // Storing char selecteds

            JArray plChallengerSlotsTeamNames = new JArray ();

            foreach ( string plChallengerSlotsTeamName in _listChallengerSlotsTeamNames )
            {
                JSONClass elem = new JSONClass ();
                // A null team name (an empty roster slot) is written as an empty object, so array
                // positions still line up with slot numbers.
                if ( plChallengerSlotsTeamName != null )
                    elem.Add ( "ChallengerSlotsTeamNames",plChallengerSlotsTeamName );
                plChallengerSlotsTeamNames.Add ( elem );
            }
            result.Add ( "ListChallengerSlotsTeamNames", plChallengerSlotsTeamNames );
            
            // The same JArray variable is given a new array for each list. Every array is added to
            // the result before the variable is reassigned.
            plChallengerSlotsTeamNames = new JArray ();
            foreach ( int plChallengerSlotsStar in _listChallengerSlotsStars )
            {
                JSONClass elem = new JSONClass ();
                elem.Add ( "ChallengerSlotsStars", plChallengerSlotsStar.ToString() );
                plChallengerSlotsTeamNames.Add ( elem );
            }
            result.Add ( "ListChallengerSlotsStars", plChallengerSlotsTeamNames );

            plChallengerSlotsTeamNames = new JArray ();
            foreach ( string plChallengedSlotsTeamName in _listChallengedSlotsTeamNames )
            {
                JSONClass elem = new JSONClass ();
                if ( plChallengedSlotsTeamName != null )
                    elem.Add ( "ChallengedSlotsTeamNames",plChallengedSlotsTeamName );
                plChallengerSlotsTeamNames.Add ( elem );
            }
            result.Add ( "ListChallengedSlotsTeamNames", plChallengerSlotsTeamNames );
            
            plChallengerSlotsTeamNames = new JArray ();
            foreach ( int plChallengedSlotsStar in _listChallengedSlotsStars )
            {
                JSONClass elem = new JSONClass ();
                elem.Add ( "ChallengedSlotsStars", plChallengedSlotsStar.ToString() );
                plChallengerSlotsTeamNames.Add ( elem );
            }
            result.Add ( "ListChallengedSlotsStars", plChallengerSlotsTeamNames );

            plChallengerSlotsTeamNames = new JArray ();
            foreach ( int idx in _listChallengerSlotIndices )
            {
                JSONClass elem = new JSONClass ();
                elem.Add ( "ChallengerSlotIndices", idx.ToString() );
                plChallengerSlotsTeamNames.Add ( elem );
            }
            result.Add ( "ListChallengerSlotIndices", plChallengerSlotsTeamNames );

            plChallengerSlotsTeamNames = new JArray ();
            foreach ( int idx in _listChallengerLinePositions )
            {
                JSONClass elem = new JSONClass ();
                elem.Add ( "ChallengerLinePositions", idx.ToString() );
                plChallengerSlotsTeamNames.Add ( elem );
            }
            result.Add ( "ListChallengerLinePositions", plChallengerSlotsTeamNames );

            plChallengerSlotsTeamNames = new JArray ();
            foreach ( int idx in _listChallengedSlotIndices )
            {
                JSONClass elem = new JSONClass ();
                elem.Add ( "ChallengedSlotIndices", idx.ToString() );
                plChallengerSlotsTeamNames.Add ( elem );
            }
            result.Add ( "ListChallengedSlotIndices", plChallengerSlotsTeamNames );

            plChallengerSlotsTeamNames = new JArray ();
            foreach ( int idx in _listChallengedLinePositions )
            {
                JSONClass elem = new JSONClass ();
                elem.Add ( "ChallengedLinePositions", idx.ToString() );
                plChallengerSlotsTeamNames.Add ( elem );
            }
            result.Add ( "ListChallengedLinePositions", plChallengerSlotsTeamNames );

            plChallengerSlotsTeamNames = new JArray ();
            // The foreach converts each enum value to int, so the action is written as its number.
            foreach ( int defAct in _listDefensiveSelections )
            {
                JSONClass elem = new JSONClass ();
                elem.Add ( "DefensiveAction", defAct.ToString() );
                plChallengerSlotsTeamNames.Add ( elem );
            }
            result.Add ( "ListDefensiveActions", plChallengerSlotsTeamNames );


            // Each inner list becomes a nested array, so the outer array keeps one entry per
            // player list.
            JArray jsonAct;
            JArray jsonActs = new JArray ();
            foreach ( var actList in _listActionsDefPlayers )
            {
                jsonAct = new JArray ();
                foreach ( var act in actList )
                {
                    JSONClass elem = new JSONClass ();
                    elem.Add ( "ActionDef", act.ToString() );
                    jsonAct.Add ( elem );
                }
                jsonActs.Add ( jsonAct );
            }
            result.Add ( "ListActionDef", jsonActs );

            jsonActs = new JArray ();
            foreach ( var actList in _listActionsAttackPlayers )
            {
                jsonAct = new JArray ();
                foreach ( var act in actList )
                {
                    JSONClass elem = new JSONClass ();
                    elem.Add ( "ActionAttack", act.ToString() );
                    jsonAct.Add ( elem );
                }
                jsonActs.Add ( jsonAct );
            }
            result.Add ( "ListActionAttack", jsonActs );

            // Stats are written only when present; deserialize checks the child count before
            // reading them back.
            if ( _resultStats != null )
                result.Add ( "Stats", _resultStats.serialize() );

            result.Add ( "Step", _nStep.ToString() );
            result.Add ( "ShotLeftRight", _fShotLeftRight.ToString() );
            result.Add ( "ShotStrength", _fShotStrength.ToString() );
            // Booleans are written as "1" or "0"; deserialize treats any value above zero as true.
            result.Add ( "SourceChallenger", (_bSourceIsChallenger == true ? 1 : 0).ToString() );
            result.Add ( "LastStep", (_bIsLastStep == true ? 1 : 0).ToString() );
            
            return result;
        }

        /// <summary>
        /// Rebuilds this record from the layout serialize writes. The roster lists, action lists
        /// and stats are recreated here. Defensive selections, slot indices and line positions are
        /// appended to the lists already present. ProcessStoredActions calls this on a newly
        /// constructed StepActions, where those lists start empty.
        /// </summary>
        public void deserialize ( JSONClass obj )
        {
            _listActionsDefPlayers = new List<List<int>>();
            _listActionsAttackPlayers = new List<List<int>>();
            _listChallengerSlotsTeamNames = new List<string>();
            _listChallengerSlotsStars = new List<int>();
            _listChallengedSlotsTeamNames = new List<string>();
            _listChallengedSlotsStars = new List<int>();
            _resultStats = new BasketballGameLastPossession.ResultStats ();

            JArray aAct = obj["ListActionDef"].AsArray;
            JArray aAAct = obj["ListActionAttack"].AsArray;
            JArray challengerSlotsTeamNames = obj["ListChallengerSlotsTeamNames"].AsArray;
            JArray challengerSlotsStars = obj["ListChallengerSlotsStars"].AsArray;
            JArray challengedSlotsTeamNames = obj["ListChallengedSlotsTeamNames"].AsArray;
            JArray challengedSlotsStars = obj["ListChallengedSlotsStars"].AsArray;
            JArray defensiveActions = obj["ListDefensiveActions"].AsArray;
            JArray challengerSlotIndices = obj["ListChallengerSlotIndices"].AsArray;
            JArray challengerLinePositions = obj["ListChallengerLinePositions"].AsArray;
            JArray challengedSlotIndices = obj["ListChallengedSlotIndices"].AsArray;
            JArray challengedLinePositions = obj["ListChallengedLinePositions"].AsArray;

            // Each element is read as an object; the empty objects written for null names still
            // add one entry per slot.
            foreach(JSONClass crt in challengerSlotsTeamNames)
                _listChallengerSlotsTeamNames.Add ( (string)crt["ChallengerSlotsTeamNames"] );

            foreach(JSONClass crt in challengerSlotsStars)
                _listChallengerSlotsStars.Add ( crt["ChallengerSlotsStars"].AsInt );
            
            foreach(JSONClass crt in challengedSlotsTeamNames)
                _listChallengedSlotsTeamNames.Add ( (string)crt["ChallengedSlotsTeamNames"] );
            
            foreach(JSONClass crt in challengedSlotsStars)
                _listChallengedSlotsStars.Add ( crt["ChallengedSlotsStars"].AsInt );
            
            foreach(JSONClass crt in defensiveActions)
                _listDefensiveSelections.Add ( (BasketballGameLastPossession.eDefensiveSelect)crt["DefensiveAction"].AsInt );

            foreach(JSONClass crt in challengerSlotIndices)
                _listChallengerSlotIndices.Add ( crt["ChallengerSlotIndices"].AsInt );
            
            foreach(JSONClass crt in challengerLinePositions)
                _listChallengerLinePositions.Add ( crt["ChallengerLinePositions"].AsInt );
            
            foreach(JSONClass crt in challengedSlotIndices)
                _listChallengedSlotIndices.Add ( crt["ChallengedSlotIndices"].AsInt );
            
            foreach(JSONClass crt in challengedLinePositions)
                _listChallengedLinePositions.Add ( crt["ChallengedLinePositions"].AsInt );
            
            // Each outer element is an array of one-key objects and becomes one List<int>.
            foreach(JArray aActList in aAct)
            {
                List<int> jNewList = new List<int>();
                foreach(JSONClass eAct in aActList)
                    jNewList.Add ( eAct["ActionDef"].AsInt );
                _listActionsDefPlayers.Add ( jNewList );
            }

            foreach(JArray aActList in aAAct)
            {
                List<int> jNewList = new List<int>();
                foreach(JSONClass eAct in aActList)
                    jNewList.Add ( eAct["ActionAttack"].AsInt );
                _listActionsAttackPlayers.Add ( jNewList );
            }

            // When there is no Stats entry, _resultStats is left as the empty ResultStats created
            // above, not null.
            if ( obj["Stats"].Count > 0 )
                _resultStats.deserialize ( obj["Stats"].AsObject );

            _nStep = obj["Step"].AsInt;
            _fShotStrength = obj["ShotStrength"].AsFloat;
            _fShotLeftRight = obj["ShotLeftRight"].AsFloat;
            _bSourceIsChallenger = obj["SourceChallenger"].AsInt > 0 ? true : false;
            _bIsLastStep = obj["LastStep"].AsInt > 0 ? true : false;
        }

    };

    /// <summary>
    /// Roster size. It is also the number of Player_0N objects Init looks up and the number of
    /// entries the CPU generators and FillSlots write.
    /// </summary>
    public const int NUM_SLOTS = 5;
    /// <summary>
    /// OnClickLog shows step buttons from 1 to MAX_STEPS-1, that is Btn_Step1 through Btn_Step8.
    /// </summary>
    public const int MAX_STEPS = 9;

    [SerializeField] private GameObject _attackTitle = null;
	[SerializeField] private GameObject _defenseTitle = null;
    [SerializeField] private UILabel _coins = null;
    [SerializeField] private GameObject _panelDefense = null;
    [SerializeField] private GameObject _panelAttack = null;

    /// <summary>
    /// _playerSlots[1] anchors the tutorial hand. _blockFillSkills, _interceptFillSkills and
    /// _stealFillSkills are indexed by defense zone 0-2. _playerBoxes is indexed by roster slot for
    /// UpdateSlotColors.
    /// </summary>
    [SerializeField] private GameObject[] _playerSlots = null;
    [SerializeField] private UISprite[] _blockFillSkills = null;
    [SerializeField] private UISprite[] _interceptFillSkills = null;
    [SerializeField] private UISprite[] _stealFillSkills = null;
    [SerializeField] private UISprite[] _playerBoxes = null;

    /// <summary>
    /// Line highlight objects. The medium line has two pieces, 2A and 2B, switched together. Init
    /// also registers these objects as click targets that cancel the current position selection.
    /// </summary>
    [SerializeField] private GameObject _showAttackLine1 = null;
    [SerializeField] private GameObject _showAttackLine2A = null;
    [SerializeField] private GameObject _showAttackLine2B = null;
    [SerializeField] private GameObject _showAttackLine3 = null;

    [SerializeField] private GameObject _showDefenseLine1 = null;
    [SerializeField] private GameObject _showDefenseLine2A = null;
    [SerializeField] private GameObject _showDefenseLine2B = null;
    [SerializeField] private GameObject _showDefenseLine3 = null;

    [SerializeField] private GameObject _blueBackground = null;

    [SerializeField] private GameObject _backgroundCollider = null;

    [SerializeField] private GameObject _root3DAttack = null;
    [SerializeField] private GameObject _root3DDefense = null;

    [SerializeField] private Collider _colliderLog = null;
    [SerializeField] private UIPanel _panelLog = null;

    /// <summary>
    /// Sprite name used for an empty slot's team logo.
    /// </summary>
    private const string SPRITEVOID = "Void";
    /// <summary>
    /// Name prefixes that Init combines with numbers: Player_01 to Player_05, Bkg_Position_01 to
    /// Bkg_Position_10, Bkg_Zone_01 to Bkg_Zone_03, and Position_NN under the 3D roots.
    /// </summary>
    private const string PLAYERPREFIX = "Player_0";
    private const string PLAYERATTACKPREFIX = "Bkg_Position";
	private const string PLAYERDEFENSEPREFIX = "Bkg_Zone";
    private const string PLAYERFIELDPREFIX = "Position";

    private const int TUTORIALPOPUP_X = 0;
	private const int TUTORIALPOPUP_Y = 0;
	/// <summary>
	/// Width that ShowMessageWindow gives its popup.
	/// </summary>
	private const int TUTORIALPOPUP_WIDTH = 440;
	private const int TUTORIALPOPUP_HEIGHT = 500;
	
	[SerializeField] private string PlayerLayerName;
	[SerializeField] private Color ColorSlotDefault;
	[SerializeField] private Color ColorSlotUsed;

    private bool _bInitialized;
    /// <summary>
    /// Round records keyed by step number. StartGame or ProcessStoredActions creates the
    /// dictionary, and SetStepActions replaces entries one at a time.
    /// </summary>
    private Dictionary<int, StepActions> _dicStepActions;
    private bool _bMultiplayer;
    /// <summary>
    /// True when this player issued the challenge. It inverts the parity rule in GetCurrentMode and
    /// GetSelectedMode.
    /// </summary>
    private bool _bChallenger;
    /// <summary>
    /// _nStep is the round being set up. _nSelectedStep is the round that a replay or the game
    /// screen reads; it is usually kept equal to _nStep.
    /// </summary>
    private int _nStep;
    private int _nSelectedStep;
    /// <summary>
    /// Set by NotifyGamePlayed once the round's game has run. It inverts the mode GetCurrentMode
    /// reports until StartRound clears it.
    /// </summary>
    private bool _bCurrentStepGamePlayed;

    /// <summary>
    /// Set after a defense round is played or sent. Update does nothing until OnEnable or OnDisable
    /// clears it.
    /// </summary>
    private bool _bNoUpdatesUntilDisable;

    /// <summary>
    /// Take-button sprite of the selected position, pulsed by Update while _selectedFieldPos is
    /// set.
    /// </summary>
    private UISprite _spriteSelectedPos;
    /// <summary>
    /// Position waiting for a player: 0-9 into the attack array or 0-2 into the defense array,
    /// depending on mode; -1 when nothing is selected.
    /// </summary>
    private int _selectedFieldPos = -1;
    private PlayerSlotInfo[] _aPlayerSlotInfo;
    /// <summary>
    /// Roster slot that opened team selection, so OnEnable can fill it when the screen comes back;
    /// -1 otherwise.
    /// </summary>
    private int _nLastSelectedPlayerSlot;
    [SerializeField] private UILabel _playButtonLabel;

    private PlayerPositionInfo[] _aPlayerPositionInfosAttack;
    private PlayerPositionInfo[] _aPlayerPositionInfosDefense;
    /// <summary>
    /// Defensive action per zone 0-2. NONE in any zone blocks CanStartGame.
    /// </summary>
    private BasketballGameLastPossession.eDefensiveSelect[] _aDefensiveSelections;
    /// <summary>
    /// Attack position index chosen on each line. OnClickPlay captures it and FillAttackPositions
    /// copies it.
    /// </summary>
    private int[] _aAttackPositions;
    /// <summary>
    /// Roster slot index placed on each line (back, medium, forward), -1 when the line is empty.
    /// UpdateSlotColors and FillSlotIndices read it.
    /// </summary>
    private int[] _aSlotIndices;

    [SerializeField] private GameObject _Reflexion;
    /// <summary>
    /// True while a logged round is replayed from the log; OnClickPlay sets it false for a new
    /// round.
    /// </summary>
    private bool _bIsRepetition;

    [SerializeField] private GameObject _handHelper;
    /// <summary>
    /// Defense action toggles in zone order, three per zone in Bloqueo, Robo, Tapon order, so zone
    /// z's toggles sit at 3z to 3z+2.
    /// </summary>
    private List<UIToggle> _aDefenseButtons = new List<UIToggle>();

    [SerializeField] private Camera _TacticsCam;
    [SerializeField] private UILabel _lblTextHelp;

    public bool IsRepetition() { return _bIsRepetition; }
			
	/// <summary>
	/// Activates the screen's object after base setup, which makes Unity call OnEnable if the
	/// object was inactive.
	/// </summary>
	public override void SetupScreen ()
	{
		base.SetupScreen ();
			
		gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Registers click handlers by child object name. The five slot buttons share one handler, and
	/// the eight step buttons share another; each reads the trailing digit of the clicked name.
	/// Init runs here unless StartGame has already run it.
	/// </summary>
	public override void Awake ()
	{
		base.Awake();
		
		RegisterOnClickEvent(_backgroundCollider.name, OnClickBackground);
		RegisterOnClickEvent("Btn_Back", OnClickBack);
		RegisterOnClickEvent("Btn_Log", OnClickLog);
		RegisterOnClickEvent("Btn_Play", OnClickPlay);
		RegisterOnClickEvent("Player_01", OnClickPlayerSlot);
		RegisterOnClickEvent("Player_02", OnClickPlayerSlot);
		RegisterOnClickEvent("Player_03", OnClickPlayerSlot);
		RegisterOnClickEvent("Player_04", OnClickPlayerSlot);
		RegisterOnClickEvent("Player_05", OnClickPlayerSlot);
		RegisterOnClickEvent("Btn_LogClose", OnClickLogClose);
		RegisterOnClickEvent("Btn_Step1", OnClickStepLog);
		RegisterOnClickEvent("Btn_Step2", OnClickStepLog);
		RegisterOnClickEvent("Btn_Step3", OnClickStepLog);
		RegisterOnClickEvent("Btn_Step4", OnClickStepLog);
		RegisterOnClickEvent("Btn_Step5", OnClickStepLog);
		RegisterOnClickEvent("Btn_Step6", OnClickStepLog);
		RegisterOnClickEvent("Btn_Step7", OnClickStepLog);
		RegisterOnClickEvent("Btn_Step8", OnClickStepLog);

        if(!_bInitialized) Init();
	}

	/// <summary>
	/// Runs each time the screen shows. When coming back from team selection
	/// (_nLastSelectedPlayerSlot set), it puts the chosen player into that slot. Otherwise it
	/// restores the roster and placements that OnClickPlay saved. It then clears the pending slot
	/// and the update freeze and sets the play button text for the mode.
	/// </summary>
	public override void OnEnable ()
	{
        // Points the reflection object at this screen's camera. This comes before the manager
        // check, so it happens even when the screen manager is not ready.
        _Reflexion.SendMessage("ChangeCameraReflex", _TacticsCam);

        if (GameScreenManager.Instance == null || !GameScreenManager.Instance.IsInitialized())
            return;

        if (!AudioManager.Instance.IsAudioPlaying(GlobalParams._sndMenuMusicLoop01, GlobalParams._sndChannelMenuMusic))
            AudioManager.Instance.CreateAudioAndPlay(GlobalParams._sndMenuMusicLoop01, GlobalParams._sndChannelMenuMusic, false, null, true);

        _coins.text = PersistenceManager.Instance.Coins.ToString();

        _panelLog.gameObject.SetActive(false);

        _attackTitle.SetActive(GetCurrentMode() == Mode.Attack);
		_defenseTitle.SetActive(GetCurrentMode() == Mode.Defense);

        if (_nLastSelectedPlayerSlot != -1)
        {
			Screen_TeamBehaviour teamDialog = GameScreenManager.Instance.GetScreen((int)GameScreenManager.ScreenID.SelectTeam).GetComponent<Screen_TeamBehaviour>();
			BasketballPlayerDesc playerDesc = teamDialog.GetSelectedPlayerDesc();
			if (playerDesc != null)
            {
				Slot_SetPlayer ( _nLastSelectedPlayerSlot, teamDialog.SelectedTeam.name, teamDialog.GetSelectedPlayerType() );
			}
		} 
        else
        {
            _lblTextHelp.text = Localization.Get("_LP_SET_PLAYERS");
            TutorialManager.Instance.Initialize();

            // In multiplayer, only step 0 restores the saved roster. Later steps keep the roster
            // StartRound left, which from step 2 on is rebuilt from the step records.
            if (!_bMultiplayer || _nStep == 0)
            {
                for (int i = 0; i < 5; ++i)
                {
                    // A missing saved entry empties every slot through ClearSlots. Saved entries
                    // after it are still applied.
                    if (PersistenceManager.Instance.LastPossesionData == null || PersistenceManager.Instance.LastPossesionData[i] == null)
                    {
                        ClearSlots(); 
                    }
                    else
                    {
                        // Slots 0 and 4 are always emptied on restore, and their saved stars are
                        // set to zero.
                        if (i == 0 || i == 4)
                        {
                            PersistenceManager.Instance.LastPossesionData[i]._nStars = 0;
                            FillPlayerSlot(i, null, string.Empty, -1);
                            continue;
                        }

                        // Saved stars count from one, while Slot_SetPlayer takes the zero-based
                        // index into the team's Players. Two stars become index 1, and 0 stars
                        // become -1, which Slot_SetPlayer ignores.
                        int nStars = PersistenceManager.Instance.LastPossesionData[i]._nStars > 0 ? PersistenceManager.Instance.LastPossesionData[i]._nStars - 1 : -1;

                        Slot_SetPlayer(i, PersistenceManager.Instance.LastPossesionData[i]._strTeam, nStars);

                        // Replays the saved placement in the same order a user would: select the
                        // position, then the slot. In defense it also reapplies the action and
                        // switches its toggle on.
                        if (GetCurrentMode() == Mode.Attack && PersistenceManager.Instance.LastPossesionData[i]._attackSlotIdx >= 0)
                        {
                            _DoSelectFieldPosition(PersistenceManager.Instance.LastPossesionData[i]._attackSlotIdx);
                            _DoSelectPlayerSlot(i);
                        }
                        else if (GetCurrentMode() == Mode.Defense && PersistenceManager.Instance.LastPossesionData[i]._defenseSlotIdx >= 0)
                        {
                            PlayerSlotInfo slot = PersistenceManager.Instance.LastPossesionData[i];
                            _DoSelectFieldPosition(slot._defenseSlotIdx);
                            _DoSelectPlayerSlot(i);
                            _DoSelectDefensiveAction(slot._defenseSlotIdx, slot._defenseType);
                            // The toggle index is zone times 3 plus the action's enum value. For
                            // example, zone 1 with an action whose value is 2 targets toggle 5.
                            _aDefenseButtons[(slot._defenseSlotIdx * 3) + (int)slot._defenseType].value = true;
                        }

                    }
                }
            }
		}

        _handHelper.SetActive(false);
        // While the team tutorial is showing, the tutorial hand points at the second roster slot.
        if (TutorialManager.Instance.ShowTutorialPopup("_TUTORIAL_LP_TEAM_TITLE", "_TUTORIAL_LP_TEAM", GameManager.eGameType._Possession))
        {
            _handHelper.SetActive(true);
            _handHelper.transform.position = _playerSlots[1].transform.position;
        }

		// Clears the pending slot so the next enable takes the restore path unless a slot click
		// sets it again.
		_nLastSelectedPlayerSlot = -1;

        _bNoUpdatesUntilDisable = false;

        if (GetCurrentMode() == Mode.Defense)
            _playButtonLabel.text = Localization.Get("_SEND_CHALLENGE");
        else if (GetCurrentMode() == Mode.Attack)
            _playButtonLabel.text = Localization.Get("_PLAY");
    }

    public override void OnDisable()
    {
        _bNoUpdatesUntilDisable = false;
    }


    /// <summary>
    /// Each frame this updates the tutorial hand cues once a round can start, the coin text, panel
    /// visibility and the pulse of the selected position.
    /// </summary>
    public override void Update()
    {
        base.Update();

        if (_bNoUpdatesUntilDisable)
            return;

        if (!PersistenceManager.Instance.TutorialEnabled[2]) _handHelper.SetActive(false);

        if (CanStartGame())
        {
            if (GetCurrentMode() == Mode.Attack)
            {
                if (TutorialManager.Instance.ShowTutorialPopup("_TUTORIAL_LP_READY_TITLE", "_TUTORIAL_LP_ATTACK_READY", GameManager.eGameType._Possession))
                {
                    _handHelper.SetActive(true);
                    _handHelper.transform.localPosition = new Vector3(255f, -400f, 0f);
                }
            }
            else if (TutorialManager.Instance.ShowTutorialPopup("_TUTORIAL_LP_READY_TITLE", "_TUTORIAL_LP_DEFENSE_READY", GameManager.eGameType._Possession))
            {   
                _handHelper.SetActive(true);
                _handHelper.transform.localPosition = new Vector3(255f, -400f, 0f);
            }
        }

        _coins.text = PersistenceManager.Instance.Coins.ToString();

		// The field panels appear only once at least three roster slots are filled, matching the
		// three lines to occupy; below that the blue background stays on.
		int nSlotsFilled = 0;
		for (int i = 0; i < _aPlayerSlotInfo.Length; ++i)
			if (_aPlayerSlotInfo[i]._playerDesc != null)
				nSlotsFilled++;
		_blueBackground.SetActive(nSlotsFilled < 3);
		if (GetCurrentMode() == Mode.Defense)
		{
			_panelDefense.SetActive(nSlotsFilled >= 3);
			_panelAttack.SetActive(false);
		}
		if (GetCurrentMode() == Mode.Attack)
		{
			_panelAttack.SetActive(nSlotsFilled >= 3);
			_panelDefense.SetActive(false);
		}
	
		if (_spriteSelectedPos != null)
		{
			if (_selectedFieldPos >= 0)
            {
				// Alpha moves between 0 and 1 four times per second. sin(t*2π*4) ranges from -1 to
				// 1, so adding 1 and halving maps it to 0..1.
				_spriteSelectedPos.alpha = (Mathf.Sin(Time.time * Mathf.PI * 2f * 4f) + 1f) * 0.5f;
			}
			else
			{
				// Once the selection is cleared, the sprite returns to full alpha and the
				// reference is dropped.
				_spriteSelectedPos.alpha = 1f;
				_spriteSelectedPos = null;
			}
		}
	}
	
	/// <summary>
	/// Either starts a new match (a new step dictionary at step 0) or continues a multiplayer one
	/// at the step after the last record. For example, with records 0, 1 and 2 stored, play resumes
	/// at step 3. StartRound then resets the field for that step.
	/// </summary>
	public void StartGame (bool bMultiplayer, bool bContinueMultiplayer, bool bChallenger)
	{
        if(!_bInitialized) Init();

		_bMultiplayer = bMultiplayer;
		_bChallenger = bChallenger;
		if (!bContinueMultiplayer)
		{
			_dicStepActions = new Dictionary<int, StepActions>();
			_nStep = 0;
            _nSelectedStep = 0;
			_bCurrentStepGamePlayed = false;
		}
		else
		{
			_nStep = _dicStepActions.Count;
			_nSelectedStep = _nStep;
			_bCurrentStepGamePlayed = false;
		}
		
		StartRound ( _nStep, false, true );
	}
	
	/// <summary>
	/// Called once the round's game has run; GetCurrentMode then reports the opposite side for this
	/// step.
	/// </summary>
	public void NotifyGamePlayed ()
	{
		_bCurrentStepGamePlayed = true;
	}
	
	/// <summary>
	/// Moves to the next round and resets the field, clearing the game-played flag.
	/// </summary>
	public void NextStep ()
	{
        Debug.Log ( "NextStep" );
		_nStep ++;
        _nSelectedStep = _nStep;
        StartRound ( _nStep, false, true);
	}
	
	/// <summary>
	/// Resets the field for the same step but keeps the game-played flag, so the mode stays as it
	/// is.
	/// </summary>
	public void ResetStep ()
	{
        StartRound(_nStep, false, false);
	}
	
	public int GetCurrentStep ()
	{
		return _nStep;
	}

	public int GetSelectedStep ()
	{
		return _nSelectedStep;
	}

	public void SetSelectedStep ( int nStep )
	{
		_nSelectedStep = nStep;
	}
	
	public int GetNumStepActions ()
	{
		return _dicStepActions.Count;
	}
	
	/// <summary>
	/// Returns null, with a warning, for a step that has no record; callers must check the result.
	/// </summary>
	public StepActions GetStepActions (int nStep)
	{
		if ( _dicStepActions.ContainsKey ( nStep ) == false )
		{
			Debug.LogWarning("Step " + nStep + " has no entry");
			return null;
		}

		return _dicStepActions[nStep];
	}
	
	/// <summary>
	/// Replaces an existing record for the step instead of failing on the duplicate key.
	/// </summary>
	public void SetStepActions (int nStep, StepActions stepActions)
	{
		if ( _dicStepActions.ContainsKey ( nStep ) )
        {
            _dicStepActions.Remove(nStep);
        }

        _dicStepActions.Add(nStep, stepActions);
    }

    /// <summary>
    /// Rebuilds all records from a message in the layout SendLastMultiplayerStepActions writes.
    /// nSteps gives the count, and each step sits under its number as a string key ("0", "1", ...).
    /// _nStep becomes that count, which is the next step to play.
    /// </summary>
    public void ProcessStoredActions(JSONClass message)
    {
        _dicStepActions = new Dictionary<int, StepActions>();
        _nStep = message["nSteps"].AsInt;
        for(int i = 0; i < _nStep; i++)
        {
            JSONClass step = message[i.ToString()].AsObject;
            var stepObject = new StepActions();
            stepObject.deserialize(step);
            SetStepActions(i, stepObject);
        }
    }

	/// <summary>
	/// Serializes every stored step, not only nStep, into one message keyed by step number, and
	/// adds nSteps and the game name. It stores the message as the current challenge's result and
	/// submits it over the network. nStep only needs to exist in the dictionary.
	/// </summary>
	public void SendLastMultiplayerStepActions (int nStep)
	{
        // Check for null and if step actions are out of bounds
        if (_dicStepActions == null || _dicStepActions.ContainsKey(nStep) == false)
        {
            Debug.LogError("SendLastMultiplayerStepActions(): Can't find last possession step");
            return;
        }

        // Travel through all the step actions 
        JSONClass message = new JSONClass();
        // LastStep is written as "0" first and written again as "1" when any step record has its
        // last-step flag set.
        message.Add("LastStep", "0");
        Debug.Log(message);
        foreach (KeyValuePair<int, StepActions> step in _dicStepActions)
        {
            message.Add(step.Key.ToString(), step.Value.serialize());
            Debug.Log(message);
            if (step.Value._bIsLastStep)
                message.Add("LastStep", "1");
        }
        message.Add("nSteps", _dicStepActions.Count.ToString());
        message.Add("Game", "ultimaPosesion");

        Debug.Log(message);
            
        RalreVio.PersistenceManager.Instance.CurrentChallenge.ChallengerResult = message;
        ApplicationNetwork.Instance.Cmd_SubmitChallengeResult(message);
    }

	
    /// <summary>
    /// Step 0 is always defense. After that, even steps are attack for the challenger and odd steps
    /// are attack for the other side, and a played game flips the result. For example, the
    /// challenger at step 2 gets attack before playing and defense after NotifyGamePlayed; the
    /// other side at step 2 gets defense.
    /// </summary>
    public Mode GetCurrentMode()
    {
        // For the first step, the gamer must be in defense mode (Attack holds no previous data)
        if (_nStep == 0) 
            return Mode.Defense;

        // Evaluate current round mode
        bool bAttack = ((_nStep & 1) == 0);
        if (!_bChallenger) bAttack = !bAttack;
        if (_bCurrentStepGamePlayed) bAttack = !bAttack;

        return bAttack ? Mode.Attack : Mode.Defense;
    }
	
	/// <summary>
	/// Applies the same parity rule to the selected step, but without the step-0 override or the
	/// game-played flip. So for a challenger, step 0 reads as attack here while GetCurrentMode
	/// reports defense.
	/// </summary>
	public Mode GetSelectedMode()
	{
		bool bAttack = ((GetSelectedStep() & 1) == 0);
		if (!_bChallenger) bAttack = !bAttack;
		return bAttack ? Mode.Attack : Mode.Defense;
	}
	
	/// <summary>
	/// Fills the challenged roster for a CPU opponent with five entries, each using RandomTeam's
	/// name and 1 to 3 stars. The int form of Random.Range excludes its upper bound.
	/// </summary>
	public void GenerateRandomCPUSlots ( StepActions stepActions)
	{
		stepActions._listChallengedSlotsTeamNames = new List<string>();
		stepActions._listChallengedSlotsStars = new List<int>();

		for (int i = 0; i < NUM_SLOTS; ++i)
		{
			stepActions._listChallengedSlotsTeamNames.Add(RalreVio.PersistenceManager.Instance.RandomTeam.TeamName);
			stepActions._listChallengedSlotsStars.Add(Random.Range(1,4));
		}
	}
	
	/// <summary>
	/// Draws three different roster slots from 0-4, removing each pick from the pool. With
	/// Random.value 0.5 the first pick is floor(0.5*5)=2, leaving [0,1,3,4]. In Mode.Defense it
	/// also draws an attack position per line and the defensive selections.
	/// </summary>
	public void GenerateRandomCPURound ( StepActions stepActions, Mode playerMode )
	{
		// Generate challenged lines
		List<int> listPosOptions = new List<int>();
		for (int i = 0; i < NUM_SLOTS; ++i)
			listPosOptions.Add(i);
		
		stepActions._listChallengedSlotIndices = new List<int>();
		for (int i = 0; i < 3; ++i)
		{
			int nPlayerIndex = Mathf.FloorToInt(Random.value * (float)listPosOptions.Count);
			int nRandomPos = listPosOptions[nPlayerIndex];
			listPosOptions.RemoveAt(nPlayerIndex);
			stepActions._listChallengedSlotIndices.Add(nRandomPos);
		}

		// Random attack (CPU doesn't select)
		if (playerMode == Mode.Defense)
		{
			stepActions._listChallengedLinePositions = new List<int>();
			
			// Line positions fall in the attack ranges: back is RoundToInt(v*2), giving 0-2;
			// medium adds 3, giving 3-5; forward is RoundToInt(v*3)+6, giving 6-9.
			stepActions._listChallengedLinePositions.Add(Mathf.RoundToInt(Random.value * 2f));
			stepActions._listChallengedLinePositions.Add(Mathf.RoundToInt(Random.value * 2f) + 3);
			stepActions._listChallengedLinePositions.Add(Mathf.RoundToInt(Random.value * 3f) + 6);
		}
	
		// Random defense (CPU doesn't select)
		if (playerMode == Mode.Defense)
		{
			stepActions._listDefensiveSelections = new List<BasketballGameLastPossession.eDefensiveSelect>();
			
			// Random.Range(0,2) returns 0 or 1, which is cast to the enum.
			stepActions._listDefensiveSelections.Add((BasketballGameLastPossession.eDefensiveSelect)Random.Range(0,2));
			stepActions._listDefensiveSelections.Add((BasketballGameLastPossession.eDefensiveSelect)Random.Range(0,2));
			stepActions._listDefensiveSelections.Add((BasketballGameLastPossession.eDefensiveSelect)Random.Range(0,2));
		}
	}
	
	/// <summary>
	/// Copies the current roster into the challenger or challenged lists. Empty slots become a null
	/// team and 0 stars, so there are still five entries.
	/// </summary>
	public void FillSlots ( bool bIsChallenger, StepActions stepActions )
	{
		if (bIsChallenger)
		{
			stepActions._listChallengerSlotsTeamNames = new List<string>();
			stepActions._listChallengerSlotsStars = new List<int>();
			
			for (int i = 0; i < NUM_SLOTS; ++i)
			{
				stepActions._listChallengerSlotsTeamNames.Add(_aPlayerSlotInfo[i]._playerDesc == null ? null : _aPlayerSlotInfo[i]._strTeam);
				stepActions._listChallengerSlotsStars.Add(_aPlayerSlotInfo[i]._playerDesc == null ? 0 : _aPlayerSlotInfo[i]._nStars);
			}
		}
		else
		{
			stepActions._listChallengedSlotsTeamNames = new List<string>();
			stepActions._listChallengedSlotsStars = new List<int>();
			
			for (int i = 0; i < NUM_SLOTS; ++i)
			{
				stepActions._listChallengedSlotsTeamNames.Add(_aPlayerSlotInfo[i]._playerDesc == null ? null : _aPlayerSlotInfo[i]._strTeam);
				stepActions._listChallengedSlotsStars.Add(_aPlayerSlotInfo[i]._playerDesc == null ? 0 : _aPlayerSlotInfo[i]._nStars);
			}
		}
	}

    /// <summary>
    /// Copies the three line slot indices (back, medium, forward) into the chosen side's list.
    /// </summary>
    public void FillSlotIndices(bool bIsChallenger, StepActions stepActions)
    {
        if (bIsChallenger)
        {
            stepActions._listChallengerSlotIndices = new List<int>();
            stepActions._listChallengerSlotIndices.Add ( _aSlotIndices[0] );
            stepActions._listChallengerSlotIndices.Add ( _aSlotIndices[1] );
            stepActions._listChallengerSlotIndices.Add ( _aSlotIndices[2] );
        }
        else
        {
            stepActions._listChallengedSlotIndices = new List<int>();
            stepActions._listChallengedSlotIndices.Add ( _aSlotIndices[0] );
            stepActions._listChallengedSlotIndices.Add ( _aSlotIndices[1] );
            stepActions._listChallengedSlotIndices.Add ( _aSlotIndices[2] );
		}
	}
	
	/// <summary>
	/// Both sides share one selection list, so bIsChallenger does not change where the values go.
	/// </summary>
	public void FillDefensiveSelections ( bool bIsChallenger, StepActions stepActions )
	{
		stepActions._listDefensiveSelections = new List<BasketballGameLastPossession.eDefensiveSelect>();
		stepActions._listDefensiveSelections.Add(_aDefensiveSelections[0]);
		stepActions._listDefensiveSelections.Add(_aDefensiveSelections[1]);
		stepActions._listDefensiveSelections.Add(_aDefensiveSelections[2]);
	}

    /// <summary>
    /// Copies the attack positions that OnClickPlay captured into the chosen side's list.
    /// </summary>
    public void FillAttackPositions(bool bIsChallenger, StepActions stepActions)
    {
        if (bIsChallenger)
        {
            stepActions._listChallengerLinePositions = new List<int>();
            stepActions._listChallengerLinePositions.Add ( _aAttackPositions[0] );
            stepActions._listChallengerLinePositions.Add ( _aAttackPositions[1] );
            stepActions._listChallengerLinePositions.Add ( _aAttackPositions[2] );
        }
        else
        {
            stepActions._listChallengedLinePositions = new List<int>();
            stepActions._listChallengedLinePositions.Add ( _aAttackPositions[0] );
            stepActions._listChallengedLinePositions.Add ( _aAttackPositions[1] );
            stepActions._listChallengedLinePositions.Add ( _aAttackPositions[2] );
		}
	}
	
	/// <summary>
	/// Reads the line positions of the side that produced the record, as marked by
	/// _bSourceIsChallenger.
	/// </summary>
	public Vector3 GetPlayerFieldPosition(Mode eMode, StepActions stepActions, int nLineIndex, Vector3 v3RimPosition)
	{
		if (stepActions._bSourceIsChallenger)
			return GetPlayerPosition (eMode, stepActions._listChallengerLinePositions[nLineIndex], v3RimPosition);
		else
			return GetPlayerPosition (eMode, stepActions._listChallengedLinePositions[nLineIndex], v3RimPosition);
	}
	
	/// <summary>
	/// Attack returns the position's spawn point. Defense returns a point 2 units from that spawn
	/// toward the rim, with the rim's height set to 0. For example, spawn (0,0,0) and rim (0,3,4),
	/// flattened to (0,0,4), give (0,0,2). The attack spawn table is used for both modes.
	/// </summary>
	public Vector3 GetPlayerPosition(Mode eMode, int nAttackIndex, Vector3 v3RimPosition)
	{
		float fDistance = 2f;
		
		Vector3 v3Rim = v3RimPosition;
		v3Rim.y = 0f;
		
		Vector3 v3BasePos = _aPlayerPositionInfosAttack[nAttackIndex]._goSpawnPos.transform.position;
		Vector3 v3DefPos = v3BasePos + (v3Rim-v3BasePos).normalized * fDistance;

		if (eMode == Mode.Attack) return v3BasePos;
		else return v3DefPos;
    }

    /// <summary>
    /// Puts player iTeamPlayerIdx (zero-based) of team sTeam into roster slot iSlot, with stars
    /// iTeamPlayerIdx+1. An unknown team or out-of-range index does nothing. If the same player is
    /// in another slot, a popup is shown; if it is already in this slot, nothing changes. After
    /// filling, any current-mode position that referenced this slot is emptied and its 3D player
    /// destroyed.
    /// </summary>
    private void Slot_SetPlayer(int iSlot, string sTeam, int iTeamPlayerIdx)
    {
        RalreVio.Team team = RalreVio.TeamsData.Instance.getTeam(sTeam);
        if (team != null && iTeamPlayerIdx < team.Players.Length && iTeamPlayerIdx >= 0)
        {
            BasketballPlayerDesc playerDesc = team.Players[iTeamPlayerIdx];
            int nStars = iTeamPlayerIdx + 1;
            int nFoundSlot = FindPlayerInSlots(playerDesc);
            if (nFoundSlot == -1)
            {
                FillPlayerSlot(iSlot, playerDesc, sTeam, nStars);

                if (GetCurrentMode() == Mode.Attack)
                {
                    for (int i = 0; i < _aPlayerPositionInfosAttack.Length; ++i)
                    {
                        if (_aPlayerPositionInfosAttack[i]._nSlotReferenced == iSlot)
                        {
                            _aPlayerPositionInfosAttack[i]._goTaken.SetActive(false);
                            _aPlayerPositionInfosAttack[i]._goAvailable.SetActive(true);
                            if (_aPlayerPositionInfosAttack[i]._goInstancedPlayer != null)
                            {
                                Destroy(_aPlayerPositionInfosAttack[i]._goInstancedPlayer);
                            }
                            _aPlayerPositionInfosAttack[i]._playerSlotUsed = null;
                            CheckEnableDisableAvailableAttackPositions();
                        }
                    }
                }
                else if (GetCurrentMode() == Mode.Defense)
                {
                    for (int i = 0; i < _aPlayerPositionInfosDefense.Length; ++i)
                    {
                        if (_aPlayerPositionInfosDefense[i]._nSlotReferenced == iSlot)
                        {
                            _aPlayerPositionInfosDefense[i]._goTaken.SetActive(false);
                            _aPlayerPositionInfosDefense[i]._goAvailable.SetActive(true);
                            if (_aPlayerPositionInfosDefense[i]._goInstancedPlayer != null)
                            {
                                Destroy(_aPlayerPositionInfosDefense[i]._goInstancedPlayer);
                            }
                            _aPlayerPositionInfosDefense[i]._playerSlotUsed = null;
                            CheckEnableDisableAvailableDefensePositions();
                        }
                    }
                }
            }
            else if (nFoundSlot != iSlot)
            {
                ShowMessageWindow("_GAMELASTPOS_ERROR_TITLEALREADYSELECTED", "_GAMELASTPOS_ERROR_ALREADYSELECTED");
            }
        }
    }

    protected override void Back()
    {
        OnClickBack(null);
    }

    /// <summary>
    /// Looks up UI children by name, builds the roster, the ten attack positions and the three
    /// defense zones, and registers their buttons. Names are numbered from 1 with two digits; for
    /// example, attack index 6 uses the suffix _07. A missing child logs an error and leaves that
    /// entry without its objects.
    /// </summary>
    private void Init()
    {
        _aPlayerSlotInfo = new PlayerSlotInfo[NUM_SLOTS];
		
		for(int i = 0; i < _aPlayerSlotInfo.Length; ++i)
		{
			_aPlayerSlotInfo[i] = new PlayerSlotInfo();
			
			_aPlayerSlotInfo[i]._playerDesc = null;
			
			string strPrefix = PLAYERPREFIX + (i+1);
			GameObject goSlot = GameObjectUtils.SearchForChildByGameObject(gameObject, strPrefix);
			if(goSlot != null)
			{
				_aPlayerSlotInfo[i]._idx = i;
                _aPlayerSlotInfo[i]._attackSlotIdx = -1;
                _aPlayerSlotInfo[i]._defenseSlotIdx = -1;
                _aPlayerSlotInfo[i]._defenseType = BasketballGameLastPossession.eDefensiveSelect.NONE;
				_aPlayerSlotInfo[i]._labelName = GameObjectUtils.SearchForChildByGameObject(goSlot, "Lbl_Name").GetComponent<UILabel>();
				_aPlayerSlotInfo[i]._spriteTeam = GameObjectUtils.SearchForChildByGameObject(goSlot, "Team").GetComponent<UISprite>();
				_aPlayerSlotInfo[i]._goStatsLabelsActive = GameObjectUtils.SearchForChildByGameObject(goSlot, "Active");
				_aPlayerSlotInfo[i]._spriteFillDefense = GameObjectUtils.SearchForChildByGameObject(goSlot, "Fll_Defense").GetComponent<UISprite>();
				_aPlayerSlotInfo[i]._spriteFillJump = GameObjectUtils.SearchForChildByGameObject(goSlot, "Fll_Jump").GetComponent<UISprite>();
				_aPlayerSlotInfo[i]._spriteFillShoot = GameObjectUtils.SearchForChildByGameObject(goSlot, "Fll_Shoot").GetComponent<UISprite>();
				_aPlayerSlotInfo[i]._spriteFillSpeed = GameObjectUtils.SearchForChildByGameObject(goSlot, "Fll_Speed").GetComponent<UISprite>();
				_aPlayerSlotInfo[i]._spriteStar1 = GameObjectUtils.SearchForChildByGameObject(goSlot, "Star_1");
				_aPlayerSlotInfo[i]._spriteStar2 = GameObjectUtils.SearchForChildByGameObject(goSlot, "Star_2");
				_aPlayerSlotInfo[i]._spriteStar3 = GameObjectUtils.SearchForChildByGameObject(goSlot, "Star_3");
			}
			else
			{    
				Debug.LogError("Player object \"" + strPrefix + "\" not found");
			}
		}
		_selectedFieldPos = -1;
		_nLastSelectedPlayerSlot = -1;

		HilightDefenseLine(PlayerPosition.LineNone);
		HilightAttackLine(PlayerPosition.LineNone);
		
		_aSlotIndices = new int[3];
		for(int i=0;i<3;++i)
			_aSlotIndices[i] = -1;
		// Runs after _aSlotIndices exists, because UpdateSlotColors reads it.
		UpdateSlotColors(false);

		_aPlayerPositionInfosAttack = new PlayerPositionInfo[10];
		_aAttackPositions = new int[3];
		
		for(int i = 0; i < _aPlayerPositionInfosAttack.Length; ++i)
		{
			_aPlayerPositionInfosAttack[i] = new PlayerPositionInfo();
			
			string strPrefix = (i + 1) < 10 ? ("_0" + (i + 1)) : ("_" + (i + 1));

			string strPosPrefix = PLAYERATTACKPREFIX + strPrefix;
			GameObject goSlot = GameObjectUtils.SearchForChildByGameObject(_panelAttack, strPosPrefix);
			if(goSlot != null)
			{
				// Attack indices 0-2 are back, 3-5 medium and 6-9 forward. The same split appears
				// in GetAttackLine, GetFilledPlayerPositionInfo,
				// CheckEnableDisableAvailableAttackPositions and IsPlayerPositionOccupiedAttack,
				// so a change here must be mirrored there.
				PlayerPosition ePlayerPos = PlayerPosition.LineBack;
				if ( i < 3 )
					ePlayerPos = PlayerPosition.LineBack;
				else if ( i >= 3 && i <= 5 )
					ePlayerPos = PlayerPosition.LineMedium;
				else
					ePlayerPos = PlayerPosition.LineForward;
				
				string strButtonBackPrefix = "Btn_Back" + strPrefix;
				string strButtonOrangePrefix = "Btn_Orange" + strPrefix;

				_aPlayerPositionInfosAttack[i]._ePosition = ePlayerPos;
				_aPlayerPositionInfosAttack[i]._goTaken = GameObjectUtils.SearchForChildByGameObject(goSlot, "Active");
				_aPlayerPositionInfosAttack[i]._goAvailable = GameObjectUtils.SearchForChildByGameObject(goSlot, "Available");
				_aPlayerPositionInfosAttack[i]._goButtonRemove = GameObjectUtils.SearchForChildByGameObject(goSlot, strButtonBackPrefix);
				_aPlayerPositionInfosAttack[i]._goButtonTake = GameObjectUtils.SearchForChildByGameObject(goSlot, strButtonOrangePrefix);
				_aPlayerPositionInfosAttack[i]._goSpawnPos = GameObjectUtils.SearchForChildByGameObject(_root3DAttack, PLAYERFIELDPREFIX + strPrefix);
				_aPlayerPositionInfosAttack[i]._goInstancedPlayer = null;
				_aPlayerPositionInfosAttack[i]._nSlotReferenced = -1;
				_aPlayerPositionInfosAttack[i]._playerSlotUsed = null;
				_aPlayerPositionInfosAttack[i]._nPlayerPositionIndex = i;
				_aPlayerPositionInfosAttack[i]._listDefensiveTweeners = new List<UITweener>();
				_aPlayerPositionInfosAttack[i]._spriteFillDefensiveAbility = null;
				_aPlayerPositionInfosAttack[i]._labelDefensiveAction = null;
                _aPlayerPositionInfosAttack[i]._buttonIntercept = null;
                _aPlayerPositionInfosAttack[i]._buttonSteal = null;
                _aPlayerPositionInfosAttack[i]._buttonBlock = null;

				RegisterOnClickEvent(strButtonBackPrefix, OnClickPlayerRemoveFromPosition);
				RegisterOnClickEvent(strButtonOrangePrefix, OnClickPlayerPlaceOnField);
			}
			else
			{
				Debug.LogError("Player attack position \"" + strPosPrefix + "\" not found");
			}
		}
		
		RegisterOnClickEvent(_showAttackLine1.name, OnClickPlayerPlaceOnFieldOutside);
		RegisterOnClickEvent(_showAttackLine2A.name, OnClickPlayerPlaceOnFieldOutside);
		RegisterOnClickEvent(_showAttackLine2B.name, OnClickPlayerPlaceOnFieldOutside);
		RegisterOnClickEvent(_showAttackLine3.name, OnClickPlayerPlaceOnFieldOutside);
		
		_aPlayerPositionInfosDefense = new PlayerPositionInfo[3];
		_aDefensiveSelections = new BasketballGameLastPossession.eDefensiveSelect[3];

        _aDefenseButtons.Clear();
        for (int i = 0; i < _aPlayerPositionInfosDefense.Length; ++i)
		{
			_aPlayerPositionInfosDefense[i] = new PlayerPositionInfo();
			
			// Zones start at INTERCEPT, but _DoSelectFieldPosition resets a zone to NONE when it
			// is selected.
			_aDefensiveSelections[i] = BasketballGameLastPossession.eDefensiveSelect.INTERCEPT;
			
			string strPrefix = (i + 1) < 10 ? ("_0" + (i + 1)) : ("_" + (i + 1));

			string strPosPrefix = PLAYERDEFENSEPREFIX + strPrefix;
			GameObject goSlot = GameObjectUtils.SearchForChildByGameObject(_panelDefense, strPosPrefix);
			if(goSlot != null)
			{
				PlayerPosition ePlayerPos = PlayerPosition.LineBack;
				if ( i == 0 )
					ePlayerPos = PlayerPosition.LineBack;
				else if ( i == 1 )
					ePlayerPos = PlayerPosition.LineMedium;
				else if ( i == 2 )
					ePlayerPos = PlayerPosition.LineForward;
				
				string strButtonBackPrefix = "Btn_Back_Def" + strPrefix;
				string strButtonOrangePrefix = "Btn_Orange_Def" + strPrefix;

				_aPlayerPositionInfosDefense[i]._ePosition = ePlayerPos;
				_aPlayerPositionInfosDefense[i]._goTaken = GameObjectUtils.SearchForChildByGameObject(goSlot, "Active");
				_aPlayerPositionInfosDefense[i]._goAvailable = GameObjectUtils.SearchForChildByGameObject(goSlot, "Inactive");
				_aPlayerPositionInfosDefense[i]._goButtonRemove = GameObjectUtils.SearchForChildByGameObject(goSlot, strButtonBackPrefix);
				_aPlayerPositionInfosDefense[i]._goButtonTake = GameObjectUtils.SearchForChildByGameObject(goSlot, strButtonOrangePrefix);
				_aPlayerPositionInfosDefense[i]._goSpawnPos = GameObjectUtils.SearchForChildByGameObject(_root3DDefense, PLAYERFIELDPREFIX + strPrefix);
				_aPlayerPositionInfosDefense[i]._goInstancedPlayer = null;
				_aPlayerPositionInfosDefense[i]._nSlotReferenced = -1;
				_aPlayerPositionInfosDefense[i]._playerSlotUsed = null;
				_aPlayerPositionInfosDefense[i]._nPlayerPositionIndex = i;
				_aPlayerPositionInfosDefense[i]._listDefensiveTweeners = new List<UITweener>();
				_aPlayerPositionInfosDefense[i]._spriteFillDefensiveAbility = GameObjectUtils.SearchForChildByGameObject(goSlot, "Fll_Hability").GetComponent<UISprite>();
				_aPlayerPositionInfosDefense[i]._labelDefensiveAction = GameObjectUtils.SearchForChildByGameObject(goSlot, "Lbl_Action").GetComponent<UILabel>();
				// Tweener list order is Bloqueo, Robo, Tapon. They are enabled when a player is
				// placed and reset when the player is removed.
				_aPlayerPositionInfosDefense[i]._listDefensiveTweeners.Add(GameObjectUtils.SearchForChildByGameObject(goSlot, "Bloqueo" + strPrefix).GetComponent<TweenRotation>());
                _aPlayerPositionInfosDefense[i]._listDefensiveTweeners.Add(GameObjectUtils.SearchForChildByGameObject(goSlot, "Robo" + strPrefix).GetComponent<TweenRotation>());
                _aPlayerPositionInfosDefense[i]._listDefensiveTweeners.Add(GameObjectUtils.SearchForChildByGameObject(goSlot, "Tapon" + strPrefix).GetComponent<TweenRotation>());
                _aPlayerPositionInfosDefense[i]._buttonIntercept = GameObjectUtils.SearchForChildByGameObject(goSlot, "Btn_Bloqueo" + strPrefix).GetComponent<UIButton>();
                _aPlayerPositionInfosDefense[i]._buttonSteal = GameObjectUtils.SearchForChildByGameObject(goSlot, "Btn_Robo" + strPrefix).GetComponent<UIButton>();
                _aPlayerPositionInfosDefense[i]._buttonBlock = GameObjectUtils.SearchForChildByGameObject(goSlot, "Btn_Tapon" + strPrefix).GetComponent<UIButton>();

				RegisterOnClickEvent(strButtonBackPrefix, OnClickPlayerRemoveFromPosition);
				RegisterOnClickEvent(strButtonOrangePrefix, OnClickPlayerPlaceOnField);
				
				// The action toggles use change events rather than clicks, so
				// OnClickChooseDefensiveAction also runs when a toggle turns off and checks the
				// toggle's value.
				RegisterOnChangeEvent("Btn_Bloqueo" + strPrefix, OnClickChooseDefensiveAction);
                RegisterOnChangeEvent("Btn_Robo" + strPrefix, OnClickChooseDefensiveAction);
				RegisterOnChangeEvent("Btn_Tapon" + strPrefix, OnClickChooseDefensiveAction);

                // Toggles are searched from the screen root and appended three per zone, which
                // gives the layout OnEnable indexes.
                GameObject go = GameObjectUtils.SearchForChildByGameObject(gameObject, "Btn_Bloqueo" + strPrefix);
                _aDefenseButtons.Add(go.GetComponent<UIToggle>());
                go = GameObjectUtils.SearchForChildByGameObject(gameObject, "Btn_Robo" + strPrefix);
                _aDefenseButtons.Add(go.GetComponent<UIToggle>());
                go = GameObjectUtils.SearchForChildByGameObject(gameObject, "Btn_Tapon" + strPrefix);
                _aDefenseButtons.Add(go.GetComponent<UIToggle>());

			}
			else
			{
				Debug.LogError("Player defense position \"" + strPosPrefix + "\" not found");
			}
		}
		
		RegisterOnClickEvent(_showDefenseLine1.name, OnClickPlayerPlaceOnFieldOutside);
		RegisterOnClickEvent(_showDefenseLine2A.name, OnClickPlayerPlaceOnFieldOutside);
		RegisterOnClickEvent(_showDefenseLine2B.name, OnClickPlayerPlaceOnFieldOutside);
		RegisterOnClickEvent(_showDefenseLine3.name, OnClickPlayerPlaceOnFieldOutside);


        _bInitialized = true;

	}

    /// <summary>
    /// Empties all five roster slots, resetting the label, logo, bars and stars of each.
    /// </summary>
    void ClearSlots()
    {
        for (int i = 0; i < _aPlayerSlotInfo.Length; ++i)
        {
            FillPlayerSlot(i, null, string.Empty, -1);
        }

    }

    /// <summary>
    /// Sets the step, then shows the log button only if a record exists. It then either clears the
    /// roster or leaves it, rebuilding it in multiplayer from step 2. It empties every attack and
    /// defense position and clears the highlights, the selection and the line slot indices. The
    /// rebuild reads the side's first round: step 0 for the challenger, step 1 for the other side.
    /// </summary>
    void StartRound ( int nStep, bool bClearSlots, bool bResetStepGamePlayed)
	{
		_nStep = nStep;
       
		bool bHasLog = false;

		if (_dicStepActions != null)
		{
			if (_dicStepActions.Keys.Count > 0)
			{
				bHasLog = true;
			}
		}

		_colliderLog.enabled = bHasLog;
		_colliderLog.gameObject.SetActive(bHasLog);
		if (bClearSlots)
		{
            ClearSlots();
		}
		else
		{
			if (_bMultiplayer)
			{
				if (_nStep > 1)
				{
					for (int i = 0; i < _aPlayerSlotInfo.Length; ++i)
					{
						if ( _bChallenger )
						{
							if (_dicStepActions[0]._listChallengerSlotsTeamNames[i] == null)
							{
								FillPlayerSlot(i, null, string.Empty, -1);
							}
							else
							{
								string strTeam = _dicStepActions[0]._listChallengerSlotsTeamNames[i];
								int nStars = _dicStepActions[0]._listChallengerSlotsStars[i];
								// Stored stars count from one, so 3 stars selects Players[2].
								FillPlayerSlot(
									i,
									RalreVio.TeamsData.Instance.getTeam(strTeam).Players[nStars-1],
									strTeam,
									nStars
									);
							}
						}
						else
						{
							if (_dicStepActions[1]._listChallengedSlotsTeamNames[i] == null)
							{
								FillPlayerSlot(i, null, string.Empty, -1);
							}
							else
							{
								string strTeam = _dicStepActions[1]._listChallengedSlotsTeamNames[i];
								int nStars = _dicStepActions[1]._listChallengedSlotsStars[i];
								FillPlayerSlot(
									i,
									RalreVio.TeamsData.Instance.getTeam(strTeam).Players[nStars-1],
									strTeam,
									nStars
									);
							}
						}
					}
				}
			}
		}

		for (int i = 0; i < _aPlayerPositionInfosDefense.Length; ++i)
		{
			_aPlayerPositionInfosDefense[i]._goTaken.SetActive(false);
			_aPlayerPositionInfosDefense[i]._goAvailable.SetActive(true);
			if(_aPlayerPositionInfosDefense[i]._goInstancedPlayer != null)
			{
				Destroy(_aPlayerPositionInfosDefense[i]._goInstancedPlayer);
			}
			_aPlayerPositionInfosDefense[i]._nSlotReferenced = -1;
			_aPlayerPositionInfosDefense[i]._playerSlotUsed = null;
		}
		_selectedFieldPos = -1;
		
		HilightDefenseLine(PlayerPosition.LineNone);
		
		for (int i = 0; i < _aPlayerPositionInfosAttack.Length; ++i)
		{
			_aPlayerPositionInfosAttack[i]._goTaken.SetActive(false);
			_aPlayerPositionInfosAttack[i]._goAvailable.SetActive(true);
			if(_aPlayerPositionInfosAttack[i]._goInstancedPlayer != null)
			{
				Destroy(_aPlayerPositionInfosAttack[i]._goInstancedPlayer);
			}
			_aPlayerPositionInfosAttack[i]._nSlotReferenced = -1;
			_aPlayerPositionInfosAttack[i]._playerSlotUsed = null;
		}
		
		HilightAttackLine(PlayerPosition.LineNone);
		
		for(int i=0; i<3;++i)
			_aSlotIndices[i] = -1;
		UpdateSlotColors(false);

        // ResetStep passes false here, so a round replayed after its game keeps the flipped mode;
        // StartGame and NextStep pass true.
        if ( bResetStepGamePlayed)
		    _bCurrentStepGamePlayed = false;
		
		Debug.Log("Last possession step switched to " + _nStep + " Mode = " + GetCurrentMode());
	}
	
	/// <summary>
	/// Writes a roster slot and its UI. A null playerDesc clears the name and bars, and an empty
	/// team string shows the void sprite. Stats are divided by 100 to get fill amounts, so Defense
	/// 75 fills 0.75. Only the star object equal to nStars is shown, so 0 or -1 shows none. At
	/// three filled slots the help text switches to strategy and the strategy tutorial may show.
	/// </summary>
	void FillPlayerSlot(int nSlot, BasketballPlayerDesc playerDesc, string strTeam, int nStars)
	{
		_aPlayerSlotInfo[nSlot]._playerDesc = playerDesc;
		_aPlayerSlotInfo[nSlot]._strTeam = strTeam;
		
		_aPlayerSlotInfo[nSlot]._labelName.text = playerDesc == null ? string.Empty : playerDesc.Name;		
		_aPlayerSlotInfo[nSlot]._spriteTeam.spriteName = (strTeam.Length == 0 ? SPRITEVOID : RalreVio.TeamsData.Instance.getTeam(strTeam).Logo);
		
		_aPlayerSlotInfo[nSlot]._goStatsLabelsActive.SetActive(false);
		
		_aPlayerSlotInfo[nSlot]._spriteFillDefense.fillAmount = playerDesc == null ? 0f : playerDesc.Defense/100f;
		_aPlayerSlotInfo[nSlot]._spriteFillJump.fillAmount = playerDesc == null ? 0f : playerDesc.Jump/100f;
		_aPlayerSlotInfo[nSlot]._spriteFillShoot.fillAmount = playerDesc == null ? 0f : playerDesc.Shoot/100f;
		_aPlayerSlotInfo[nSlot]._spriteFillSpeed.fillAmount = playerDesc == null ? 0f : playerDesc.Speed/100f;
		
		_aPlayerSlotInfo[nSlot]._nStars = nStars;
		_aPlayerSlotInfo[nSlot]._spriteStar1.SetActive(nStars == 1 ? true : false);
		_aPlayerSlotInfo[nSlot]._spriteStar2.SetActive(nStars == 2 ? true : false);
		_aPlayerSlotInfo[nSlot]._spriteStar3.SetActive(nStars == 3 ? true : false);
		
		int nFilledSlotCount = 0;
		for(int i = 0; i < _aPlayerSlotInfo.Length; ++i)
		{
			if (i != nSlot)
				_aPlayerSlotInfo[i]._goStatsLabelsActive.SetActive(false);
			if (_aPlayerSlotInfo[i]._playerDesc != null)
				nFilledSlotCount++;
		}
		
		if (nFilledSlotCount >= 3)
		{
			_lblTextHelp.text = Localization.Get("_LP_SET_STRATEGY");
		    if (TutorialManager.Instance.ShowTutorialPopup("_TUTORIAL_LP_STRATEGY_TITLE", "_TUTORIAL_LP_STRATEGY", GameManager.eGameType._Possession))
            {
				_handHelper.SetActive(true);
				_handHelper.transform.localPosition = new Vector3(-170f, -215f, 0f);
			}
		}
	}
	
	/// <summary>
	/// Matches descriptors by reference and returns the first slot holding that descriptor, or -1.
	/// Called with null, it returns the first empty slot.
	/// </summary>
	int FindPlayerInSlots (BasketballPlayerDesc playerDesc)
	{
		for(int i = 0; i < _aPlayerSlotInfo.Length; ++i)
		{
            if(_aPlayerSlotInfo[i]._playerDesc == playerDesc)
            {
				return i;
			}
		}
		return -1;
	}
	
    /// <summary>
    /// Clicking the background cancels any pending position selection and turns off the line
    /// highlights.
    /// </summary>
    void OnClickBackground ( GameObject go )
    {
		Debug.Log("Background");
		
		_selectedFieldPos = -1;
		HilightAttackLine(PlayerPosition.LineNone);
		HilightDefenseLine(PlayerPosition.LineNone);
	}
	
    /// <summary>
    /// Asks for confirmation before leaving; BackConfirmed receives the result.
    /// </summary>
    void OnClickBack( GameObject go )
	{
        Screen_DialogBehaviour.StartDialog("", "_EXIT_GAME_CONFIRMATION", BackConfirmed, Screen_DialogBehaviour.eDialogFlags.ShowYes, 730, 516);
        AudioManager.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false);

    }

	/// <summary>
	/// Any result other than CANCEL returns to the main screen, clearing the screen stack and
	/// restarting the menu music.
	/// </summary>
	void BackConfirmed( Screen_DialogBehaviour.eDialogResult result )
	{
		if ( result == Screen_DialogBehaviour.eDialogResult.CANCEL )
			return;

        _nLastSelectedPlayerSlot = -1;

		GameScreenManager.Instance.GotoScreen ( (int)GameScreenManager.ScreenID.Main, 0, ScreenActions.GotoScreenInfo.GotoScreenMode.PUSH_Remove_All, 1, ScreenActions.GotoScreenInfo.ModalMode.None, -1);

        AudioManager.Instance.StopChannel(GlobalParams._sndChannelMenuMusic, false);
        AudioManager.Instance.CreateAudioAndPlay(GlobalParams._sndMenuMusicLoop01, GlobalParams._sndChannelMenuMusic, false, null, true);
    }
	
    /// <summary>
    /// Shows a step button for each recorded step from 1 to 8; step 0 has no button. When there is
    /// no step dictionary, every button is hidden.
    /// </summary>
    void OnClickLog( GameObject go )
	{
        AudioManager.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false);

		for (int i = 1; i < MAX_STEPS; ++i)
		{
			GameObject goBtnStep = GameObjectUtils.SearchForChildByGameObject(gameObject, "Btn_Step" + i);
			if (goBtnStep != null && _dicStepActions != null)
			{
				goBtnStep.SetActive(_dicStepActions.ContainsKey(i));
                goBtnStep.collider.enabled = true;
            }
			else if (goBtnStep != null)
			{
				goBtnStep.SetActive(false);
			}
		}
		
		_panelLog.gameObject.SetActive(true);
	}
	
    void OnClickLogClose( GameObject go )
	{
        AudioManager.Instance.CreateAudioAndPlay(GlobalParams._sndMenuBack, GlobalParams._sndChannelMenuFX, false);
		
		_panelLog.gameObject.SetActive(false);
	}
	
    /// <summary>
    /// The button name's last character minus 48 (the code of '0') gives the step, so Btn_Step4
    /// selects step 4. This marks a replay, pushes the HUD and, if that succeeds, opens the game
    /// board.
    /// </summary>
    void OnClickStepLog( GameObject go )
    {
        AudioManager.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false);
        AudioManager.Instance.StopChannel(GlobalParams._sndChannelMenuMusic, false);
        
        _nSelectedStep = go.name[go.name.Length-1] - 48;
		_bIsRepetition = true;
		if (!GameScreenManager.Instance.GotoScreen ( (int)GameScreenManager.ScreenID.HUDLastPossession, 0, ScreenActions.GotoScreenInfo.GotoScreenMode.PUSH_Top, 1, ScreenActions.GotoScreenInfo.ModalMode.None, -1))
			return;
		GameScreenManager.Instance.GotoScreen( (int)GameScreenManager.ScreenID.GameLastPossession, (int)GameScreenManager.ChannelID.GameBoard, ScreenActions.GotoScreenInfo.GotoScreenMode.PUSH_Remove_All, 1, ScreenActions.GotoScreenInfo.ModalMode.None, -1);
    }
	
	/// <summary>
	/// Collects, per team, the zero-based player indices already in the roster (stars minus one)
	/// and passes them to the team dialog to disable. For example, a slot with team T and 2 stars
	/// disables T's index 1. It also registers this screen as the dialog's source.
	/// </summary>
	private void _ShowSelectPlayerScreen()
	{
		Dictionary<string, List<int>> dicDisabledSlots = new Dictionary<string, List<int>>();
		foreach(PlayerSlotInfo slotInfo in _aPlayerSlotInfo)
		{
			if (slotInfo != null && slotInfo._strTeam != null && slotInfo._nStars > 0)
			{
				if (!dicDisabledSlots.ContainsKey(slotInfo._strTeam))
					dicDisabledSlots[slotInfo._strTeam] = new List<int>();
				dicDisabledSlots[slotInfo._strTeam].Add(slotInfo._nStars-1);
			}
		}
		Screen_TeamBehaviour.ShowDialog(ScreenActions.GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current, ScreenActions.ScreenAction.ScreenActionID.Transition_Center, null, null, dicDisabledSlots);
		GameScreenManager.Instance.GetScreen((int)GameScreenManager.ScreenID.SelectTeam).GetComponent<Screen_TeamBehaviour>().SetSourceScreen(this);
	}
	
    /// <summary>
    /// Player_03 gives the digit 3; subtracting one gives slot index 2.
    /// </summary>
    void OnClickPlayerSlot( GameObject go )
	{
		int nSlotIdx = (go.name[go.name.Length-1] - 48) - 1;
		_DoSelectPlayerSlot(nSlotIdx);
	}
	
	/// <summary>
	/// With no position selected, opens team selection for the slot, but only in steps 0 and 1.
	/// With a position selected, places the slot's player there: it spawns the 3D model on the
	/// player layer under this screen, links the position and the slot, and records the slot on the
	/// position's line. An empty slot or an already placed player cancels the placement. The
	/// selection is cleared in every case.
	/// </summary>
	private void _DoSelectPlayerSlot ( int slotIdx )
	{
		if (GetCurrentMode() == Mode.Attack)
		{
			if(_selectedFieldPos == -1)
			{
				if(_nStep >= 2)
					return;
				
				_ShowSelectPlayerScreen();
				
				_nLastSelectedPlayerSlot = slotIdx;
			}
			else
			{
				AudioManager.Instance.CreateAudioAndPlay(GlobalParams._sndMenuSelectionChange, GlobalParams._sndChannelMenuFX, false);
				
				if(_aPlayerSlotInfo[slotIdx]._playerDesc == null)
				{
					UpdateSlotColors(false);
				}
				else
				{
					// bSameTeam is true when this slot's player already holds a position in the
					// current mode; each player can hold only one position.
					bool bSameTeam = IsPlayerAlreadyPlaced(_aPlayerSlotInfo[slotIdx]._playerDesc);
					
					if(!bSameTeam)
					{
						PlayerPositionInfo playerPosInfo = _aPlayerPositionInfosAttack[_selectedFieldPos];
						
						_aPlayerSlotInfo[slotIdx]._attackSlotIdx = _selectedFieldPos;
						
						if(playerPosInfo._goAvailable.activeSelf)
						{
							playerPosInfo._goAvailable.SetActive(false);
							playerPosInfo._goTaken.SetActive(true);
						}
						playerPosInfo._goInstancedPlayer = RalreVio.BasketballPlayer.InstantiatePlayer
							(
								_aPlayerSlotInfo[slotIdx]._playerDesc,
								RalreVio.TeamsData.Instance.getTeam(_aPlayerSlotInfo[slotIdx]._strTeam),
	                            playerPosInfo._goSpawnPos.transform.position, playerPosInfo._goSpawnPos.transform.rotation
							);
						GameObjectUtils.SetLayerRecursively(playerPosInfo._goInstancedPlayer, LayerMask.NameToLayer(PlayerLayerName));
						playerPosInfo._goInstancedPlayer.transform.parent = transform;
						
						playerPosInfo._nSlotReferenced = slotIdx;
						playerPosInfo._playerSlotUsed = _aPlayerSlotInfo[slotIdx];
						
						_aSlotIndices[PlayerPositionToIndex(playerPosInfo._ePosition)] = slotIdx;
						

						CheckEnableDisableAvailableAttackPositions();
						UpdateSlotColors(false);
					}
					else
					{
						ShowMessageWindow("_GAMELASTPOS_ERROR_TITLEALREADYPLACED", "_GAMELASTPOS_ERROR_ALREADYPLACED");
					}
				}
				
				_selectedFieldPos = -1;
				HilightAttackLine(PlayerPosition.LineNone);
			}
		}
		else if (GetCurrentMode() == Mode.Defense)
		{
			if(_selectedFieldPos == -1)
			{
				if(_nStep >= 2)
					return;
				
				_ShowSelectPlayerScreen();
				
				_nLastSelectedPlayerSlot = slotIdx;
			}
			else
			{
				if(_aPlayerSlotInfo[slotIdx]._playerDesc == null)
				{
					UpdateSlotColors(false);
				}
				else
				{
					bool bSameTeam = IsPlayerAlreadyPlaced(_aPlayerSlotInfo[slotIdx]._playerDesc);
					
					if(!bSameTeam)
					{
						PlayerPositionInfo playerPosInfo = _aPlayerPositionInfosDefense[_selectedFieldPos];
						
						_aPlayerSlotInfo[slotIdx]._defenseSlotIdx = _selectedFieldPos;
						
						if(playerPosInfo._goAvailable.activeSelf)
						{
							playerPosInfo._goAvailable.SetActive(false);
							playerPosInfo._goTaken.SetActive(true);
						}
						playerPosInfo._goInstancedPlayer = RalreVio.BasketballPlayer.InstantiatePlayer
							(
								_aPlayerSlotInfo[slotIdx]._playerDesc,
								RalreVio.TeamsData.Instance.getTeam(_aPlayerSlotInfo[slotIdx]._strTeam),
								playerPosInfo._goSpawnPos.transform.position, playerPosInfo._goSpawnPos.transform.rotation
							);

						GameObjectUtils.SetLayerRecursively(playerPosInfo._goInstancedPlayer, LayerMask.NameToLayer(PlayerLayerName));
						playerPosInfo._goInstancedPlayer.transform.parent = transform;
						
						playerPosInfo._nSlotReferenced = slotIdx;
						playerPosInfo._playerSlotUsed = _aPlayerSlotInfo[slotIdx];
						
						int posIdx = playerPosInfo._nPlayerPositionIndex;
						// Each zone's skill bars copy the slot's stats: block uses jump, steal
						// uses speed and intercept uses defense.
						_blockFillSkills[posIdx].fillAmount = _aPlayerSlotInfo[slotIdx]._spriteFillJump.fillAmount;
						_stealFillSkills[posIdx].fillAmount = _aPlayerSlotInfo[slotIdx]._spriteFillSpeed.fillAmount;
						_interceptFillSkills[posIdx].fillAmount = _aPlayerSlotInfo[slotIdx]._spriteFillDefense.fillAmount;
						
						_aSlotIndices[PlayerPositionToIndex(playerPosInfo._ePosition)] = slotIdx;
						
						foreach(UITweener eTween in playerPosInfo._listDefensiveTweeners)
						{
							eTween.enabled = true;
						}
						
						CheckEnableDisableAvailableDefensePositions();
						UpdateSlotColors(false);
					}
					else
					{
						ShowMessageWindow("_GAMELASTPOS_ERROR_TITLEALREADYPLACED", "_GAMELASTPOS_ERROR_ALREADYPLACED");
					}
				}
				
				_selectedFieldPos = -1;
				HilightDefenseLine(PlayerPosition.LineNone);
			}
		}
	}
	
	/// <summary>
	/// Zone clicks play a sound. During defense, they hide the tutorial hand when the step-2
	/// strategy tutorial shows.
	/// </summary>
	public void OnClickDefensiveZone1()
	{
        AudioManager.Instance.CreateAudioAndPlay(GlobalParams._sndMenuSelectionChange, GlobalParams._sndChannelMenuFX, false);
		if (GetCurrentMode() == Mode.Defense && TutorialManager.Instance.ShowTutorialPopup("_TUTORIAL_LP_STRATEGY_TITLE", "_TUTORIAL_LP_DEFENSE_STRATEGY_STEP2", GameManager.eGameType._Possession))
        {
			_handHelper.SetActive(false);
		}
	}

    public void OnClickDefensiveZone2()
    {
        AudioManager.Instance.CreateAudioAndPlay(GlobalParams._sndMenuSelectionChange, GlobalParams._sndChannelMenuFX, false);
		if (GetCurrentMode() == Mode.Defense && TutorialManager.Instance.ShowTutorialPopup("_TUTORIAL_LP_STRATEGY_TITLE", "_TUTORIAL_LP_DEFENSE_STRATEGY_STEP2", GameManager.eGameType._Possession))
        {
			_handHelper.SetActive(false);
		}
	}

    public void OnClickDefensiveZone3()
    {
        AudioManager.Instance.CreateAudioAndPlay(GlobalParams._sndMenuSelectionChange, GlobalParams._sndChannelMenuFX, false);
        if (GetCurrentMode() == Mode.Defense && TutorialManager.Instance.ShowTutorialPopup("_TUTORIAL_LP_STRATEGY_TITLE", "_TUTORIAL_LP_DEFENSE_STRATEGY_STEP2", GameManager.eGameType._Possession))
        {
			_handHelper.SetActive(false);
		}
    }

    void OnClickPlayerPlaceOnField ( GameObject go )
    {
        // Reads the last two characters as a two-digit number and subtracts one: Btn_Orange_07
        // gives 6, and Btn_Orange_Def_02 gives 1.
        int nFieldPosIdx = ((go.name[go.name.Length-2] - 48) * 10) + (go.name[go.name.Length-1] - 48) - 1;
		_DoSelectFieldPosition( nFieldPosIdx );
	}
	
	/// <summary>
	/// Marks a position as waiting for a player, highlights its line and makes its take button the
	/// pulsing sprite. In defense it also resets the zone's action to NONE and switches all three
	/// toggles off, allowing none to be on, so the action must be chosen again. The slot colors
	/// then enter selection mode, where filled slots not yet on a line pulse.
	/// </summary>
	private void _DoSelectFieldPosition( int fieldPosIdx )
	{
        AudioManager.Instance.CreateAudioAndPlay(GlobalParams._sndMenuClick, GlobalParams._sndChannelMenuFX, false);
		
		if ( GetCurrentMode() == Mode.Defense )
        {
            if (TutorialManager.Instance.ShowTutorialPopup("_TUTORIAL_LP_STRATEGY_TITLE", "_TUTORIAL_LP_DEFENSE_STRATEGY_STEP1", GameManager.eGameType._Possession))
            {
                _handHelper.SetActive(true);
                _handHelper.transform.position = _playerSlots[1].transform.position;
            }
        }
		else
        {
			if (TutorialManager.Instance.ShowTutorialPopup("_TUTORIAL_LP_STRATEGY_TITLE", "_TUTORIAL_LP_ATTACK_STRATEGY_STEP1", GameManager.eGameType._Possession))
            {
                _handHelper.SetActive(false);
            }
        }

        _selectedFieldPos = fieldPosIdx;

		if ( GetCurrentMode() == Mode.Attack )
		{
			HilightAttackLine(GetAttackLine(_selectedFieldPos));

			if (_spriteSelectedPos != null)
				_spriteSelectedPos.alpha = 1f;
			_spriteSelectedPos = _aPlayerPositionInfosAttack[_selectedFieldPos]._goButtonTake.GetComponent<UISprite>();
		}
		else if(GetCurrentMode() == Mode.Defense)
		{
			HilightDefenseLine(GetDefenseLine(_selectedFieldPos));
			
			if (_spriteSelectedPos != null)
				_spriteSelectedPos.alpha = 1f;
			_spriteSelectedPos = _aPlayerPositionInfosDefense[_selectedFieldPos]._goButtonTake.GetComponent<UISprite>();
			
			_aDefensiveSelections[_selectedFieldPos] = BasketballGameLastPossession.eDefensiveSelect.NONE;
			_aPlayerPositionInfosDefense[_selectedFieldPos]._labelDefensiveAction.gameObject.SetActive(false);
			_aPlayerPositionInfosDefense[_selectedFieldPos]._buttonIntercept.GetComponent<UIToggle>().optionCanBeNone = true;
			_aPlayerPositionInfosDefense[_selectedFieldPos]._buttonIntercept.GetComponent<UIToggle>().value = false;
			_aPlayerPositionInfosDefense[_selectedFieldPos]._buttonSteal.GetComponent<UIToggle>().optionCanBeNone = true;
			_aPlayerPositionInfosDefense[_selectedFieldPos]._buttonSteal.GetComponent<UIToggle>().value = false;
			_aPlayerPositionInfosDefense[_selectedFieldPos]._buttonBlock.GetComponent<UIToggle>().optionCanBeNone = true;
			_aPlayerPositionInfosDefense[_selectedFieldPos]._buttonBlock.GetComponent<UIToggle>().value = false;
			
		}
		
		UpdateSlotColors(true);
	}

    /// <summary>
    /// Clicking a line highlight cancels the selection and stops the slot pulsing.
    /// </summary>
    void OnClickPlayerPlaceOnFieldOutside(GameObject go)
    {
        AudioManager.Instance.CreateAudioAndPlay(GlobalParams._sndMenuClick, GlobalParams._sndChannelMenuFX, false);
        
        _selectedFieldPos = -1;
        
        HilightDefenseLine(PlayerPosition.LineNone);
        HilightAttackLine(PlayerPosition.LineNone);
        
        UpdateSlotColors(false);
    }
    
    /// <summary>
    /// Acts only when the toggle turns on. The action comes from the name (Bloqueo, Robo or Tapon)
    /// and the zone from the last digit minus one, so Btn_Robo_03 means zone 2 with STEAL.
    /// </summary>
    void OnClickChooseDefensiveAction( GameObject go )
    {
		UIToggle toggle = go.GetComponent<UIToggle>();
		if(toggle.value)
		{
			BasketballGameLastPossession.eDefensiveSelect eDef = BasketballGameLastPossession.eDefensiveSelect.NONE;
			
			if (go.name.Contains("Bloqueo"))
			{
				eDef = BasketballGameLastPossession.eDefensiveSelect.INTERCEPT;
			}
			else if (go.name.Contains("Robo"))
			{
				eDef = BasketballGameLastPossession.eDefensiveSelect.STEAL;
			}
			else if (go.name.Contains("Tapon"))
			{
				eDef = BasketballGameLastPossession.eDefensiveSelect.BLOCK;
			}
			
			int nFieldSlotIdx = (go.name[go.name.Length-1] - 48) - 1;

            _DoSelectDefensiveAction(nFieldSlotIdx, eDef);
        }
    }
    /// <summary>
    /// Stores the action for the zone and for the roster slot placed there, found by
    /// _defenseSlotIdx. It shows the action label, sets the zone's ability fill to 0.5 and shows
    /// only the matching skill bar. NONE matches no case, so the bars stay as they were.
    /// </summary>
    private void _DoSelectDefensiveAction( int fieldSlotIdx, BasketballGameLastPossession.eDefensiveSelect defAction )
    {
        PlayerSlotInfo playerSlotInfo = System.Array.Find(_aPlayerSlotInfo, p => p._defenseSlotIdx == fieldSlotIdx);
        if (playerSlotInfo != null)
            _aPlayerSlotInfo[playerSlotInfo._idx]._defenseType = defAction;

		_aPlayerPositionInfosDefense[fieldSlotIdx]._labelDefensiveAction.gameObject.SetActive(true);
		_aPlayerPositionInfosDefense[fieldSlotIdx]._spriteFillDefensiveAbility.fillAmount = 0.5f;
		_aDefensiveSelections[fieldSlotIdx] = defAction;
		switch(defAction)
		{
		case BasketballGameLastPossession.eDefensiveSelect.INTERCEPT:
			_aPlayerPositionInfosDefense[fieldSlotIdx]._labelDefensiveAction.text = Localization.Get("_LASTPOS_INTERCEPT");
			_interceptFillSkills[fieldSlotIdx].gameObject.SetActive(true);
			_blockFillSkills[fieldSlotIdx].gameObject.SetActive(false);
			_stealFillSkills[fieldSlotIdx].gameObject.SetActive(false);
			break;
		case BasketballGameLastPossession.eDefensiveSelect.STEAL:
			_aPlayerPositionInfosDefense[fieldSlotIdx]._labelDefensiveAction.text = Localization.Get("_LASTPOS_STEAL");
			_interceptFillSkills[fieldSlotIdx].gameObject.SetActive(false);
			_blockFillSkills[fieldSlotIdx].gameObject.SetActive(false);
			_stealFillSkills[fieldSlotIdx].gameObject.SetActive(true);
			break;
		case BasketballGameLastPossession.eDefensiveSelect.BLOCK:
			_aPlayerPositionInfosDefense[fieldSlotIdx]._labelDefensiveAction.text = Localization.Get("_LASTPOS_BLOCK");
			_interceptFillSkills[fieldSlotIdx].gameObject.SetActive(false);
			_blockFillSkills[fieldSlotIdx].gameObject.SetActive(true);
			_stealFillSkills[fieldSlotIdx].gameObject.SetActive(false);
			break;
		}		
	}

    /// <summary>
    /// Clears the position that owns the clicked remove button. If the position was taken, it
    /// destroys the 3D player, frees the line in _aSlotIndices and unlinks the roster slot's
    /// placement, including its action in defense. The availability markers and highlights are
    /// refreshed in every case.
    /// </summary>
    void OnClickPlayerRemoveFromPosition( GameObject go )
    {
        AudioManager.Instance.CreateAudioAndPlay(GlobalParams._sndMenuSelectionChange, GlobalParams._sndChannelMenuFX, false);
        
        PlayerPositionInfo playerPos = GetPlayerPositionInfoByRemoveButton(go);
        if(playerPos._goTaken.activeSelf)
        {
            playerPos._goAvailable.SetActive(true);
            playerPos._goTaken.SetActive(false);
            if(playerPos._goInstancedPlayer)
            {
                Destroy(playerPos._goInstancedPlayer);
            }
            playerPos._playerSlotUsed = null;
            
            if(GetCurrentMode() == Mode.Defense)
            {
                foreach(UITweener eTween in playerPos._listDefensiveTweeners)
                {
                    eTween.ResetToBeginning();
                }
            }
            
            if (GetCurrentMode() == Mode.Attack)
            {
                int fieldSlotIdx = PlayerPositionToIndex( GetAttackLine ( playerPos._nPlayerPositionIndex ) );
                _aSlotIndices[fieldSlotIdx] = -1;
				PlayerSlotInfo playerSlotInfo = System.Array.Find(_aPlayerSlotInfo, p => p._attackSlotIdx == playerPos._nPlayerPositionIndex);
				if (playerSlotInfo != null)
					_aPlayerSlotInfo[playerSlotInfo._idx]._attackSlotIdx = -1;
			}
			else
			{
                int fieldSlotIdx = PlayerPositionToIndex( GetDefenseLine ( playerPos._nPlayerPositionIndex ) );
                _aSlotIndices[fieldSlotIdx] = -1;
				// In defense the line index equals the zone index, so it matches _defenseSlotIdx
				// directly.
				PlayerSlotInfo playerSlotInfo = System.Array.Find(_aPlayerSlotInfo, p => p._defenseSlotIdx == fieldSlotIdx);
				if (playerSlotInfo != null)
				{
					_aPlayerSlotInfo[playerSlotInfo._idx]._defenseSlotIdx = -1;
					_aPlayerSlotInfo[playerSlotInfo._idx]._defenseType = BasketballGameLastPossession.eDefensiveSelect.NONE;
				}
			}
            
			for (int i = 0; i < _aSlotIndices.Length; ++i)
				Debug.Log (_aSlotIndices[i]);
            UpdateSlotColors(false);
        }
		
		if (GetCurrentMode() == Mode.Attack)
		{
			CheckEnableDisableAvailableAttackPositions();
			
			HilightAttackLine(PlayerPosition.LineNone);
		}
		else if(GetCurrentMode() == Mode.Defense)
		{
			HilightDefenseLine(PlayerPosition.LineNone);
			CheckEnableDisableAvailableDefensePositions();
		}
		
		_selectedFieldPos = -1;
	}
	
	/// <summary>
	/// True when all three lines are occupied and, in defense, every zone has an action other than
	/// NONE.
	/// </summary>
	private bool CanStartGame()
	{
		bool bBack, bMedium, bForward;
		
		if ( GetCurrentMode() == Mode.Attack )
		{
			bBack = IsPlayerPositionOccupiedAttack(PlayerPosition.LineBack);
			bMedium = IsPlayerPositionOccupiedAttack(PlayerPosition.LineMedium);
			bForward = IsPlayerPositionOccupiedAttack(PlayerPosition.LineForward);
		} else
		{
			bBack = IsPlayerPositionOccupiedDefense(PlayerPosition.LineBack);
			bMedium = IsPlayerPositionOccupiedDefense(PlayerPosition.LineMedium);
			bForward = IsPlayerPositionOccupiedDefense(PlayerPosition.LineForward);
		}

		bool bCanStart = bBack && bMedium && bForward;
        if (GetCurrentMode() == Mode.Defense)
		{
			// Check if all defensive actions are chosen
			for(int i=0;i<_aDefensiveSelections.Length;++i)
			{
				if(_aDefensiveSelections[i] == BasketballGameLastPossession.eDefensiveSelect.NONE)
					bCanStart = false;
			}
		}

		return bCanStart;
	}
	
    /// <summary>
    /// Saves the roster to persistence, then starts the round. In attack it stores the chosen
    /// position on each line. In defense it advances the step and freezes Update; at step 0 it
    /// first records step 0 with the roster, the line slots and one random value from 60 to 79 as
    /// both stats entries' points. Multiplayer defense then submits all records and leaves; other
    /// cases open the HUD and the game board.
    /// </summary>
    void OnClickPlay( GameObject go )
    {
		if(CanStartGame())
		{
            PersistenceManager.Instance.LastPossesionData = _aPlayerSlotInfo;
            PersistenceManager.Instance.storePlayer();
            
			_bIsRepetition = false;

            AudioManager.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false);

			if ( GetCurrentMode() == Mode.Attack )
			{
				_aAttackPositions[0] = GetFilledPlayerPositionInfo( Mode.Attack, 0 )._nPlayerPositionIndex;
				_aAttackPositions[1] = GetFilledPlayerPositionInfo( Mode.Attack, 1 )._nPlayerPositionIndex;
				_aAttackPositions[2] = GetFilledPlayerPositionInfo( Mode.Attack, 2 )._nPlayerPositionIndex;
			}
			
			bool bDoBlockingRounds = false;
			int nPrevStep = _nStep;
			if ( GetCurrentMode() == Mode.Defense )
			{
				bDoBlockingRounds = true;
                if (_nStep == 0)
				{
					// First step, the player is in defense mode and the challenger must generate challenge info
		    		StepActions stepActions = new StepActions();
					
					for (int i = 0; i < _aPlayerSlotInfo.Length; ++i)
					{
						// Unlike FillSlots, empty slots are stored as they are: an empty team
						// string and the slot's stars value.
						stepActions._listChallengerSlotsTeamNames.Add(_aPlayerSlotInfo[i]._strTeam);
                        stepActions._listChallengerSlotsStars.Add(_aPlayerSlotInfo[i]._nStars);
					}
					
                    stepActions._bSourceIsChallenger = true;
                    stepActions._nStep = 0;
                    stepActions._bIsLastStep = false;

                    int nMinChallenger = UnityEngine.Random.Range(60, 80);
                    stepActions._resultStats = new BasketballGameLastPossession.ResultStats();
                    stepActions._resultStats._stats[0]._nPoints = nMinChallenger;
                    stepActions._resultStats._stats[1]._nPoints = nMinChallenger;

                    FillSlotIndices(true, stepActions);

					SetStepActions(0, stepActions);
                }
                
				_nStep ++;
				_bCurrentStepGamePlayed = false;
				_bNoUpdatesUntilDisable = true;
				
			}
            _nSelectedStep = _nStep;

			if ( _bMultiplayer && bDoBlockingRounds )
			{
				// Uses the record of the step just played (nPrevStep), because _nStep has already
				// been advanced; that record must exist.
				FillDefensiveSelections(_bChallenger, _dicStepActions[nPrevStep]);
				SendLastMultiplayerStepActions(nPrevStep);
				
                // Without a game event it returns to the multiplayer screen; with one it opens
                // that event's screen.
                if (string.IsNullOrEmpty(PersistenceManager.Instance.CurrentChallenge.GameEvent))
					GameScreenManager.Instance.GotoScreen( (int)GameScreenManager.ScreenID.MultiPlayer, 0, ScreenActions.GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current, 1, ScreenActions.GotoScreenInfo.ModalMode.None, -1); 
                else
                    Screen_ActiveEventsBehaviour.ShowScreen(RalreVio.PersistenceManager.Instance.CurrentChallenge != null ? RalreVio.PersistenceManager.Instance.CurrentChallenge.GameEvent 
                                                                                                                            : string.Empty);

				Screen_PopUp.ShowPopup("_CHALLENGE_SENT_TITLE", "_CHALLENGE_SENT", ScreenActions.GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current, ScreenActions.ScreenAction.ScreenActionID.Transition_Center);
			}
			else
			{
				if (AudioManager.Instance.IsAudioPlaying(GlobalParams._sndMenuMusicLoop01, GlobalParams._sndChannelMenuMusic))
					AudioManager.Instance.StopChannel(GlobalParams._sndChannelMenuMusic);
                if (!GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.HUDLastPossession, 0, ScreenActions.GotoScreenInfo.GotoScreenMode.PUSH_Top, 1, ScreenActions.GotoScreenInfo.ModalMode.None, -1))
                    return;
                GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.GameLastPossession, (int)GameScreenManager.ChannelID.GameBoard, ScreenActions.GotoScreenInfo.GotoScreenMode.PUSH_Remove_All, 1, ScreenActions.GotoScreenInfo.ModalMode.None, -1);
            }
        }
        else
        {
	        Screen_PopUp.ShowPopup("_LP_ERROR_CHECK_DEFENSE_OPTION_TITLE", "_LP_ERROR_CHECK_DEFENSE_OPTION", ScreenActions.GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current, ScreenActions.ScreenAction.ScreenActionID.Transition_Center);
        }
    }

    /// <summary>
    /// In defense it returns the zone for the line directly. In attack it returns the first
    /// position in the line's range that has a placed slot, or null if none does.
    /// </summary>
    private PlayerPositionInfo GetFilledPlayerPositionInfo( Mode eMode, int nLineIndex)
    {
        if (eMode == Mode.Defense)
        {
            return _aPlayerPositionInfosDefense[nLineIndex];
        }
        else if (eMode == Mode.Attack)
        {
            if (nLineIndex == 0)
            {
                for (int i = 0; i < 3; ++i)
                {
                    if (_aPlayerPositionInfosAttack[i]._playerSlotUsed != null)
                        return _aPlayerPositionInfosAttack[i];
                }
                return null;
            }
            
            if (nLineIndex == 1)
            {
                for (int i = 3; i < 6; ++i)
                {
                    if (_aPlayerPositionInfosAttack[i]._playerSlotUsed != null)
                        return _aPlayerPositionInfosAttack[i];
                }
                return null;
            }
            
            if (nLineIndex == 2)
            {
                for (int i = 6; i < 10; ++i)
                {
                    if (_aPlayerPositionInfosAttack[i]._playerSlotUsed != null)
                        return _aPlayerPositionInfosAttack[i];
                }
                return null;
            }
            return null;
        }
        return null;
    }
	
	/// <summary>
	/// Searches only the current mode's table and returns null when the button is not found.
	/// </summary>
	PlayerPositionInfo GetPlayerPositionInfoByRemoveButton(GameObject goRemoveButton)
	{
		if (GetCurrentMode() == Mode.Attack)
		{
			for(int i = 0; i < _aPlayerPositionInfosAttack.Length; ++i)
			{
				if(_aPlayerPositionInfosAttack[i]._goButtonRemove == goRemoveButton)
				{
					return _aPlayerPositionInfosAttack[i];
				}
			}	
		}
		else if(GetCurrentMode() == Mode.Defense)
		{
			for(int i = 0; i < _aPlayerPositionInfosDefense.Length; ++i)
			{
				if(_aPlayerPositionInfosDefense[i]._goButtonRemove == goRemoveButton)
				{
					return _aPlayerPositionInfosDefense[i];
				}
			}			
		}

		return null;
	}
	
	/// <summary>
	/// Once a line has a taken position, the other positions on that line hide their available
	/// marker, so each line holds one player. Taken stays visible only where a 3D player exists.
	/// </summary>
	void CheckEnableDisableAvailableAttackPositions()
	{
		bool bBack = IsPlayerPositionOccupiedAttack(PlayerPosition.LineBack);
		bool bMedium = IsPlayerPositionOccupiedAttack(PlayerPosition.LineMedium);
		bool bForward = IsPlayerPositionOccupiedAttack(PlayerPosition.LineForward);
		
		for (int i = 0; i < _aPlayerPositionInfosAttack.Length; ++i)
		{
			if ( i >= 0 && i < 3 )		// Back
			{
				_aPlayerPositionInfosAttack[i]._goTaken.SetActive(bBack && _aPlayerPositionInfosAttack[i]._goInstancedPlayer != null);
				_aPlayerPositionInfosAttack[i]._goAvailable.SetActive(!bBack);
			}
			else if ( i >= 3 && i < 6 )	// Medium
			{
				_aPlayerPositionInfosAttack[i]._goTaken.SetActive(bMedium && _aPlayerPositionInfosAttack[i]._goInstancedPlayer != null);
				_aPlayerPositionInfosAttack[i]._goAvailable.SetActive(!bMedium);
			}
			else if ( i >= 6 && i < 10 )	// Forward
			{
				_aPlayerPositionInfosAttack[i]._goTaken.SetActive(bForward && _aPlayerPositionInfosAttack[i]._goInstancedPlayer != null);
				_aPlayerPositionInfosAttack[i]._goAvailable.SetActive(!bForward);
			}
		}
	}

	void CheckEnableDisableAvailableDefensePositions()
	{
		bool bBack = IsPlayerPositionOccupiedDefense(PlayerPosition.LineBack);
		bool bMedium = IsPlayerPositionOccupiedDefense(PlayerPosition.LineMedium);
		bool bForward = IsPlayerPositionOccupiedDefense(PlayerPosition.LineForward);
		
		for (int i = 0; i < _aPlayerPositionInfosDefense.Length; ++i)
		{
			if ( i == 0 )		// Back
			{
				_aPlayerPositionInfosDefense[i]._goTaken.SetActive(bBack && _aPlayerPositionInfosDefense[i]._goInstancedPlayer != null);
				_aPlayerPositionInfosDefense[i]._goAvailable.SetActive(!bBack);
			}
			else if ( i == 1 )	// Medium
			{
				_aPlayerPositionInfosDefense[i]._goTaken.SetActive(bMedium && _aPlayerPositionInfosDefense[i]._goInstancedPlayer != null);
				_aPlayerPositionInfosDefense[i]._goAvailable.SetActive(!bMedium);
			}
			else if ( i == 2 )	// Forward
			{
				_aPlayerPositionInfosDefense[i]._goTaken.SetActive(bForward && _aPlayerPositionInfosDefense[i]._goInstancedPlayer != null);
				_aPlayerPositionInfosDefense[i]._goAvailable.SetActive(!bForward);
			}
		}
	}
	
	/// <summary>
	/// Occupancy is read from whether the Taken object is active, not from _playerSlotUsed.
	/// </summary>
	bool IsPlayerPositionOccupiedAttack(PlayerPosition playerPosition)
	{
		if ( playerPosition == PlayerPosition.LineBack )
		{
			for (int i = 0; i < 3; ++i)
			{
				if(_aPlayerPositionInfosAttack[i]._goTaken.activeSelf)
				{
					return true;
				}
			}
			return false;
		}
		else if (playerPosition == PlayerPosition.LineMedium )
		{
			for (int i = 3; i < 6; ++i)
			{
				if(_aPlayerPositionInfosAttack[i]._goTaken.activeSelf)
				{
					return true;
				}
			}
			return false; 
		}
		else if (playerPosition == PlayerPosition.LineForward )
		{
			for (int i = 6; i < 10; ++i)
			{
				if(_aPlayerPositionInfosAttack[i]._goTaken.activeSelf)
				{
					return true;
				}
			}
			return false;
		}
		
		return false;
	}
	
	bool IsPlayerPositionOccupiedDefense(PlayerPosition playerPosition)
	{
		if ( playerPosition == PlayerPosition.LineBack )
		{
			if(_aPlayerPositionInfosDefense[0]._goTaken.activeSelf)
			{
				return true;
			}
			return false;
		}
		else if (playerPosition == PlayerPosition.LineMedium )
		{
			if(_aPlayerPositionInfosDefense[1]._goTaken.activeSelf)
			{
				return true;
			}
			return false; 
		}
		else if (playerPosition == PlayerPosition.LineForward )
		{
			if(_aPlayerPositionInfosDefense[2]._goTaken.activeSelf)
			{
				return true;
			}
			return false;
		}
		return false;
	}
	
    /// <summary>
    /// LineNone, or any other value, gives -1.
    /// </summary>
    int PlayerPositionToIndex ( PlayerPosition pos )
    {
		if ( pos == PlayerPosition.LineBack )
			return 0;
		else if ( pos == PlayerPosition.LineMedium )
			return 1;
		else if ( pos == PlayerPosition.LineForward )
			return 2;
		return -1;
	}
	
	/// <summary>
	/// Compares descriptors by reference across the current mode's positions.
	/// </summary>
	bool IsPlayerAlreadyPlaced(BasketballPlayerDesc playerDesc)
	{
		if (GetCurrentMode() == Mode.Attack)
		{
			for(int i = 0; i < _aPlayerPositionInfosAttack.Length; ++i)
			{
				if(_aPlayerPositionInfosAttack[i]._playerSlotUsed != null && _aPlayerPositionInfosAttack[i]._playerSlotUsed._playerDesc == playerDesc)
				{
					return true;
				}
			}
		}
		else if(GetCurrentMode() == Mode.Defense)
		{
			for(int i = 0; i < _aPlayerPositionInfosDefense.Length; ++i)
			{
				if(_aPlayerPositionInfosDefense[i]._playerSlotUsed != null && _aPlayerPositionInfosDefense[i]._playerSlotUsed._playerDesc == playerDesc)
				{
					return true;
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Recolors the five roster boxes. An empty slot gets the default color, and a filled slot on a
	/// line (in _aSlotIndices) gets the used color. A filled free slot pulses through its color
	/// tween in selection mode and otherwise gets the default color. The tween is reset and stopped
	/// first so an earlier pulse does not continue.
	/// </summary>
	void UpdateSlotColors(bool bSelectionMode)
	{
		for(int i=0;i<_aPlayerSlotInfo.Length;++i)
		{
			TweenColor tweenSlot = _playerBoxes[i].gameObject.GetComponent<TweenColor>();
			if(_aPlayerSlotInfo[i]._playerDesc == null)
			{
				tweenSlot.ResetToBeginning();
				tweenSlot.value = tweenSlot.to;
				tweenSlot.enabled = false;
				_playerBoxes[i].color = ColorSlotDefault;
			}
			else
			{
				bool bUsedSlot = false;
				for(int n=0;n<3;++n)
				if ( _aSlotIndices[n] == i )
				{
					bUsedSlot = true;
					break;
				}
					
				tweenSlot.ResetToBeginning();
				tweenSlot.value = tweenSlot.to;
				tweenSlot.enabled = false;
				
				if ( bUsedSlot )
					_playerBoxes[i].color = ColorSlotUsed;
				else if ( bSelectionMode )
					tweenSlot.enabled = true;
				else
					_playerBoxes[i].color = ColorSlotDefault;
			}
		}
	}
	
	/// <summary>
	/// The medium line has two highlight pieces, 2A and 2B, and both are shown for LineMedium.
	/// </summary>
	void HilightDefenseLine(PlayerPosition line)
	{
		_showDefenseLine1.SetActive(line == PlayerPosition.LineBack);
		_showDefenseLine2A.SetActive(line == PlayerPosition.LineMedium);
		_showDefenseLine2B.SetActive(line == PlayerPosition.LineMedium);
		_showDefenseLine3.SetActive(line == PlayerPosition.LineForward);
	}
	
	void HilightAttackLine(PlayerPosition line)
	{
		_showAttackLine1.SetActive(line == PlayerPosition.LineBack);
		_showAttackLine2A.SetActive(line == PlayerPosition.LineMedium);
		_showAttackLine2B.SetActive(line == PlayerPosition.LineMedium);
		_showAttackLine3.SetActive(line == PlayerPosition.LineForward);
	}
	
	/// <summary>
	/// 2 is forward, 1 is medium, and anything else, including -1, is back.
	/// </summary>
	PlayerPosition GetDefenseLine(int nPosition)
	{
        if ( nPosition == 2 )
            return PlayerPosition.LineForward;
        else if (nPosition == 1)
            return PlayerPosition.LineMedium;
        return PlayerPosition.LineBack;
	}
	
	/// <summary>
	/// 3-5 is medium, 6-9 is forward, and anything else is back.
	/// </summary>
	PlayerPosition GetAttackLine(int nPosition)
	{
        Debug.Log ( nPosition );
        if ( nPosition >= 3 && nPosition < 6 )
            return PlayerPosition.LineMedium;
        else if ( nPosition >= 6 && nPosition < 10 )
            return PlayerPosition.LineForward;
        return PlayerPosition.LineBack;
	}

    /// <summary>
    /// Shows a popup, then sets its position to 0,0 and its size to 440 by 400.
    /// </summary>
    void ShowMessageWindow(string strTitleLabel, string strTextLabel)
    {
        Screen_PopUp.ShowPopup(strTitleLabel, strTextLabel, ScreenActions.GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current, ScreenActions.ScreenAction.ScreenActionID.Transition_Center);

        Screen_PopUp.Instance.PopUpXPosition = 0;
        Screen_PopUp.Instance.PopUpYPosition = 0;
        Screen_PopUp.Instance.PopUpWidth = TUTORIALPOPUP_WIDTH;
        Screen_PopUp.Instance.PopUpHeight = 400;
    }
	
}
