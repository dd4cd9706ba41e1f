/*
 * Plays the 3-point shootout, both plain and head-tracked, by building its screens and court in
 * code, opening them through the screen manager and stepping engine frames. Fill, Many and Splash
 * give the behaviours the objects their fields expect. Start3P places five carts on an arc around
 * the rim and opens the game. Shoot fires a shot through the player's controller and waits until
 * the next ball is in hand. The tests read the final stats, screen visibility, results labels,
 * coins and stored stats, and the last test checks challenge winners from serialized results.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Framework.PlatformNetwork;
using RalreVio;
using UnityEngine;
using Xunit;
using static Game.Tests.Scene;

namespace Game.Tests
{
    // The 3-point shootout started as the game choice starts it: its HUD on the screens channel, the game screen on the game board
    public class Game3PShootoutTests
    {
        /// <summary>
        /// The round length in seconds. It is given to the game, and the tests use it to run past
        /// the end of a round and to check the time played.
        /// </summary>
        const float RoundDuration = 60f;

        GameObject _game, _results;
        BasketballGame3PShootout _game3P;

        // The inspector's part: every object field of a behaviour left empty gets its own object with that component
        static void Fill(MonoBehaviour behaviour, string skip = null)
        {
            // Walks from the behaviour's own type up to MonoBehaviour, leaving MonoBehaviour out.
            // DeclaredOnly makes each class's fields, private ones included, come up once at their
            // own level. Inside this class, this method hides the Fill imported from Scene.
            for (Type t = behaviour.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Fields that already hold a value, such as arrays set before the call, and
                    // the field named by skip are left as they are.
                    if (f.GetValue(behaviour) != null || f.Name == skip) continue;
                    // A GameObject field gets a child named after the field. A concrete Component
                    // field gets such a child carrying that component, and a string field gets its
                    // own name. Fields of any other type, arrays included, stay empty.
                    if (f.FieldType == typeof(GameObject)) f.SetValue(behaviour, Child(behaviour.gameObject, f.Name));
                    else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract) f.SetValue(behaviour, Child(behaviour.gameObject, f.Name).AddComponent(f.FieldType));
                    else if (f.FieldType == typeof(string)) f.SetValue(behaviour, f.Name);
                }
        }

        static T[] Many<T>(GameObject parent, int count) where T : Component
        {
            // Each item sits on a child of the parent named after the type and its index, so 25
            // sprites give UISprite0 to UISprite24.
            var items = new T[count];
            for (int i = 0; i < count; i++) items[i] = Child(parent, typeof(T).Name + i).AddComponent<T>();
            return items;
        }

        /// <summary>
        /// bLanderex picks the head-tracked game and its screens; otherwise the plain game and its
        /// HUD are built. Arrays are set before Fill because Fill leaves arrays empty. The game
        /// object is hidden before its behaviours are added.
        /// </summary>
        BasketballGame3PShootout Start3P(bool bLanderex = false)
        {
            NewPlayer(GameManager.eGameType._3PShoot);
            Managers();
            var root = new GameObject("Root");

            GameObject hudScreen = Hidden(root, "SCR_3PHUD");
            var hud = hudScreen.AddComponent<Screen_HUDBehaviour>();
            // 25 ball sprites, one for each ball of the five carts of five.
            Set(hud, "_ballUISprites", Many<UISprite>(hudScreen, 25));
            Fill(hud);

            _results = Hidden(root, "SCR_3PMatchResult");
            var results = _results.AddComponent<Screen_ResultsBehaviour>();
            Set(results, "_cartPoints", Many<UILabel>(_results, 5));
            Set(results, "_ballSprites", Many<UISprite>(_results, 25));
            Fill(results);
            // The round in TheRoundEndsWhenTimeRunsOutAndTheResultsShowIt scores 3000, below both
            // point values here, and shows the _VICTORY_MSG1 key.
            results.ShotsPerfect = 25;
            results.PointsForMessage1 = 5000;
            results.PointsForMessage2 = 15000;
            Splash(Get<GameObject>(results, "_BallSplash").AddComponent<Results_BallBehaviour>(), _results);

            // the court: the basket at 3.05 m facing the court (+z), the five carts on the 6.75 m arc from corner to corner
            _game = Child(root, bLanderex ? "SCR_3PGame_Landerex" : "SCR_3PGame");
            _game.SetActive(false);
            if (bLanderex)
            {
                _game.AddComponent<LanderexScreen_3PGameBehaviour>();
                _game3P = _game.AddComponent<BasketballGame3PShootoutLanderex>();
            }
            else
            {
                _game.AddComponent<Screen_3PGameBehaviour>();
                _game3P = _game.AddComponent<BasketballGame3PShootout>();
                _game3P.HudBehaviour = hud;
            }
            _game3P.Rim = Child(_game, "Rim").AddComponent<RimBehaviour>();
            _game3P.Rim.transform.position = new Vector3(0f, 3.05f, 0f);
            _game3P.InputShootControl = Child(_game, "Input").AddComponent<InputShootController>();
            _game3P.Carts = new Cart3PShootoutBehaviour[5];
            _game3P.CartShotPositions = new Transform[5];
            for (int i = 0; i < 5; i++)
            {
                // Each cart is i x 45 degrees round the arc. Cart 1 is at (6.75,0,0), cart 3
                // straight out at (0,0,6.75) and cart 5 at (-6.75,0,0), so carts 1 and 5 stand
                // level with the rim on the x axis.
                float angle = Mathf.PI * i / 4f;
                Vector3 spot = new Vector3(6.75f * Mathf.Cos(angle), 0f, 6.75f * Mathf.Sin(angle));
                Cart3PShootoutBehaviour cart = Child(_game, "Cart" + (i + 1)).AddComponent<Cart3PShootoutBehaviour>();
                cart.CartID = i + 1;
                cart.PrefabBallNormal = Ball(cart.gameObject, "Ball Normal");
                cart.PrefabBallDouble = Ball(cart.gameObject, "Ball Double");
                cart.BallPositions = new List<GameObject>();
                for (int j = 0; j < 5; j++)
                {
                    GameObject position = Child(cart.gameObject, "Position" + j);
                    // Ball slots sit 10% further out than the spot, 0.8 m up and 0.25 m apart
                    // along z. For cart 1 that runs from (7.425,0.8,0) to (7.425,0.8,1).
                    position.transform.position = spot * 1.1f + new Vector3(0f, 0.8f, 0.25f * j);
                    cart.BallPositions.Add(position);
                }
                cart.BallRepositioningDuration = 0.5f;
                _game3P.Carts[i] = cart;
                _game3P.CartShotPositions[i] = Child(_game, "Spot" + (i + 1)).transform;
                _game3P.CartShotPositions[i].position = spot;
            }
            _game3P.PlayerDummyBallHelperName = "Dummy Ball";
            _game3P.AnimShootStateName = "Base Layer.Shoot";
            _game3P.PrepareArmsAnimLength = 0.3f;
            _game3P.RoundDuration = RoundDuration;
            _game3P.ShotEasyness = 1f;
            // HudBehaviour is skipped so that the head-tracked game, which is given no HUD here,
            // keeps it empty instead of getting a made-up one.
            Fill(_game3P, "HudBehaviour");
            if (bLanderex) LanderexScreens(root);

            new GameObject("GameScreenManager").AddComponent<GameScreenManager>();
            EngineHost.Frame();
            // The head-tracked game screen opens first and is given its player, team 1's player 2,
            // before its HUD opens. The plain game opens its HUD first.
            if (bLanderex)
            {
                // as the Landerex team screen launches the game
                GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.ScreenLanderex_3PGame, 2);
                _game.GetComponent<LanderexScreen_3PGameBehaviour>().SetPlayer(TeamsData.Instance.Teams[1], 2);
                GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.ScreenLanderex_3PGame_HUD, 0);
            }
            else
            {
                GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.HUD3P, 0);
                GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.TripleGame, 2);
            }
            // Two frames let the opened screens start the round, so the first test can find a ball
            // in the player's hand.
            EngineHost.Frames(2);
            return _game3P;
        }

        GameObject _resultsLanderex;

        // The head-tracked screens: the HUD, a plain head-tracked screen, and the results, that show the player in front of the camera
        void LanderexScreens(GameObject root)
        {
            GameObject hud = Hidden(root, "SCR_3PGame_Landerex_HUD");
            Fill(hud.AddComponent<LanderexScreenBehaviour>());
            _resultsLanderex = Hidden(root, "SCR_3PGame_Landerex_Results");
            var screen = _resultsLanderex.AddComponent<LanderexScreen_3PResultsBehaviour>();
            // The screen's own array is read and its elements are replaced, so the cart entries
            // written here are the ones the screen holds.
            var carts = Get<Array>(screen, "_cartObjects");
            for (int i = 0; i < carts.Length; i++)
            {
                // Each element is made from the array's element type through its parameterless
                // constructor.
                object cart = Activator.CreateInstance(carts.GetType().GetElementType());
                UISprite[] sprites = Many<UISprite>(_resultsLanderex, 5);
                // Each cart gets five ball sprites, each with a Clean child, plus its own score
                // label.
                foreach (UISprite sprite in sprites) Child(sprite.gameObject, "Clean");
                Set(cart, "_ballSprites", sprites);
                Set(cart, "_cartScore", Child(_resultsLanderex, "CartScore" + i).AddComponent<UILabel>());
                carts.SetValue(cart, i);
            }
            Fill(screen);
            // The splash is taken from the field that Fill has just filled.
            Splash(Get<Results_BallBehaviour>(screen, "_resultBallBehaviour"), _resultsLanderex);
        }

        // The results' feedback splash, hidden until its screen shows it with the message
        void Splash(Results_BallBehaviour splash, GameObject results)
        {
            // Starts hidden. The arrays are set before Fill, since Fill leaves arrays untouched,
            // with four entries each for times, fractions and colors.
            splash.gameObject.SetActive(false);
            Set(splash, "_Flash_Times", new float[4]);
            Set(splash, "_Flash_Fracciones", new float[4]);
            Set(splash, "_Text_Colors", new Color[4]);
            Set(splash, "_resultsScreens", new[] { results });
            Fill(splash);
            // The text object gets label, localize and animation components. The results test
            // reads the localize key from it.
            Get<GameObject>(splash, "_Results_Text").AddComponent<UILabel>();
            Get<GameObject>(splash, "_Results_Text").AddComponent<UILocalize>();
            Get<GameObject>(splash, "_Results_Text").AddComponent<Animation>();
            Get<GameObject>(splash, "_Ball_Results").AddComponent<Animation>();
        }

        /// <summary>
        /// The shooting player is kept in a private field, so it is read by reflection.
        /// </summary>
        BasketballPlayerShoot Player { get { return Get<BasketballPlayerShoot>(_game3P, "_player"); } }

        BasketballGame3PShootout.ResultStats Stats { get { return _game3P.GetFinalResultStats(1, true, false); } }

        // The player shoots the ball in hand with that input, and the ball flies until its result is in
        void Shoot(Vector2 input)
        {
            Player.GetController<BasketballPlayerControllerShoot>().AutomaticShot(input);
            // The attempt count before the shot. The loop runs until the count has grown and the
            // player holds a ball again, or until 300 frames pass, so the next shot can start
            // right away.
            int nShots = Stats._nShotsAttempted;
            for (int i = 0; i < 300 && (Stats._nShotsAttempted == nShots || !Player.HasBallAttachedToHand()); i++) EngineHost.Frame();
            // Exactly one attempt must have been added.
            Assert.Equal(nShots + 1, Stats._nShotsAttempted);
        }

        // Half-way between the rim's and the board's limits of the game's current difficulty: a bank shot that goes in
        Vector2 BankShot { get { ShotDifficulty d = _game3P.GetShotDifficulty(Player); return new Vector2(0f, (d._fMaxInputNearFarRimSuccess + d._fMaxInputFarBoardSuccess) * 0.5f); } }

        [Fact]
        public void ShotsFromACartScoreOneABallAndTwoTheMoneyBall()
        {
            Start3P();
            Assert.True(Player.HasBallAttachedToHand());
            // Four straight shots make cart 1's first four balls, one point each.
            for (int i = 0; i < 4; i++) Shoot(Vector2.zero);
            Assert.Equal(4, Stats._nFinalPoints);
            // Cart 1's fifth ball, the money ball, is aimed short. The straight shot after it is
            // cart 2's first ball.
            Shoot(new Vector2(0f, -0.7f));
            Shoot(Vector2.zero);

            // the missed money ball of cart 1 broke the streak; cart 2's first ball went in
            Assert.Equal(BasketballGame.ShotResult.SuccessNormalClean, Stats._listCartResults[0][0]);
            Assert.Equal(BasketballGame.ShotResult.Fail, Stats._listCartResults[0][4]);
            Assert.Equal(BasketballGame.ShotResult.SuccessNormalClean, Stats._listCartResults[1][0]);
            // These finish cart 2: three more normal balls, then the money ball worth 2.
            for (int i = 0; i < 3; i++) Shoot(Vector2.zero);
            Shoot(Vector2.zero);
            Assert.Equal(BasketballGame.ShotResult.SuccessSpecialClean, Stats._listCartResults[1][4]);
            Assert.Equal(4 + 4 + 2, Stats._nFinalPoints);
            // The streak of 5 is cart 2's five made balls, since cart 1's run of four ended at the
            // miss.
            Assert.Equal(5, Stats._nMaxConsecutive);
            // After ten balls the player stands on cart 3's spot, to three decimals.
            Assert.Equal(0f, Vector3.Distance(_game3P.CartShotPositions[2].position, Player.Position), 3);
        }

        [Fact]
        public void TheCornerCartsCantBank()
        {
            Start3P();
            // From cart 1, level with the rim, the bank input misses in the air. From cart 2, at
            // 45 degrees, the same kind of input goes in off the board and counts as
            // SuccessNormal, not clean.
            Shoot(BankShot);
            Assert.Equal(BallBehaviour.ShotType.Miss_Air, Player.CurrentShotResult._shotType);
            Assert.Equal(BasketballGame.ShotResult.Fail, Stats._listCartResults[0][0]);

            // These four straight shots finish cart 1 and move the player on to cart 2.
            for (int i = 0; i < 4; i++) Shoot(Vector2.zero);
            Shoot(BankShot);
            Assert.Equal(BallBehaviour.ShotType.Success_Board, Player.CurrentShotResult._shotType);
            Assert.Equal(BasketballGame.ShotResult.SuccessNormal, Stats._listCartResults[1][0]);
        }

        [Fact]
        public void TheRoundEndsWhenTimeRunsOutAndTheResultsShowIt()
        {
            Start3P();
            int nCoins = PersistenceManager.Instance.Coins;
            // Three made shots at 1000 each give the final score of 3000, and cart 1's fourth slot
            // stays Empty.
            for (int i = 0; i < 3; i++) Shoot(Vector2.zero);
            // Runs one second past the 60 s round. The time played still equals 60 to two
            // decimals, so the clock stops at the end of the round.
            EngineHost.RunFor(RoundDuration + 1f);

            Assert.True(_results.activeSelf);
            Assert.False(_game.activeSelf);
            Assert.Equal(BasketballGame.ShotResult.Empty, Stats._listCartResults[0][3]);
            Assert.Equal(RoundDuration, Stats._fTimePlayed, 2);
            Assert.Equal(3000, Stats._nFinalScore);
            Assert.Equal("3", Get<UILabel>(_results.GetComponent<Screen_ResultsBehaviour>(), "_points").text);
            Assert.Equal("3", Get<UILabel[]>(_results.GetComponent<Screen_ResultsBehaviour>(), "_cartPoints")[0].text);
            Assert.Equal("_VICTORY_MSG1", Get<GameObject>(_results.GetComponent<Screen_ResultsBehaviour>(), "_BallSplash").GetComponentInChildren<UILocalize>().key);
            // Coins rise by 3000 / 195 in integer division, which is 15 (195 x 15 = 2925).
            Assert.Equal(nCoins + 3000 / 195, PersistenceManager.Instance.Coins);
            // The round is stored as one game under the "triples" key.
            Assert.Equal(1, PersistenceManager.Instance.GameStatsDic["triples"].TrainingStats._games);
        }
        [Fact]
        public void AHeadTrackedRoundPlaysTheChosenPlayerAndEndsOnItsResultsWhereARetryStartsAnother()
        {
            Start3P(true);
            // The player is the very descriptor that Start3P passed to SetPlayer.
            Assert.Same(TeamsData.Instance.Teams[1].Players[2], Player.GetPlayerDesc());
            Shoot(Vector2.zero);
            // Keeps the player's object so it can be compared with the one after the retry.
            GameObject goPlayer = Player.GetPlayerGameObject();
            EngineHost.RunFor(RoundDuration + 1f);

            // the court stays behind the results, the player stands where they show him
            Assert.True(_resultsLanderex.activeSelf);
            Assert.True(_game.activeSelf);
            var screen = _resultsLanderex.GetComponent<LanderexScreen_3PResultsBehaviour>();
            // At the end the player's object is moved under the results screen's player position,
            // while the court stays active.
            Assert.Same(Get<Transform>(screen, "_playerPosition"), goPlayer.transform.parent);
            Assert.Equal("1000", Get<UILabel>(screen, "_totalScoreLabel").text);
            // A single made ball, worth 1000 points, gives the Fail animation state.
            Assert.Equal(BasketballPlayerShoot.AnimationState.Fail, ((BasketballGame3PShootoutLanderex)_game3P).GetAnimationStateByScore());

            // LaunchRetryGame is private, so it is called by reflection.
            screen.GetType().GetMethod("LaunchRetryGame", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(screen, null);
            EngineHost.Frames(2);
            Assert.False(_resultsLanderex.activeSelf);
            // The retry makes a new player object, with no attempts and a ball in hand.
            Assert.NotSame(goPlayer, Player.GetPlayerGameObject());
            Assert.Equal(0, Stats._nShotsAttempted);
            Assert.True(Player.HasBallAttachedToHand());
        }
        [Fact]
        public void APauseStopsTheClockARetryStartsANewRoundAndAnExitGivesNoCoins()
        {
            Start3P();
            // The pause screen is built after the start and registered by name, so the screen
            // manager knows it when the pause button is toggled.
            var pause = Hidden(GameObject.Find("Root"), "SCR_Pause", "Btn_MainMenu", "Btn_Retry", "Btn_Options", "Btn_Help");
            Fill(pause.AddComponent<Screen_Pause>());
            GameScreenManager.Instance.RegisterScreen("SCR_Pause");
            Shoot(Vector2.zero);

            _game3P.HudBehaviour.OnTogglePauseButton();
            EngineHost.Frame();
            Assert.True(pause.activeSelf);
            // Five seconds spent paused leave the time played unchanged.
            float fTimePlayed = Stats._fTimePlayed;
            EngineHost.RunFor(5f);
            Assert.Equal(fTimePlayed, Stats._fTimePlayed);

            // Retry is clicked by sending OnClick to the button object. One frame later the game
            // is running again on an empty round.
            pause.transform.Find("Btn_Retry").gameObject.SendMessage("OnClick");
            EngineHost.Frame();
            Assert.False(_game3P.IsGamePaused());
            Assert.Equal(0, Stats._nShotsAttempted);
            Assert.True(Player.HasBallAttachedToHand());

            int nCoins = PersistenceManager.Instance.Coins;
            Shoot(Vector2.zero);
            // Leaving through ExitGame(true) still shows the results, but it gives no credits and
            // leaves the coins as they were, unlike the timed end in
            // TheRoundEndsWhenTimeRunsOutAndTheResultsShowIt.
            _game3P.ExitGame(true);
            EngineHost.Frame();
            Assert.True(_results.activeSelf);
            Assert.Equal(0, Stats._nFinalCredits);
            Assert.Equal(nCoins, PersistenceManager.Instance.Coins);
        }

        static SimpleJSON.JSONClass Result(int nPoints, float fTimePlayed)
        {
            // Only the points and the time played are set before serializing, and these are the
            // two values the challenge test varies.
            var stats = new BasketballGame3PShootout.ResultStats();
            stats._nFinalPoints = nPoints;
            stats._fTimePlayed = fTimePlayed;
            return stats.serialize();
        }

        [Fact]
        public void AChallengeIsWonWithMorePointsOrOnATieWithLessTime()
        {
            // signed in as "me": the session the App42 user service holds after the sign-in
            EngineHost.Reset();
            var network = new GameObject("Network");
            var provider = network.AddComponent<Framework.PlatformNetwork.App42.App42Provider>();
            provider.Init("", "secret", "api");
            Get<com.shephertz.app42.paas.sdk.csharp.user.UserService>(provider, "_userService").SetSessionId("session");
            Set(network.AddComponent<PlatformNetworkManager>(), "_provider", provider);
            var application = network.AddComponent<ApplicationNetwork>();
            // Disabled, so its Start and Update do not run.
            application.enabled = false;
            // The signed-in user is "me", so imWinner answers for whichever side "me" is on.
            Set(application, "_loginInfo", new GuestUserData { PlatformUser = "me", ProfileName = "Me" });

            var challenge = new Challenge { Game = "triples", Challenger = "me", Challenged = "you" };
            challenge.ChallengerResult = Result(12, 60f);
            challenge.ChallengedResult = Result(10, 40f);
            // 12 points against 10: more points win, whatever the time.
            Assert.True(challenge.imWinner());
            challenge.ChallengedResult = Result(12, 50f);
            // 12 points against 12: the tie goes to the side with less time, 50 s against 60 s, so
            // "me" loses.
            Assert.False(challenge.imWinner());
            challenge.ChallengerResult = Result(12, 45f);
            // 45 s against 50 s on the same 12 points, so "me" wins.
            Assert.True(challenge.imWinner());

            challenge.Challenger = "you";
            challenge.Challenged = "me";
            // With the roles swapped, "me" is the challenged side with 12 points in 50 s against
            // 12 in 45 s, and loses.
            Assert.False(challenge.imWinner());
        }
    }
}
