/*
 * Decides whether a tutorial popup should appear and, when it should, opens it through the popup
 * screen and sets its position and size. A lazily created shared instance keeps the list of
 * messages already shown, so each message appears at most once until Initialize clears that list.
 */
using System;
using Framework.Utils;
using UnityEngine;
using System.Collections.Generic;

public class TutorialManager
{
    private static TutorialManager _instance;

    // Tutorial popup position X, Y, Width and Height
	public int              TUTORIALPOPUP_X;
	public int              TUTORIALPOPUP_Y;
    public int              TUTORIALPOPUP_WIDTH = 440;
	public int              TUTORIALPOPUP_HEIGHT = 500;

    /// <summary>
    /// Messages already shown. ShowTutorialPopup checks this list and appends to it, and Initialize
    /// empties it.
    /// </summary>
    private List<String>    m_ShowedPopups = new List<String>();

    private TutorialManager()
    {
    }

    public static TutorialManager Instance
    {
        get 
        {
            if (_instance == null)
            {
                _instance = new TutorialManager();
            }
            return _instance;
        }
    }
    
    public void Initialize()
    {        
		m_ShowedPopups.Clear();
    }

    /// <summary>
    /// Shows the popup only when tutorials are on for this game type, the game is not multiplayer
    /// and this exact message has not been shown yet, and returns true only in that case. The
    /// message is recorded before the popup opens.
    /// </summary>
    public bool ShowTutorialPopup(string sTitle, string sMessage, GameManager.eGameType gameType)
    {
		if(RalreVio.PersistenceManager.Instance.TutorialEnabled[(int)gameType] && !RalreVio.PersistenceManager.Instance.Multiplayer && !m_ShowedPopups.Contains(sMessage))
        {
			m_ShowedPopups.Add(sMessage);
            _ShowTutorialPopup( TUTORIALPOPUP_X, TUTORIALPOPUP_Y, TUTORIALPOPUP_WIDTH, TUTORIALPOPUP_HEIGHT, sTitle, sMessage );
            return true;
        }

        return false;
    }


    public static bool IsTutorialPopupVisible()
    {
        Screen_PopUp s =  SingletonComponent<GameScreenManager>.Instance.GetScreen( (int)GameScreenManager.ScreenID.TutorialPopUp ).GetComponent< Screen_PopUp > ();
        return s.IsActive;
    }    

    private void _ShowTutorialPopup(int x, int y, int width, int height, string strTitleLabel, string strTextLabel )
    {
        if ( SingletonComponent<GameScreenManager>.Instance )
        {
            Screen_PopUp.ShowTutorialPopup( strTitleLabel, strTextLabel);
            
            Screen_PopUp.Instance.PopUpXPosition = x;
            Screen_PopUp.Instance.PopUpYPosition = y;
            Screen_PopUp.Instance.PopUpWidth = width;
            Screen_PopUp.Instance.PopUpHeight = height;
        }
    }
}
