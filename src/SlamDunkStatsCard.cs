/*
 * Fills one results card for a single dunk of a dunk contest and lets the player replay it.
 * Configure and ConfigureVS both look up the dunk definition, set the title, star and thumbnail
 * sprites, sum the three phase scores into TotalScore, and store the stats, dunk index and player
 * for later; they differ in how colors are picked. Pressing the card's button then uses those
 * stored values to start a replay, so one of the two configure methods must run first.
 */
using UnityEngine;
using Framework.Utils;
using RalreVio;
using Framework.GUI;

public class SlamDunkStatsCard : MonoBehaviour
{
	[SerializeField]
	private ControlInput _buttonControlInput = null;
	[SerializeField]
	private UISprite _starIcon = null;
	[SerializeField]
	private UISprite _sprCompo = null;
	[SerializeField]
	private UISprite _sprBox = null;
	[SerializeField]
	private UISprite _dunkBck = null;
	[SerializeField]
	private UILabel _lblTitle = null;
	[SerializeField]
	private UILabel _lblPoints = null;
	[SerializeField]
	private UILabel[] _lblStagePoints = null;
	[SerializeField]
	private UISprite[] _sprStageBck = null;
	/// <summary>
	/// Stored by the configure methods and read again by _OnReviewPressed.
	/// </summary>
	private BasketballGameDunkContest.ResultStats _stats;
	private int _nDunkIndex;
    private int _player;
    public int TotalScore { get; private set; }
	
	/// <summary>
	/// Single-player variant: it reads player 0 and colors each phase from that phase's result.
	/// </summary>
	public void Configure(BasketballGameDunkContest.ResultStats stats, int nDunkIndex)
	{		
		_stats = stats;
		_nDunkIndex = nDunkIndex;
        _player = 0;
		// Removing the handler before adding it keeps a single subscription when the card is
		// configured more than once.
		if (_buttonControlInput != null)
		{
			_buttonControlInput.OnPressEvent -= _OnReviewPressed;
			_buttonControlInput.OnPressEvent += _OnReviewPressed;
		}
		
		// The definition is looked up from player 0's dunk, which matches _player here because
		// _player is set to 0 above.
		DunkDef dunkDef = DunkData.Instance.GetDunkDef(stats._stats[0]._aDunkStats[nDunkIndex]._strDunk);
		if( dunkDef != null )
		{
			// Dunk ids are numeric strings. For example, Id "3" gives the title key
			// "_DUNK_NAME_03" and the thumbnail "Compo04", because the thumbnail number is one
			// higher than the id.
			int dunkIndex = int.Parse(dunkDef.Id);
			_lblTitle.text = Localization.Get("_DUNK_NAME_" + dunkIndex.ToString("00"));
			_starIcon.spriteName = "Icn_Star_Mini" + dunkDef.StarDifficulty;
			_sprCompo.spriteName = "Compo" + (dunkIndex + 1).ToString("00");
		}
		else if( dunkDef == null )
		{
			// No definition was found, so the card shows the not-complete title, the one-star
			// sprite and a blank thumbnail.
			_lblTitle.text = Localization.Get("_DUNK_NOT_COMPLETE");
			_starIcon.spriteName = "Icn_Star_Mini1";
			_sprCompo.spriteName = "Blank";
		}
		

		int[] aScore = new int[]
		{
			stats._stats[_player]._aDunkStats[nDunkIndex]._nScorePhase1,
			stats._stats[_player]._aDunkStats[nDunkIndex]._nScorePhase2,
			stats._stats[_player]._aDunkStats[nDunkIndex]._nScorePhase3
		};
		BasketballGameDunkContest.ResultStats.DunkStats.PhaseResult[] aResult = new BasketballGameDunkContest.ResultStats.DunkStats.PhaseResult[]
		{
			stats._stats[_player]._aDunkStats[nDunkIndex]._resultPhase1,
			stats._stats[_player]._aDunkStats[nDunkIndex]._resultPhase2,
			stats._stats[_player]._aDunkStats[nDunkIndex]._resultPhase3
		};

		// Sums the three phases, so scores of 10, 25 and 0 give 35. The overall label and
		// background are recolored on every phase, so the last phase whose result matches a case
		// sets their color: Fail, OK, Fail ends red. OK and Perfect look the same, and a result
		// matching no case leaves the colors unchanged.
		TotalScore = 0;
		for ( int i = 0; i < aScore.Length; i++ )
		{
			TotalScore += aScore[i];
			_lblStagePoints[i].text = string.Empty + aScore[i];	
			switch ( aResult[i] )
			{
				case BasketballGameDunkContest.ResultStats.DunkStats.PhaseResult.Fail:
					_sprStageBck[i].color = Color.red;
					_lblStagePoints[i].color = Color.red;
					_lblPoints.color = Color.red;
                    _dunkBck.color = Color.red;
					break;
				
				case BasketballGameDunkContest.ResultStats.DunkStats.PhaseResult.OK:
					_sprStageBck[i].color = Color.green;
					_lblStagePoints[i].color = Color.green;
					_lblPoints.color = Color.green;
                    _dunkBck.color = Color.green;
					break;
				case BasketballGameDunkContest.ResultStats.DunkStats.PhaseResult.Perfect:
					_sprStageBck[i].color = Color.green;
					_lblStagePoints[i].color = Color.green;
					_lblPoints.color = Color.green;
                    _dunkBck.color = Color.green;
					break;
			}
			
		}
		
		_lblPoints.text = string.Empty + TotalScore;

		
	}

