/*
 * Keeps one lazily created instance that sends a single challenge request through the
 * ApplicationNetwork singleton and hands the answer back to the caller. RequestChallenge stores
 * the caller's callback, marks a request as pending, subscribes OnNewChallenge to the network's
 * challenge event and sends the submit command matching the challenge type. OnNewChallenge clears
 * the pending flag and calls the stored callback once. Only one callback is kept, so a second
 * request made before the first answer arrives replaces the first caller's callback.
 */
using UnityEngine;
using Framework.Utils;
using Framework.PlatformNetwork;

public class ChallengeManager
{
	public enum eChallengeType
	{
		UserId,
		Email,
		Nick,
		Facebook,
        Random
	}
	
	private static ChallengeManager _instance;
    private ApplicationNetwork.NewChallengeHandler _callback;
	
	private ChallengeManager() 
	{
	}
	
	public static ChallengeManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new ChallengeManager();
                _instance.IsRequestPending = false;
			}
			
			return _instance;
		}
	}

    public bool IsRequestPending { get; private set; }

    public void RequestChallenge(string challenged, string game, string gameEvent, eChallengeType challengeType, ApplicationNetwork.NewChallengeHandler callback)
	{
        IsRequestPending = true;
        _callback = callback;	

        // Removing the handler before adding it keeps exactly one subscription however many
        // requests are made, so each event reaches OnNewChallenge once; removing a handler that is
        // not subscribed has no effect.
        SingletonComponent<ApplicationNetwork>.Instance.OnNewChallengeEvent -= OnNewChallenge;
        SingletonComponent<ApplicationNetwork>.Instance.OnNewChallengeEvent += OnNewChallenge;
        
        // Every submit command receives an empty string instead of a null event name.
        gameEvent = gameEvent == null ? string.Empty : gameEvent;
		switch(challengeType)
		{
		case eChallengeType.UserId:
			SingletonComponent<ApplicationNetwork>.Instance.Cmd_SubmitChallenge(challenged, 
                                                                                game, 
                                                                                gameEvent);
			break;
		case eChallengeType.Email:
			SingletonComponent<ApplicationNetwork>.Instance.Cmd_SubmitFriendChallenge(challenged, 
                                                                                    game, 
                                                                                    gameEvent);
			break;
		case eChallengeType.Nick:
			SingletonComponent<ApplicationNetwork>.Instance.Cmd_SubmitFriendChallengeByNickName(challenged, 
                                                                                          game, 
                                                                                        gameEvent);
			break;
		case eChallengeType.Facebook:
			SingletonComponent<ApplicationNetwork>.Instance.Cmd_SubmitChallengeByFacebook(challenged, 
                                                                                          game, 
                                                                                          gameEvent);
			break;
         case eChallengeType.Random:
            // A random challenge names no opponent, so the challenged argument is not used in this
            // case.
            SingletonComponent<ApplicationNetwork>.Instance.Cmd_SubmitRandomChallenge(game, gameEvent);
            break;
		}
	}

    public void OnNewChallenge(bool success, int responseCode)
    {
        IsRequestPending = false;

        if (_callback != null)
        {
            _callback(success, responseCode);
            // Clearing the callback means a later event still resets the pending flag but calls no
            // one.
            _callback = null;
        }
    }
}
