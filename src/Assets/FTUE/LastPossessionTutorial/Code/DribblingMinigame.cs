/*
 * Runs a timed tap minigame in slowed time. The player first swipes on PanelInput; then StepNb
 * targets appear one at a time at random offsets. Each target stays open for a window derived from
 * the difficulty table and the defensive action. Update counts the timer down in real seconds: a
 * tap via OnStepPressed scores the current step and zeroes the timer, while a timeout leaves a
 * fail footmark. After the last step, DoGameEnd turns the count of scored steps into a success
 * fraction minus a defense penalty, restores time scale, deactivates the object and raises
 * OnGameEnd.
 */
using UnityEngine;

using Framework.GUI;

public class DribblingMinigame : MonoBehaviour 
{
    public delegate void OnGameEndDelegate();

	public OnGameEndDelegate OnGameEnd;	

	public GameObject StepPrefab;
    public GameObject Step_Success;
    public GameObject Step_Success_Footmark;
    public GameObject Step_Fail_Footmark;
    public ControlInput PanelInput;
    public GameObject DribbleArrowL;
	public GameObject DribbleArrowR;
	public int StepNb = 9;
    public float MinDragDeltaForSwipe = 1.0f;
	public float SwipeDirection; //> 0 for Right, < 0 for left
	public float TimeForPressingStepsBase = 1.0f;
	public float TimeBetweenSteps = 0.5f;
	public float DispersionFactorBase /*%*/= 100.0f;
	public int DifficultyBase;
	public int DifficultyDefenseModifier;
	public BasketballGameLastPossession.eDefensiveSelect DifficultyDefAction;

    int m_curStep;
    float m_timer;
    float m_dispersionFactor;
    float m_timeForPressingSteps;
    float[] m_stepScore;
    float m_successPercent;

    ParticleSystem _StepParticle;
	
	public float FinalSuccessPercent { get { return m_successPercent; } }

	
	//difficulty
	int[,] __table_Difficulty = new int[,]{
		{-35,   18,  15},
		{-31,   13,  10},
		{-21,   10,   7},
		{-11,    7,   5},
		{  0,    5,   3},
		{ 10,   -5,  -3},
		{ 20,   -7,  -5},
		{ 30,  -10,  -7},
		{ 35,  -13, -10},
		{int.MaxValue,  -18, -15}
		//playBase
		//[0]speedBonus
		//[1]good/excellent - Speed MalusFactor
		//[2]CenterInZonePercent Malus
       	};

    // Use this for initialization
    void Awake()
    {
        // Removing the handler before adding it keeps the handler registered only once.
        ControlInput cInput = StepPrefab.GetComponent<ControlInput>();
        if (cInput != null)
        {
            cInput.OnPressEvent -= OnStepPressed;
            cInput.OnPressEvent += OnStepPressed;
        }
        PanelInput.OnDragEvent += PanelInput_OnDragEvent;
    }

    void PanelInput_OnDragEvent(GameObject go, Vector2 delta)
    {
        // Only the first drag at least MinDragDeltaForSwipe wide on x is kept; its sign records
        // the direction until OnEnable resets it to 0.
        if (SwipeDirection == 0.0f)
        {
            if ( Mathf.Abs(delta.x) >= MinDragDeltaForSwipe)
            {
                SwipeDirection = delta.x;
            }
        }
    }

    void OnEnable()
    {
        UpdateGameByDifficulty();

        Step_Success_Footmark.SetActive( false );
        Step_Fail_Footmark.SetActive( false );
        _StepParticle = Step_Success.GetComponent<ParticleSystem>();
		
        m_stepScore = new float[StepNb];
        System.Array.Clear(m_stepScore, 0, m_stepScore.Length);
		
        m_curStep = 0;
		// The first target appears TimeBetweenSteps after the swipe.
		m_timer = TimeBetweenSteps;
		
		StepPrefab.transform.gameObject.SetActive(false);
        DribbleArrowL.SetActive(true);
        DribbleArrowR.SetActive(true);		
		
		SwipeDirection = 0.0f;
		pressed = false;
    }

	bool pressed;
	
    // Update is called once per frame
    void Update()
    {
        if (Time.timeScale > 0.0f)
        {
            // Unless the game is paused at scale 0, time is held at 0.1 every frame; DoGameEnd
            // restores it to 1.
            Time.timeScale = 0.1f;
        }

        if (SwipeDirection == 0.0f)
        {
			TutorialManager.Instance.ShowTutorialPopup("_TUTORIAL_LP_ATTACK_DRIBLING_TITLE", "_TUTORIAL_LP_ATTACK_DRIBLING_STEP1",GameManager.eGameType._Possession);
		}else{
			TutorialManager.Instance.ShowTutorialPopup("_TUTORIAL_LP_ATTACK_DRIBLING_TITLE", "_TUTORIAL_LP_ATTACK_DRIBLING_STEP2",GameManager.eGameType._Possession);
            DribbleArrowL.SetActive(false);
            DribbleArrowR.SetActive(false);        
			if (m_timer > 0.0f)
			{
                if (Time.timeScale > 0.0f)
                {
                    // Time.deltaTime is already scaled, so dividing by timeScale recovers real
                    // seconds. This keeps windows in real time despite the slowdown.
                    m_timer -= Time.deltaTime / Time.timeScale;
                }
            }

            if (m_timer <= 0.0f)
            {
				// An active target with an expired timer was either tapped (OnStepPressed zeroed
				// the timer) or ignored; both cases advance to the next step.
				if (StepPrefab.transform.gameObject.activeInHierarchy)
				{
					//Player didnt react -> whater the reason -> Fail Step
					++m_curStep;
					
					
					// pressed is true after a tap, so the fail footmark is shown only for a
					// timeout.
					if(!pressed)
					{
						Step_Fail_Footmark.SetActive( false );
						Step_Fail_Footmark.transform.position = StepPrefab.transform.position;
						Step_Fail_Footmark.SetActive( true );
					}
					//make up time space
					StepPrefab.transform.gameObject.SetActive(false);
					pressed = false;
					// Adds the gap before the next target appears.
					m_timer += TimeBetweenSteps;
				}
				else if (m_curStep < StepNb)
                {
                    //dispersed each step calcul
                    float fX = Mathf.Clamp(m_dispersionFactor * (2 * Random.value - 1), -200, 200);
                    float fY = Mathf.Clamp(m_dispersionFactor * (2 * Random.value - 1), -200, 200);
                    // Each axis offset is uniform in ±m_dispersionFactor, clamped to ±200 local
                    // units.
                    StepPrefab.transform.localPosition = new Vector3(fX, fY, StepPrefab.transform.localPosition.z);
                    StepPrefab.transform.gameObject.SetActive(true);
					
					
					m_timer += m_timeForPressingSteps;
                }
                else
                {
                    //end Game
					DoGameEnd();
                }
            }
			
        }
    }


