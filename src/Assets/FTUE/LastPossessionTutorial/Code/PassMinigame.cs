/*
 * Runs a two-phase pass minigame. In the first phase, two blinking pass buttons attached to
 * Player0 and Player1 let the player choose a receiver, which sets SelectedPlayerIdx. In the
 * second phase, an arrow swings sinusoidally across a bar, and a tap scores by how near the centre
 * it stops. OnEnable calls UpdateGameByDifficulty, which sizes three nested scoring zones from the
 * difficulty table and sets the arrow speed from the defensive action. OnTapPressed turns the
 * arrow offset into 1.0, 0.75, 0.35 or 0, deactivates the minigame and raises OnGameEnd.
 */
using UnityEngine;

using Framework.GUI;

public class PassMinigame : MonoBehaviour 
{
	public delegate void OnGameEndDelegate();
	
	public OnGameEndDelegate OnGameEnd;
	

	public UISprite BarMissed;
	public UISprite Bar100;
	public UISprite Bar75;
	public UISprite Bar35;
	public UISprite BarArrow;
	public GameObject PassButtonPrefab;
	public Transform Player0;
	public Transform Player1;
	public UISprite TapButton;
	public UISprite TapHand;
	public int SelectedPlayerIdx;
	public int DifficultyBase;
	public BasketballGameLastPossession.eDefensiveSelect DifficultyDefAction;
	
	GameObject m_PassButton0;
	GameObject m_PassButton1;
	Vector3 m_ArrowBasePos;
	float m_ArrowSpeed = 1.0f;
	float m_successPercent;

    public float FinalSuccessPercent { get { return m_successPercent; } }


	//difficulty
	int[,] __table_Difficulty = new int[,]{
		//playBase,TapSize,Good/Excellent, GoodTapsNum,ExcelTapsNum,DefActionMalus
		{-21,   10, 15, 35, 40,40},
		{  0,   20, 20, 40, 20, 15},
		{ 10,   20, 20, 30, 30, -5},
		{ 20,   30, 15, 25, 30,-10},
		{ 30,   30, 20, 30, 20,-15},
		{ 35,   40, 20, 30, 10,-20},
		{int.MaxValue,  40, 30, 20, 10,-25}//playBase
       	};
	
	
    void Awake()
    {
        // Rest position captured once; the arrow swings around its x.
        m_ArrowBasePos = BarArrow.transform.localPosition;

        // The tap input is looked up under BarMissed.
        ControlInput cInput = BarMissed.GetComponentInChildren<ControlInput>();
        if (cInput != null)
        {
            cInput.OnPressEvent -= OnTapPressed;
            cInput.OnPressEvent += OnTapPressed;
        }
    }
	
    void OnEnable()
    {
		UpdateGameByDifficulty();//-> update m_ArrowSpeed
		m_successPercent = 0.0f;
		
        // Buttons are created once and reused across enables; the -= before += keeps each click
        // handler registered once.
        if (null == m_PassButton0)
        {
            m_PassButton0 = Instantiate(PassButtonPrefab) as GameObject;
            m_PassButton0.transform.parent = transform;
        }

        if (null == m_PassButton1)
        {
            m_PassButton1 = Instantiate(PassButtonPrefab) as GameObject;
            m_PassButton1.transform.parent = transform;
        }
		ControlInput cInput = GetComponentInChildren<ControlInput>();
		cInput = m_PassButton0.GetComponentInChildren<ControlInput>();
        if (cInput != null)
        {
            cInput.OnClickEvent -= PassButton0_OnPressed;
            cInput.OnClickEvent += PassButton0_OnPressed;
        }
		cInput = m_PassButton1.GetComponentInChildren<ControlInput>();		
        if (cInput != null)
        {
            cInput.OnClickEvent -= PassButton1_OnPressed;
            cInput.OnClickEvent += PassButton1_OnPressed;
        }

        if (null != Player0)
        {
            // Reparenting to the player with a zero local position places the button at the
            // player's origin.
            m_PassButton0.transform.parent = Player0.transform;
            m_PassButton0.transform.localPosition = Vector3.zero;
        }
        if (null != Player1)
        {
            m_PassButton1.transform.parent = Player1.transform;
            m_PassButton1.transform.localPosition = Vector3.zero;
        }

        // Everything starts hidden; the next Update shows the set that matches SelectedPlayerIdx.
        BarMissed.gameObject.SetActive(false);
        Bar100.gameObject.SetActive(false);
        Bar75.gameObject.SetActive(false);
        Bar35.gameObject.SetActive(false);
        BarArrow.gameObject.SetActive(false);
        TapButton.gameObject.SetActive(false);
        TapHand.gameObject.SetActive(false);
        m_PassButton0.gameObject.SetActive(false);
        m_PassButton1.gameObject.SetActive(false);
    }
	
