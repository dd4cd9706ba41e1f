/*
 * Receives the dunk animation's events by method name and turns each one into a call on the dunk
 * game logic, a clip on the basket, a show or hide of the cage, or a rim sound. Obstacle shows the
 * cage, and it is hidden again when the dunk starts or ends. Each numbered success handler plays
 * the basket clip with its own name and reports OnDunkEndC(true). The FailB handlers play a
 * failing basket clip with a random rim sound instead. No state is kept here, and each handler
 * dereferences the field it uses, so those fields must be assigned before the events fire.
 */
using UnityEngine;
using Framework.Utils;
using RalreVio;

/*******************************************************************/ /*
	CScript: PlayerDunkEvents
/*******************************************************************/ /**
	encapsulates player dunk animation events
*/

public class PlayerDunkEvents : MonoBehaviour
{
	/***************************************************************
	 *
	 *	Variables
	 *
	 ***************************************************************/	
	
	public GameObject BasketToAnimate;
	/// <summary>
	/// Hidden here at dunk start and end and shown by Obstacle; its clips can only be played while
	/// it is active.
	/// </summary>
	public GameObject DunkCage;
	public BasketballGameDunkContest DunkGameLogic;	// used for ball/player control
	
	/***************************************************************
	 *
	 *	Functions
	 *
	 ***************************************************************/		
	
	#region events handlers

    void InicioMate()
    {
        // Notifies the game logic first, then hides the cage so that an obstacle shown earlier
        // does not remain during the dunk.
        DunkGameLogic.OnDunkStart();
        DunkCage.SetActive(false);
    }

    void RunStart()
    {
        // A relay with no local effect; the handler's name must match the event name in the clip,
        // or the event reaches nothing.
        DunkGameLogic.OnRunStart();
    }
	
	void DunkEnd()
	{
        // Does the same two things as the start handler, so the cage ends up hidden whichever of
        // the two fires last.
        DunkGameLogic.OnDunkEnd();
        DunkCage.SetActive(false);
	}
	
	void FinA()
	{
		// FinA and FinB only relay to the game logic's A and B end handlers; they differ in which
		// handler runs, not in any local effect.
		DunkGameLogic.OnDunkEndA();
	}

    void FinB()
    {
        DunkGameLogic.OnDunkEndB();
    }

    /***************************************************************/
		
	void Obstacle()
	{
		// The cage is activated before Play because the legacy Animation component does not play
		// on an inactive object; a later FailA event replaces this idle clip.
		DunkCage.SetActive(true);
		DunkCage.animation.Play("Dunk_Cage_Idle");
	}
	
	/***************************************************************/

	void Mate01()
	{
		// The basket needs a clip with the same name as each handler, Mate01 to Mate13. Play
		// returns at once, so OnDunkEndC(true) runs in the same frame the clip starts, not when it
		// finishes.
		BasketToAnimate.animation.Play("Mate01");	
        DunkGameLogic.OnDunkEndC(true);
	}	

    void Mate02()
    {
        BasketToAnimate.animation.Play("Mate02");
        DunkGameLogic.OnDunkEndC(true);
    }

    void Mate03()
    {
        BasketToAnimate.animation.Play("Mate03");
        DunkGameLogic.OnDunkEndC(true);
    }

    void Mate04()
    {
        BasketToAnimate.animation.Play("Mate04");
        DunkGameLogic.OnDunkEndC(true);
    }

    void Mate05()
    {
        BasketToAnimate.animation.Play("Mate05");
        DunkGameLogic.OnDunkEndC(true);
    }

    void Mate06()
    {
        BasketToAnimate.animation.Play("Mate06");
        DunkGameLogic.OnDunkEndC(true);
    }

    void Mate07()
    {
        BasketToAnimate.animation.Play("Mate07");
        DunkGameLogic.OnDunkEndC(true);
    }

    void Mate08()
    {
        BasketToAnimate.animation.Play("Mate08");
        DunkGameLogic.OnDunkEndC(true);
    }

    void Mate09()
    {
        BasketToAnimate.animation.Play("Mate09");
        DunkGameLogic.OnDunkEndC(true);
    }

    void Mate10()
    {
        BasketToAnimate.animation.Play("Mate10");
        DunkGameLogic.OnDunkEndC(true);
    }

    void Mate11()
    {
        BasketToAnimate.animation.Play("Mate11");
        DunkGameLogic.OnDunkEndC(true);
    }

    void Mate12()
    {
        BasketToAnimate.animation.Play("Mate12");
        DunkGameLogic.OnDunkEndC(true);
    }

