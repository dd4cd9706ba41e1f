/*
 * Posts game messages with a bundled image to Twitter through the TwitterCombo plugin. Init
 * configures the plugin and adds handlers to the static TwitterManager events; Close removes them
 * and can also log out. Every Share method goes through PerformTwitterAction, which posts at once
 * when logged in. Otherwise it stores the poster and opens the login dialog, and the login-success
 * handler then runs the stored poster. Posting is a coroutine that first copies the image to local
 * storage when streaming assets sit behind a URL, then posts the status with a file path.
 */
using Prime31;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Framework.GUI;
using Framework.GUI.ScreenActions;
using Framework.Utils;
using UnityEngine;

namespace RalreVio
{
    public class Twitter : SingletonComponent<Twitter>
    {
        /// <summary>
        /// Parameterless poster type used for the action that waits on login.
        /// </summary>
        private delegate void DelegateTwitterAction();
       
        /// <summary>
        /// Only one share can wait for login: a second share before login completes replaces the
        /// first. Init and Close reset it to null.
        /// </summary>
        private DelegateTwitterAction _twitterAction;
        private BasketballGame _game;

        /// <summary>
        /// Handlers are added with += only, so each Init has to be matched by a Close, which
        /// removes them.
        /// </summary>
        public void Init()
        {
            _twitterAction = null;
            _game = null;

            TwitterCombo.init("YOUR_TWITTER_CONSUMER_KEY", "YOUR_TWITTER_CONSUMER_SECRET");

            TwitterManager.loginSucceededEvent += OnTwitterLoginSuccess;
            TwitterManager.loginFailedEvent += OnTwitterLoginFail;
            TwitterManager.requestDidFinishEvent += OnTwitterRequestFinish;
            TwitterManager.requestDidFailEvent += OnTwitterRequestFail;
        }

        /// <summary>
        /// Logs out only when bLogout is true and a session exists; the handlers are removed in
        /// both cases.
        /// </summary>
        public void Close(bool bLogout)
        {      
            _twitterAction = null;
            _game = null;

            if (TwitterCombo.isLoggedIn() && bLogout)
            {
                TwitterCombo.logout();
            }

            TwitterManager.loginSucceededEvent -= OnTwitterLoginSuccess;
            TwitterManager.loginFailedEvent -= OnTwitterLoginFail;
            TwitterManager.requestDidFinishEvent -= OnTwitterRequestFinish;
            TwitterManager.requestDidFailEvent -= OnTwitterRequestFail;
        }

        public void ShareGameProductInfo()
        {
            PerformTwitterAction(OnShareGameProductInfo);
        }

        public void ShareTrainingResult(BasketballGame game)
        {
            _game = game;

            PerformTwitterAction(OnShareTrainingResult);
        }

        public void ShareMultipayerResult(BasketballGame game)
        {
            _game = game;

            PerformTwitterAction(OnShareMultipayerResult);
        }

        public void ShareIndividualRank()
        {
            PerformTwitterAction(OnShareIndividualRank);
        }

        public void ShareTeamRank()
        {
            PerformTwitterAction(OnShareTeamRank);
        }

        public void SharePlayerBuy()
        {
            PerformTwitterAction(OnSharePlayerBuy);
        }

        protected override void Awake()
        {
            base.Awake();            
        }

        /// <summary>
        /// A logged-out user sees the login dialog, and the share continues only through
        /// OnTwitterLoginSuccess.
        /// </summary>
        private void PerformTwitterAction(DelegateTwitterAction twitterAction)
        {
            if (TwitterCombo.isLoggedIn())
            {
                twitterAction();
            }
            else
            {
                _twitterAction = twitterAction;
                TwitterCombo.showLoginDialog();
            }
        }

        /// <summary>
        /// Runs the poster that PerformTwitterAction stored before it opened the login dialog.
        /// </summary>
        private void OnTwitterLoginSuccess(string strUserScreenName)
        {
            _twitterAction();
        }

        private void OnTwitterLoginFail(string strMessage)
        {
        }

        private void OnTwitterRequestFinish(object objectParam)
        {
          
        }

        private void OnTwitterRequestFail(string strError)
        {
        }

        private void OnShareGameProductInfo()
        {
            StartCoroutine(PostTwitterMessage("Intenta ganarme en #AllStarsRalreVio! Regístrate y consigue el modo multijugador http://www.league-space.example", "Twitter/twitter_maingame.png"));
        }

        private void OnShareTrainingResult()
        {
            StartCoroutine(PostTwitterMessage("Yo ya me estoy entrenando para ser el nº1 de #AllStarsRalreVio... ¡no te quedes atrás!", "Twitter/twitter_3p_singleplayer.png"));
        }

        private void OnShareMultipayerResult()
        {
            StartCoroutine(PostTwitterMessage("Tri... tri... ¡TRIIIPLE! El reto de los 3 puntos es mío. #AllStarsRalreVio", "Twitter/twitter_3p_multiplayerchallenge.png"));
        }

        private void OnShareIndividualRank()
        {
            StartCoroutine(PostTwitterMessage("¡Voy escalando puestos en #AllStarsRalreVio!", "Twitter/twitter_3p_playerrank.png"));
        }

        private void OnShareTeamRank()
        {
            StartCoroutine(PostTwitterMessage("Mirad el ranking de equipos de la liga All Star de Valbeza!", "Twitter/twitter_3p_teamrank.png"));
        }

        private void OnSharePlayerBuy()
        {
            StartCoroutine(PostTwitterMessage("Acabo de comprar un jugador de la liga All Star de Valbeza!", "Twitter/twitter_playerbuy.png"));
        }

        /// <summary>
        /// Path.Combine joins the file name onto streamingAssetsPath. When that path is a URL (it
        /// contains "://"), it cannot be opened as a file, so the image is downloaded with WWW,
        /// re-encoded as PNG and written to a fixed temp file under persistentDataPath, and that
        /// path is posted instead. An empty file name posts text only.
        /// </summary>
        private IEnumerator PostTwitterMessage(string strMessage, string strStreamingAssetImageFile)
        {
            if (strStreamingAssetImageFile.Length > 0)
            {
                string strImagePath = Path.Combine(Application.streamingAssetsPath, strStreamingAssetImageFile);

                if (strImagePath.Contains("://"))
                {
                    WWW www = new WWW(strImagePath);
                    yield return www;

                    strImagePath = Application.persistentDataPath + "/twitterimagetemp.png";
                    // FileMode.Create overwrites the temp file from any earlier share, so each
                    // post uses the newest image.
                    FileStream file = File.Open(strImagePath, FileMode.Create);
                    BinaryWriter writer = new BinaryWriter(file);
                    writer.Write(www.texture.EncodeToPNG());
                    writer.Close();
                    file.Close();
                }

                TwitterCombo.postStatusUpdate(strMessage, strImagePath);
            }
            else
            {
                TwitterCombo.postStatusUpdate(strMessage);
            }
        }       
    }
}