	void Update () 
	{
		// A negative index means no receiver has been chosen, so the buttons show; otherwise the
		// bar widgets show.
		bool bAfterPass = SelectedPlayerIdx >= 0;
		BarMissed.gameObject.SetActive(bAfterPass);
        Bar100.gameObject.SetActive(bAfterPass);
        Bar75.gameObject.SetActive(bAfterPass);
        Bar35.gameObject.SetActive(bAfterPass);
        BarArrow.gameObject.SetActive(bAfterPass);
        TapButton.gameObject.SetActive(bAfterPass);
        TapHand.gameObject.SetActive(bAfterPass);
		
		m_PassButton0.gameObject.SetActive(!bAfterPass);
        m_PassButton1.gameObject.SetActive(!bAfterPass);
		
		// The value 2·sin²(2πt) repeats every 0.5 s; clipping it at 1 keeps the buttons fully
		// opaque for half of each cycle, fading to 0 between.
		float fBlink = Mathf.Sin(1.0f * Time.timeSinceLevelLoad * Mathf.PI * 2.0f);
		fBlink *= fBlink;
        fBlink *= 2.0f;
        m_PassButton0.gameObject.GetComponent<UIPanel>().alpha = Mathf.Min(fBlink,1.0f) ;
        m_PassButton1.gameObject.GetComponent<UIPanel>().alpha = Mathf.Min(fBlink,1.0f) ;
		
		
        if (SelectedPlayerIdx < 0)
		{
			TutorialManager.Instance.ShowTutorialPopup("_TUTORIAL_LP_ATTACK_PASS_TITLE", "_TUTORIAL_LP_ATTACK_PASS_STEP1",GameManager.eGameType._Possession);
		}else {
			TutorialManager.Instance.ShowTutorialPopup("_TUTORIAL_LP_ATTACK_PASS_TITLE", "_TUTORIAL_LP_ATTACK_PASS_STEP2",GameManager.eGameType._Possession); 
            Vector3 vBarPos = BarArrow.transform.localPosition;
            float fMaxX = BarMissed.height / 2;
            // The swing amplitude is half of BarMissed.height at m_ArrowSpeed cycles per second.
            // It is timed from level load, so tapping or re-enabling does not reset the phase.
            vBarPos.x = m_ArrowBasePos.x + fMaxX * Mathf.Sin(m_ArrowSpeed * Time.timeSinceLevelLoad * Mathf.PI * 2.0f);
            BarArrow.transform.localPosition = vBarPos;
        }
	}
	
	void UpdateGameByDifficulty()
	{
        int nRow = 0;

        for (nRow = 0; nRow < __table_Difficulty.GetLength(0); ++nRow)
        {
            if (DifficultyBase < __table_Difficulty[nRow, 0])
            {
                break;
            }
        }		
		
		// Zone sizes accumulate. For example, DifficultyBase 5 selects the row with threshold 10,
		// giving 20%, 40% and 70% of BarMissed.height for Bar100, Bar75 and Bar35.
		float fWidthPercent = __table_Difficulty[nRow, 1] / 100.0f;
		
		Bar100.height = (int)(BarMissed.height * fWidthPercent);
		fWidthPercent +=__table_Difficulty[nRow, 2] / 100.0f;
		
		Bar75.height = (int)(BarMissed.height * fWidthPercent);
		
		fWidthPercent +=__table_Difficulty[nRow, 3] / 100.0f;
		
		Bar35.height = (int)(BarMissed.height * fWidthPercent);
		
        m_ArrowSpeed = 1.0f;
		
		fWidthPercent = __table_Difficulty[nRow, 5] / 100.0f;
		if (DifficultyDefAction == BasketballGameLastPossession.eDefensiveSelect.STEAL)
		{
			fWidthPercent+=0.40f;
        }
		else if (DifficultyDefAction == BasketballGameLastPossession.eDefensiveSelect.INTERCEPT)
		{
			fWidthPercent-=0.30f;
        } 
		
		// Speed = 1 + row percent + defensive adjustment. For example, that same row with STEAL
		// gives -0.05 + 0.40, so 1.35 swings per second; with INTERCEPT it gives 0.65.
		m_ArrowSpeed+= m_ArrowSpeed * fWidthPercent;
    }

    // OK Button pressed
    void OnTapPressed(GameObject go, bool isDown)
    {
        // determine the score
        float fAbsX = Mathf.Abs(BarArrow.transform.localPosition.x);
		m_successPercent = 0.0f;
        // Zones are tested from the innermost outward against integer half-heights, so the
        // smallest zone containing the arrow decides the score.
        if (fAbsX <= Bar100.height / 2)
        {
            m_successPercent = 1.0f;
        }else if (fAbsX <= Bar75.height / 2)
		{
			m_successPercent = 0.75f;
        } else if (fAbsX <= Bar35.height / 2)
        {
            m_successPercent = 0.35f;
        }        

        // stop making calculations
        this.gameObject.SetActive(false);
        TapButton.gameObject.SetActive(false);
        TapHand.gameObject.SetActive(false);

		
		if (OnGameEnd != null)
		{
			OnGameEnd();
		}
    }

    // passing the ball to one of the two players
    void PassButton0_OnPressed(GameObject go)
    {
        // Update switches to the bar phase on the next frame.
        SelectedPlayerIdx = 0;
    }

    void PassButton1_OnPressed(GameObject go)
    {
        SelectedPlayerIdx = 1;
	
    }
}
