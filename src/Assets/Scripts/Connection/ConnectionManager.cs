/*
 * Every five seconds, pushes the connection through three stages: get App42 API and secret keys,
 * then create a guest user if there is no login, then log in. Each check handles only the first
 * stage not yet met. The keys are read from a downloaded text file: the API key is on its first
 * line and the secret on its second.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class ConnectionManager : Framework.Utils.SingletonComponent<ConnectionManager>
{
	#region Attributes

	private WWW _wwwKeys ;
	private string _strApiKey;
	private string _strSecretKey;
	private float _fTimerRetry;

	#endregion Attributes

	#region Unity Messages

	protected override void Awake() {
		// Starting below zero makes the first Update run the checks at once instead of waiting
		// five seconds.
		_fTimerRetry = -1f;
	}
	
	// Update is called once per frame
	private void Update () {
		_fTimerRetry -= Time.deltaTime;
		if (_fTimerRetry < 0f) {
			_fTimerRetry = 5f;
			
			if (! HaveValidApp42Keys ())
			{
				Debug.Log ("Try Get Keys");
				// If a download fails, the keys stay empty, so a new attempt starts at the next
				// five-second check.
				StartCoroutine(TryGetKeys());
			} 
			else if (! Framework.Utils.SingletonComponent<Framework.PlatformNetwork.ApplicationNetwork>.Instance.HaveLogin() )
			{
				Framework.Utils.SingletonComponent<Framework.PlatformNetwork.ApplicationNetwork>.Instance.Cmd_NewGuestUser();
			} 
			else if (! Framework.Utils.SingletonComponent<Framework.PlatformNetwork.ApplicationNetwork>.Instance.IsLogged() )
			{
				Framework.Utils.SingletonComponent<Framework.PlatformNetwork.ApplicationNetwork>.Instance.Login();
			} 
		}
	}

	#endregion Unity Messages

	#region Coroutines
	
	private IEnumerator TryGetKeys() {
		
		// When ApplicationNetwork already has keys, no download is made and initialization goes
		// ahead directly.
		if (! Framework.Utils.SingletonComponent<Framework.PlatformNetwork.ApplicationNetwork>.Instance.HaveKeys () ) {
			
			string strKeysURL = "https://www.keys-host.example/game/app42/keys" + CurrentBundleVersion.version + ".txt";
		
			_wwwKeys = new WWW(strKeysURL);
			yield return _wwwKeys;
			
			if (_wwwKeys != null) {
				
				if (string.IsNullOrEmpty(_wwwKeys.error) && _wwwKeys.isDone == true) {
					
					StringReader reader = new StringReader(_wwwKeys.text);

					_strApiKey = reader.ReadLine();
					_strSecretKey = reader.ReadLine ();
					reader.Close();
						
					Debug.Log ("Api key: " + _strApiKey);
					Debug.Log ("Secret key received");
					
					InitializeApp42();
					
					// Shortens the next wait to one second so the guest-user or login stage
					// follows soon after the keys arrive.
					_fTimerRetry = 1f;

				} else if (!string.IsNullOrEmpty(_wwwKeys.error))
				{
					Debug.Log ("TryGetKeys error : " + _wwwKeys.error);
				}
			}
		} else {
			InitializeApp42();
		}

    }
	
	private bool HaveValidApp42Keys() {
		return (! string.IsNullOrEmpty (_strApiKey)) &&  (! string.IsNullOrEmpty (_strSecretKey) );
	}
	
	private void InitializeApp42() {
		if ( Framework.Utils.SingletonComponent<Framework.PlatformNetwork.ApplicationNetwork>.Instance.HaveKeys () ) {
			Framework.Utils.SingletonComponent<Framework.PlatformNetwork.ApplicationNetwork>.Instance.Init(string.Empty, string.Empty, string.Empty);
			// Non-empty values make HaveValidApp42Keys pass, so Update moves on to the login
			// stages.
			_strApiKey = "Already initialized";
			_strSecretKey = _strApiKey;
		} else {

            // Init takes the secret key before the API key.
            Framework.Utils.SingletonComponent<Framework.PlatformNetwork.ApplicationNetwork>.Instance.Init(string.Empty, _strSecretKey, _strApiKey);
		}
	}
	
	#endregion Coroutines
}