	void DoGameEnd()
	{
        Time.timeScale = 1.0f;
        m_successPercent = 0.0f;
        int nGoodSteps = 0;
        foreach (float fVal in m_stepScore)
        {
            if (fVal > 0)
            {
                nGoodSteps++;
            }
        }
		
		// Fixed thresholds: 9 or more scored steps gives 1.0, 8 gives 0.8, 7 gives 0.6, 6 gives
		// 0.4, and fewer stays 0.
		if(nGoodSteps >= 9)
		{
			m_successPercent = 1.0f;
		}else  if(nGoodSteps >= 8){
			m_successPercent = 0.8f;
		}else if (nGoodSteps >= 7)
        {
            m_successPercent = 0.6f;
        } else if (nGoodSteps >= 6)
        {
            m_successPercent = 0.4f;
        } 

        // calculate DEFENSE
        m_successPercent -= ((DifficultyDefenseModifier / 10) * 0.015F);
        m_successPercent = Mathf.Max(0, m_successPercent);		
		
		// The object is deactivated before the callback, so listeners read FinalSuccessPercent
		// from an idle minigame.
		this.transform.gameObject.SetActive(false);
		
		if (OnGameEnd != null)
		{
			OnGameEnd();
		}			
		
	}

    void UpdateGameByDifficulty()
    {
        int nRow = 0;

        // Picks the first row whose threshold exceeds DifficultyBase. For example, 5 passes -35
        // through 0 and stops at row 5 (10), giving a speed of -5% and a centre value of -3%.
        for (nRow = 0; nRow < __table_Difficulty.GetLength(0); ++nRow)
        {
            if (DifficultyBase < __table_Difficulty[nRow, 0])
            {
                break;
            }
        }
		
		m_dispersionFactor = 1.0f;
		
		float fSpeedStepFactor = __table_Difficulty[nRow,1] / 100.0f;
		
		if(DifficultyDefAction ==  BasketballGameLastPossession.eDefensiveSelect.BLOCK)
		{
			fSpeedStepFactor+=0.35f;
		}
		else if(DifficultyDefAction ==  BasketballGameLastPossession.eDefensiveSelect.INTERCEPT)
		{
			fSpeedStepFactor+=0.2f;
		}
		else if(DifficultyDefAction ==  BasketballGameLastPossession.eDefensiveSelect.STEAL)
		{
			fSpeedStepFactor-=0.15f;
        } 
		
		// Window = base × (1 − factor). For example, row 5 with BLOCK gives -0.05 + 0.35 = 0.30,
		// so a 0.7 s window at the default base.
		m_timeForPressingSteps = TimeForPressingStepsBase * (1.0f - fSpeedStepFactor);

        float fCenterPercent = __table_Difficulty[nRow, 2] / 100.0f;

        if (DifficultyDefAction == BasketballGameLastPossession.eDefensiveSelect.BLOCK)
        {
            fCenterPercent += 0.35f;
        }
        else if (DifficultyDefAction == BasketballGameLastPossession.eDefensiveSelect.INTERCEPT)
        {
            fCenterPercent += 0.2f;
        }
        else if (DifficultyDefAction == BasketballGameLastPossession.eDefensiveSelect.STEAL)
        {
            fCenterPercent -= 0.15f;
        }        
        
		// For example, row 5 with BLOCK gives -0.03 + 0.35 = 0.32, so the dispersion is 132 at the
		// default base of 100.
		m_dispersionFactor = DispersionFactorBase * (1 + fCenterPercent);
    }

    // A step is pressed
    void OnStepPressed(GameObject go, bool isDown)
    {
        
		pressed = true;
		
		Step_Success.transform.position = StepPrefab.transform.position;
        Step_Fail_Footmark.SetActive( false );
        Step_Success_Footmark.SetActive( false );
        Step_Success_Footmark.SetActive( true );
        _StepParticle.Clear();
        _StepParticle.Play();
        // Marks the step currently on screen as scored; DoGameEnd counts the positive entries.
        m_stepScore[m_curStep] = 1.0f;

        // A zero timer makes the next Update treat the step as finished at once.
        m_timer = 0.0f;
    }
}