    /// <summary>
    /// Versus variant: it reads the given player's dunk and colors the box, total label and
    /// background from the winner flag instead of the phase results. The stage label colors are
    /// left as they were.
    /// </summary>
    public void ConfigureVS(BasketballGameDunkContest.ResultStats stats, int nDunkIndex, int player, bool winner)
    {       
        _stats = stats;
        _nDunkIndex = nDunkIndex;
        _player = player ;
        if (_buttonControlInput != null)
        {
            _buttonControlInput.OnPressEvent -= _OnReviewPressed;
            _buttonControlInput.OnPressEvent += _OnReviewPressed;
        }

        DunkDef dunkDef = DunkData.Instance.GetDunkDef(stats._stats[_player]._aDunkStats[nDunkIndex]._strDunk);
        if (dunkDef != null)
        {
            int dunkIndex = int.Parse(dunkDef.Id);
            _lblTitle.text = Localization.Get("_DUNK_NAME_" + dunkIndex.ToString("00"));
            _starIcon.spriteName = "Icn_Star_Mini" + dunkDef.StarDifficulty;
            _sprCompo.spriteName = "Compo" + (dunkIndex + 1).ToString("00");
        }
        else if (dunkDef == null)
        {
            _lblTitle.text = Localization.Get("_DUNK_NOT_COMPLETE");
            _starIcon.spriteName = "Icn_Star_Mini1";
            _sprCompo.spriteName = "Blank";
        }


        int[] aScore = new int[]
		{
			stats._stats[_player]._aDunkStats[nDunkIndex]._nScorePhase1,
			stats._stats[_player]._aDunkStats[nDunkIndex]._nScorePhase2,
			stats._stats[_player]._aDunkStats[nDunkIndex]._nScorePhase3
		};
        BasketballGameDunkContest.ResultStats.DunkStats.PhaseResult[] aResult = new BasketballGameDunkContest.ResultStats.DunkStats.PhaseResult[]
		{
			stats._stats[_player]._aDunkStats[nDunkIndex]._resultPhase1,
			stats._stats[_player]._aDunkStats[nDunkIndex]._resultPhase2,
			stats._stats[_player]._aDunkStats[nDunkIndex]._resultPhase3
		};


            bool _winner = winner;


            switch ( _winner )
            {
                case false:
                    _sprBox.color = Color.red;
                    _lblPoints.color = Color.red;
                    _dunkBck.color = Color.red;
                    break;

                case true:
                    _sprBox.color = Color.green;
                    _lblPoints.color = Color.green;
                    _dunkBck.color = Color.green;
                    break;

            };

  
		// Same sum as Configure, but without per-phase coloring.
		TotalScore = 0;
		for ( int i = 0; i < aScore.Length; i++ )
		{
			TotalScore += aScore[i];
			_lblStagePoints[i].text = string.Empty + aScore[i];	

		}
		
		_lblPoints.text = string.Empty + TotalScore;

		
	}
	
	/// <summary>
	/// Replays the stored dunk. With no dunk name there is nothing to replay, so only a notice
	/// dialog opens. Otherwise the menu music stops, the replay is set up with the player's name,
	/// star count and stats, and a confirm sound plays. The contest game screen is then pushed with
	/// PUSH_Remove_All, but only when switching to the contest HUD screen succeeds.
	/// </summary>
	private void _OnReviewPressed( GameObject go, bool isDown )
	{
		Screen_DunkContestGameBehaviour screenDunk = SingletonComponent<GameScreenManager>.Instance.GetScreen( (int)GameScreenManager.ScreenID.GameDunkContest ).GetComponent< Screen_DunkContestGameBehaviour >();
		
		if ( string.IsNullOrEmpty(_stats._stats[_player]._aDunkStats[_nDunkIndex]._strDunk) )
		{
			Screen_DialogBehaviour.StartDialog( string.Empty,
												Localization.Get("_NO_DUNK_REPLAY_DATA"),
												null,
												Screen_DialogBehaviour.eDialogFlags.ShowYes | Screen_DialogBehaviour.eDialogFlags.IsPopUp,
												730,
												516 ); 
			return;
		}

		SingletonComponent<Framework.Audio.AudioManager>.Instance.StopChannel(GlobalParams._sndChannelMenuMusic);
		screenDunk.GameDunkContest.SetupRepetition ( _stats._stats[_player]._strTeamPlayer, _stats._stats[_player]._nStarsPlayer, _stats, _player, _nDunkIndex );
		Framework.Utils.SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(RalreVio.GlobalParams._sndMenuOK, RalreVio.GlobalParams._sndChannelMenuFX);
		if (SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.HUDDunkContest, 0))
		{
			SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.GameDunkContest, 2, Framework.GUI.ScreenActions.GotoScreenInfo.GotoScreenMode.PUSH_Remove_All);
		}
		

	}
	
}