    void Mate13()
    {
        BasketToAnimate.animation.Play("Mate13");
        // Mate13 is the last numbered success handler; a new dunk number needs its own handler and
        // a basket clip of the same name.
        DunkGameLogic.OnDunkEndC(true);
    }
	
	// --------	
	
	void Mate01FailA()
	{
		// FailA animates the cage rather than the basket, and only the DunkCage_01 and DunkCage_07
		// clips are driven from here.
		DunkCage.animation.Play("DunkCage_01");
	}

    void Mate07FailA()
    {
        DunkCage.animation.Play("DunkCage_07");
    }
	
	// --------

	void Mate01FailB()
	{
		BasketToAnimate.animation.Play("Mate01FailB");        							
        // Random.Range with int arguments excludes the upper bound, so the index falls in
        // 0..Length-1. The rim sound array must therefore be non-empty, or the lookup throws. The
        // sound plays on the ball channel.
        SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay( GlobalParams._asndBallRim[ UnityEngine.Random.Range(0, GlobalParams._asndBallRim.Length) ], GlobalParams._sndChannelBall, false );		
	}		

    void Mate02FailB()
    {
        BasketToAnimate.animation.Play("Mate02FailB");
        SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._asndBallRim[UnityEngine.Random.Range(0, GlobalParams._asndBallRim.Length)], GlobalParams._sndChannelBall, false);
    }		

    void Mate03FailB()
    {
        BasketToAnimate.animation.Play("Mate03FailB");
        SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._asndBallRim[UnityEngine.Random.Range(0, GlobalParams._asndBallRim.Length)], GlobalParams._sndChannelBall, false);
    }

    void Mate04FailB()
    {
        BasketToAnimate.animation.Play("Mate04FailB");
        SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._asndBallRim[UnityEngine.Random.Range(0, GlobalParams._asndBallRim.Length)], GlobalParams._sndChannelBall, false);
    }

    void Mate05FailB()
    {
        BasketToAnimate.animation.Play("Mate05FailB");
        SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._asndBallRim[UnityEngine.Random.Range(0, GlobalParams._asndBallRim.Length)], GlobalParams._sndChannelBall, false);
    }

    void Mate06FailB()
    {
        BasketToAnimate.animation.Play("Mate06FailB");
        SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._asndBallRim[UnityEngine.Random.Range(0, GlobalParams._asndBallRim.Length)], GlobalParams._sndChannelBall, false);
    }

    void Mate07FailB()
    {
        BasketToAnimate.animation.Play("Mate07FailB");
        SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._asndBallRim[UnityEngine.Random.Range(0, GlobalParams._asndBallRim.Length)], GlobalParams._sndChannelBall, false);
    }

    void Mate08FailB()
    {
        BasketToAnimate.animation.Play("Mate08FailB");
        SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._asndBallRim[UnityEngine.Random.Range(0, GlobalParams._asndBallRim.Length)], GlobalParams._sndChannelBall, false);
    }

    void Mate09FailB()
    {
        BasketToAnimate.animation.Play("Mate09FailB");
        SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._asndBallRim[UnityEngine.Random.Range(0, GlobalParams._asndBallRim.Length)], GlobalParams._sndChannelBall, false);
    }

    void Mate10FailB()
    {
        BasketToAnimate.animation.Play("Mate10FailB");
        SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._asndBallRim[UnityEngine.Random.Range(0, GlobalParams._asndBallRim.Length)], GlobalParams._sndChannelBall, false);
    }

    void Mate11FailB()
    {
        BasketToAnimate.animation.Play("Mate11FailB");
        SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._asndBallRim[UnityEngine.Random.Range(0, GlobalParams._asndBallRim.Length)], GlobalParams._sndChannelBall, false);
    }

    void Mate12FailB()
    {
        BasketToAnimate.animation.Play("Mate12FailB");
        SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._asndBallRim[UnityEngine.Random.Range(0, GlobalParams._asndBallRim.Length)], GlobalParams._sndChannelBall, false);
    }    

    void Mate13FailB()
    {
        BasketToAnimate.animation.Play("Mate13FailB");
        SingletonComponent<Framework.Audio.AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._asndBallRim[UnityEngine.Random.Range(0, GlobalParams._asndBallRim.Length)], GlobalParams._sndChannelBall, false);
    }
	
	// --------
	
	void MateFail_Ball()
	{
		// Relays to the game logic's ball-fail handler, with no local effect.
		DunkGameLogic.OnDunkBallFail();
	}

	#endregion
}
