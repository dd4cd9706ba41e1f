/*
 * Shows one friend row. configure stores the friend, fills the name label, picks the button icon
 * from the installed flag, and marks the profile picture for download when the friend id changes.
 * Update starts the download coroutine only once the object is active in the hierarchy, and the
 * coroutine throws away its result if the row was reconfigured in the meantime. Clicking the
 * icon's parent ControlInput opens the game selection dialog, and a chosen game starts a challenge
 * against this friend's id.
 */
using System.Collections;
using System.Collections.Generic;
using Framework.GUI;
using Framework.Utils;
using UnityEngine;

public class FacebookGrid : MonoBehaviour
{
	[SerializeField]
	private UISprite			_buttonIcon	= null;
	
	[SerializeField]
	private UITexture			_photo		= null;
	[SerializeField]
	private GameObject			_loadingPhoto = null;
	
	[SerializeField]
	public UILabel				_name		= null;
	
	[SerializeField]
	private string				_id			= string.Empty;
	
	[SerializeField]
	private bool				_installed	= false;
	
	public bool					_instaledGame	{ get { return _installed; } }
	
	private bool				_doStartCoroutine = false;
	
	private FacebookFriend		_friendData = new FacebookFriend();
	
	public void configure( FacebookFriend friend )
	{
		_loadingPhoto.SetActive(false);

		// We will do the facebook request when the GameObject is actually activated.
		_doStartCoroutine |= _friendData.id != friend.id;
		
		// The |= above compares against the old friend before it is replaced here, and it keeps an
		// earlier pending download flagged even if this call passes the same id.
		_friendData = friend;
		_id = friend.id;
		_installed = friend.installed;
		
		// Apply configure		
		if ( _name )
		{
			_name.text = friend.name;
		}
		
		if ( _buttonIcon != null )
		{
			// The icon depends only on whether the friend has the game installed.
			_buttonIcon.spriteName = friend.installed ? "Icn_Match" : "Icn_Messages";
		}
		
	}
		
		
	
	void Update()
	{
		// Unity can't start a coroutine on an inactive object, so the request waits here until the
		// row is shown. Clearing the flag first means one download per id change.
		if ( _doStartCoroutine && gameObject.transform.gameObject.activeInHierarchy )
		{	
			_doStartCoroutine = false;
			StartCoroutine( LoadFBPictureCallback(_friendData) );
		}
		
		
	}
	
	void Awake()
	{
		if ( _buttonIcon != null )
		{
			ControlInput input = _buttonIcon.transform.parent.GetComponent<ControlInput>();
			
			if ( input != null )
			{
				// Removing before adding keeps the handler subscribed at most once on that
				// ControlInput.
				input.OnClickEvent -= OnFBFriendSelected;
				input.OnClickEvent += OnFBFriendSelected;
			}
		}		
	}
	
    public void OnDisabled()
    {
       
    }
	
	public void ChangeColor(Color _NewColor)
	{
		UISprite sprite = this.gameObject.GetComponent<UISprite>();
		sprite.color = _NewColor;
	}
	
	private IEnumerator LoadFBPictureCallback( FacebookFriend friend )
	{
		WWW url = new WWW( "http://graph.facebook.com/"+friend.id+"/picture" );
		Texture2D textFb2 = new Texture2D( 128, 128, TextureFormat.ARGB32, false );
		
		_loadingPhoto.SetActive( true );
		_photo.transform.parent.gameObject.SetActive( false );
		
		// The id is captured before yielding, so a row that was reused for another friend during
		// the download discards the stale picture instead of showing it.
		string callerId = _id;
		
		yield return url;
			
		if ( callerId != _id )
		{
			Debug.Log( this.GetType() + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + ": Caller id " + callerId + " is different to current id " + _id + ". This call will be skipped!");
		}
		else
		{
			// The texture is assigned first and then filled in place from the downloaded bytes, so
			// the UITexture shows the loaded image.
			_photo.GetComponent<UITexture>().mainTexture = textFb2;
			url.LoadImageIntoTexture(textFb2);
			
			_loadingPhoto.SetActive( false );
			_photo.transform.parent.gameObject.SetActive( true );
		}
	}
	
	private void OnGameSelection_Facebook( GameManager.eGameType selectedGame )
	{
		string gameName = GameManager.GetGameName(selectedGame);
		Screen_NewChallenge cScreenNewChallenge = SingletonComponent<GameScreenManager>.Instance.GetScreen( (int)GameScreenManager.ScreenID.NewChallenge ).GetComponent<Screen_NewChallenge>();
		// No challenge starts if the game name is empty or another challenge request is still
		// pending. In that case the selection does nothing.
		if ( gameName.Length > 0 && !ChallengeManager.Instance.IsRequestPending )
		{
			cScreenNewChallenge.LoadingNewChallengeIcon.SetActive(true);
			GameManager.Instance.StartChallenge( this._id, gameName, string.Empty, ChallengeManager.eChallengeType.Facebook );
		}
	}
	
	public void OnFBFriendSelected(GameObject go)
	{
		Screen_SelectGame2.StartDialog( OnGameSelection_Facebook );
	}	
}
