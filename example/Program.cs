// The start: the Unity player's part for the game's scripts, on the engine stand-in. It registers the builders of the
// game's two scenes (the intro, then "Game3PShootout con menus"), holding the game's own classes with the field values
// the scene assets would hold, loads the intro and runs the frames. It prints what the player sees (the screens shown,
// their labels, sprites, buttons and text fields, the log) and reads each line of standard input as a touch on the button
// of that name ("Btn_Select#2", the second of that name; "Input 240" flicks the object named Input 240 pixels up the
// screen, a shot; "Input x30" taps it 30 times; "_email=text" types the text into that field and submits it; "Back" is the
// device's back key; "Left" and "Right" touch the left and right half of the screen; an empty line waits). A first line
// "SCR_SceneIntro" touches the intro. It ends at the end of the input or when the game quits.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Framework.Audio;
using Framework.GUI;
using Framework.GUI.ScreenActions;
using Framework.PlatformNetwork;
using Framework.PlatformNetwork.App42;
using Framework.Stats;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using RalreVio;
using UnityEngine;

static class Program
{
    const string IntroScene = "Intro";
    const string MenusScene = "Game3PShootout con menus";

    static GameObject _root, _floor;
    static string _shown = "", _view = "";

    static void Main()
    {
        EngineHost.Reset();
        // the device holds a Twitter account, which Twitter's sign-in opens for
        Prime31.TwitterCombo.deviceAccount = "player";
        // and the cloud's Facebook account that FACEBOOK_ACCOUNT names, if any, which Facebook's sign-in opens for
        Prime31.FacebookCombo.deviceAccountId = Environment.GetEnvironmentVariable("FACEBOOK_ACCOUNT");
        EngineHost.RegisterScene(IntroScene, Intro);
        EngineHost.RegisterScene(MenusScene, Menus);
        Application.LoadLevel(IntroScene);
        // the intro, which the first line may touch, then the main menu while the player's guest account signs in
        Wait(0f);
        string line = Console.ReadLine();
        if (line != null && line.Trim() == "SCR_SceneIntro")
        {
            Console.WriteLine("> SCR_SceneIntro");
            Input.SetMouse(new Vector3(640f, 360f, 0f), true);
            EngineHost.Frame();
            Input.SetMouse(new Vector3(640f, 360f, 0f), false);
            line = Console.ReadLine();
        }
        Wait(4f);
        for (int i = 0; i < 30 && !ApplicationNetwork.Instance.IsLogged(); i++) Wait(1f);
        for (; !EngineHost.QuitRequested && line != null; line = Console.ReadLine())
        {
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int flick, taps;
            if (line.Contains("=")) Type(line.Substring(0, line.IndexOf('=')).Trim(), line.Substring(line.IndexOf('=') + 1));
            else if (words.Length == 1 && words[0] == "Back") BackKey();
            else if (words.Length == 1 && (words[0] == "Left" || words[0] == "Right")) SideTouch(words[0]);
            else if (words.Length == 2 && int.TryParse(words[1], out flick)) Touch(words[0], flick);
            else if (words.Length == 2 && words[1].StartsWith("x") && int.TryParse(words[1].Substring(1), out taps)) Touch(words[0], 0, taps);
            else if (words.Length > 0) Touch(line.Trim());
            Wait(2f);
        }
        Console.WriteLine(EngineHost.QuitRequested ? "The game quit." : "End of input.");
    }

    // Frames for a while, printing the view each time other screens show, and at the end if it changed
    static void Wait(float seconds)
    {
        for (float t = 0f; t < seconds && !EngineHost.QuitRequested; t += EngineHost.DeltaTime)
        {
            EngineHost.Frame();
            string shown = string.Join(", ", Screens().Select(s => s.name));
            if (shown != _shown) Print();
            _shown = shown;
        }
        Print();
    }

    static IEnumerable<GameObject> Screens()
    {
        GameObject intro = GameObject.Find("SCR_SceneIntro");
        if (intro != null) yield return intro;
        if (_root == null) yield break;
        foreach (Transform t in _root.transform)
            if (t.gameObject.activeSelf) yield return t.gameObject;
    }

    // The screens shown, their labels, their sprites, the buttons a touch reaches and the fields to type in
    static void Print()
    {
        var view = new System.Text.StringBuilder();
        foreach (GameObject screen in Screens())
        {
            view.AppendLine("[" + screen.name + "]");
            foreach (UILabel label in screen.GetComponentsInChildren<UILabel>())
                if (!string.IsNullOrEmpty(label.text)) view.AppendLine("  " + label.name + ": " + label.text);
            var sprites = screen.GetComponentsInChildren<UISprite>().Select(sprite => sprite.spriteName).Where(name => !string.IsNullOrEmpty(name));
            var shown = sprites.GroupBy(name => name).Select(g => g.Count() > 1 ? g.Key + " x" + g.Count() : g.Key).ToArray();
            if (shown.Length > 0) view.AppendLine("  sprites: " + string.Join(", ", shown));
            var buttons = screen.GetComponentsInChildren<Collider>().Where(Touchable)
                .Where(button => button.GetComponent<ControlInput>() != null || button.GetComponent<UIButton>() != null)
                .Select(button => button.name).ToArray();
            if (buttons.Length > 0) view.AppendLine("  buttons: " + string.Join(", ", buttons));
            var fields = screen.GetComponentsInChildren<UIInput>().Select(field => field.name).ToArray();
            if (fields.Length > 0) view.AppendLine("  fields: " + string.Join(", ", fields));
        }
        if (view.ToString() != _view) Console.Write(view);
        _view = view.ToString();
    }

    // The device's back key, held for a frame
    static void BackKey()
    {
        Console.WriteLine("> Back");
        Input.SetKey(KeyCode.Escape, true);
        EngineHost.Frame();
        Input.SetKey(KeyCode.Escape, false);
    }

    // Text typed into the field of that name, then submitted as the Return key does
    static void Type(string name, string text)
    {
        Console.WriteLine("> " + name + "=" + text);
        UIInput input = Reached().SelectMany(screen => screen.GetComponentsInChildren<UIInput>()).FirstOrDefault(field => field.name == name);
        if (input == null)
        {
            Console.WriteLine("  (no field named " + name + ")");
            return;
        }
        input.value = text;
        EventDelegate.Execute(input.onSubmit);
    }

    // The screens a touch reaches, the front first: a popup or a modal dialog shown takes the touches alone
    static IEnumerable<GameObject> Reached()
    {
        var screens = Screens().OrderBy(Front).ToList();
        var modal = screens.Where(screen => Front(screen) < 0 || screen.GetComponent<ScreenBehaviour>() != null
            && screen.GetComponent<ScreenBehaviour>().Modal != GotoScreenInfo.ModalMode.None).ToList();
        return modal.Count > 0 ? modal : screens;
    }

    // A touch on the object of that name (name#2, the second of that name): NGUI sends the press, the release and the
    // click to the collider it hits; a flick (a distance in pixels up the screen) sends the press, the drag, its stop and
    // the release instead; quick taps, a tenth of a second apart, touch it again and again
    static void Touch(string name, int flick = 0, int taps = 1)
    {
        Console.WriteLine("> " + name + (flick != 0 ? " " + flick : "") + (taps > 1 ? " x" + taps : ""));
        int nth = name.Contains("#") ? int.Parse(name.Substring(name.IndexOf('#') + 1)) : 1;
        name = name.Split('#')[0];
        foreach (GameObject screen in Reached())
            foreach (Collider collider in screen.GetComponentsInChildren<Collider>())
                if (collider.name == name && Touchable(collider) && --nth == 0)
                {
                    for (; taps > 1; taps--, EngineHost.RunFor(0.1f))
                    {
                        collider.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
                        collider.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
                        collider.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                    }
                    UICamera.lastTouchPosition = new Vector2(640f, 100f);
                    collider.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
                    if (flick != 0)
                    {
                        UICamera.lastTouchPosition = new Vector2(640f, 100f + flick);
                        collider.SendMessage("OnDrag", new Vector2(0f, flick), SendMessageOptions.DontRequireReceiver);
                        collider.SendMessage("OnDrag", Vector2.zero, SendMessageOptions.DontRequireReceiver);
                    }
                    collider.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
                    if (flick == 0) collider.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                    return;
                }
        Console.WriteLine("  (nothing named " + name + " to touch)");
    }

    static bool Touchable(Component button)
    {
        Collider collider = button.GetComponent<Collider>();
        return collider != null && collider.enabled;
    }

    // The popups lie in front of the screens, the screens in front of the game board
    static int Front(GameObject screen)
    {
        ScreenBehaviour behaviour = screen.GetComponent<ScreenBehaviour>();
        int channel = behaviour == null ? 0 : behaviour.ChannelID;
        return channel == (int)GameScreenManager.ChannelID.PopUp ? -1 : channel;
    }

    // The intro scene: the studio's splash fading out, then the menus scene loading behind it
    static void Intro()
    {
        GameObject intro = new GameObject("SCR_SceneIntro");
        LaunchSplash splash = intro.AddComponent<LaunchSplash>();
        Set(splash, "_fadeOFF_Speed", 5f);
        Set(splash, "_fadeON_Speed", 5f);
        Set(splash, "_fadeON_Launch", 2.5f);
        Set(splash, "_SceneLoad_LaunchStart", 3f);
        splash._Fade = Child(intro, "Fade").AddComponent<UISprite>();
        splash._Fade.color = Color.black;
        splash.Loading = Child(intro, "Loading");
    }

    // The menus scene: the managers, the network over the App42 cloud, and Root holding the screens
    static void Menus()
    {
        GameObject managers = new GameObject("Managers");
        managers.AddComponent<AudioManager>();
        managers.AddComponent(typeof(GameScreenManager).Assembly.GetType("CameraManager"));
        AppStatsManager stats = managers.AddComponent<AppStatsManager>();
        Set(stats, "_pageBlackListUser", new string[0]);
        Set(stats, "_providers", new IAppStatsProvider[] { managers.AddComponent<AppStatsGameAnalytics>() });

        GameObject network = new GameObject("Network");
        App42Provider provider = network.AddComponent<App42Provider>();
        Set(provider, "_apiKey", "basketball-api-key");
        Set(provider, "_secretKey", "basketball-secret-key");
        Set(provider, "_adminKey", "basketball-admin-key");
        Set(network.AddComponent<PlatformNetworkManager>(), "_provider", provider);
        ClientMessageScheduler scheduler = network.AddComponent<ClientMessageScheduler>();
        Set(scheduler, "_msgIntervalSeconds", 0.1f);
        Set(scheduler, "_msgRetrySeconds", 5f);
        Set(scheduler, "_msgTimeoutSeconds", 10f);
        network.AddComponent<ApplicationNetwork>();
        network.AddComponent<FacebookValbeza>();
        network.AddComponent<RalreVio.Twitter>();
        network.AddComponent<ConnectionManager>();

        // the court's floor, mirroring what the menu's camera sees
        _floor = new GameObject("Floor");
        _floor.AddComponent<PlanarReflection>();

        PlayerModels();
        _root = new GameObject("Root");
        Screen_PopUp popUp = Screen<Screen_PopUp>("SCR_TutorialPopUp", "Bkg_CrystalBackground", "Btn_SkipTutorials");
        Part<UISprite>(popUp, "_background", "Bkg_CrystalBackground");
        Bind(popUp, "_tutorialButton", "Btn_SkipTutorials");
        Screen_DialogBehaviour dialog = Screen<Screen_DialogBehaviour>("SCR_DialogYesNoCancel", "Btn_Yes", "Btn_No", "Btn_Cancel");
        Bind(dialog, "_yesButton", "Btn_Yes");
        Bind(dialog, "_noButton", "Btn_No");
        Bind(dialog, "_cancelButton", "Btn_Cancel");
        Screen<Screen_GenericMessageBoxBehaviour>("SCR_GenericMessageBox", "Btn_Button");
        Screen_MainMenu3DBehaviour menu = Screen<Screen_MainMenu3DBehaviour>("SCR_MainMenu", "Btn_Training", "Btn_Multiplayer",
            "Btn_Rankings", "Btn_Events", "Btn_Profile", "Btn_Teams", "Btn_Enjoy", "Btn_Help", "Btn_Rate", "Btn_Start", "Btn_VS",
            "Btn_Options", "Btn_Facebook", "Btn_Twitter", "Btn_Web", "Btn_LoginFB");
        Set(menu, "_Player", Players(menu.gameObject, "_Player"));
        Set(menu, "_Reflexion", _floor);
        Part<Animation>(menu, "_Logo");
        foreach (string[] button in new[] { new[] { "_multiButton", "Btn_Multiplayer" }, new[] { "_btnRankings", "Btn_Rankings" },
            new[] { "_btnProfile", "Btn_Profile" }, new[] { "_btnEvents", "Btn_Events" }, new[] { "_btnFacebookLogin", "Btn_LoginFB" },
            new[] { "_trainingButton", "Btn_Training" }, new[] { "_teamsButton", "Btn_Teams" }, new[] { "_playerEmptyButton", "Btn_Start" },
            new[] { "_RateBtn", "Btn_Rate" }, new[] { "_EnterBtn", "Btn_Enjoy" } })
            Bind(menu, button[0], button[1]);
        Screen_SelectGame2 select = Screen<Screen_SelectGame2>("SCR_SelectGame", "Btn_3PShoot", "Btn_21", "Btn_Posesion",
            "Btn_SlamDunk", "Btn_Back", "Btn_Play", "3D_Activated", "Btn_Info");
        foreach (string image in new[] { "_3PImg", "_21Img", "_PossessionImg", "_SlamdunkImg" }) Part<UITexture>(select, image);
        TeamDialog();
        Screen<Screen_BuyConfirmationBheaviour>("SCR_BuyConfirmation", "Btn_Button", "Btn_Back");
        Screen<Screen_NewPlayer>("SCR_NewPlayer", "Btn_Button", "Btn_Facebook", "Btn_Twitter");
        Screen<Screen_ExitAppConfirmationBheaviour>("SCR_ExitAppConfirmation", "Btn_Button", "Btn_Back");
        Screen<Screen_MenuHelpBehaviour>("SCR_Help", "Btn_Back", "Btn_Register", "Btn_ArrowBack", "Btn_ArrowNext");
        Screen<Screen_MessageBox>("SCR_MessageBox", "Btn_Back", "Btn_Register", "Btn_Login");
        Screen<Screen_LogoutConfirmation>("SCR_LogoutConfirmation", "Btn_Button", "Btn_Back");
        Screen<Screen_ShareRanking>("SCR_Share", "Btn_Back", "Btn_Facebook", "Btn_Twitter");
        Rankings();
        Screen<Screen_PublishFacebookConfirmationBehaviour>("SCR_PublishFacebookConfirmation", "Btn_Button", "Btn_Back");
        Screen<Screen_PublishTwitterConfirmationBehaviour>("SCR_PublishTwitterConfirmation", "Btn_Button", "Btn_Back");
        Screen<Screen_VersionMessageBox>("SCR_VersionMessageBox", "Btn_Button", "Btn_Back");
        Screen<Screen_ActiveEventsBehaviour>("SCR_ActiveEvents", "Btn_Back", "Btn_ArrowBack", "Btn_ArrowNext", "Btn_Info", "Btn_Play");
        Screen<Screen_DialogContestBehaviour>("SCR_DialogContest", "Btn_Button", "Btn_Legal");
        Profile();
        Multiplayer();
        Screen_Pause pause = Screen<Screen_Pause>("SCR_Pause", "Btn_MainMenu", "Btn_Retry", "Btn_Options", "Btn_Help");
        Wired(pause, "Btn_Continue", pause.OnClickContinue);
        Bind(pause, "_continueButton", "Btn_Continue");
        Bind(pause, "_retryButton", "Btn_Retry");
        Bind(pause, "_exitButton", "Btn_MainMenu");
        Screen<Screen_ExitGameConfirmationBheaviour>("SCR_ExitGameConfirmation", "Btn_Button", "Btn_Back");
        Shootout();
        Landerex();
        Game21();
        DunkContest();
        LastPossession();
        foreach (Component screen in _root.GetComponentsInChildren<ScreenBehaviour>(true)) ResultButtons(screen);
        foreach (Component screen in _root.GetComponentsInChildren<ScreenBehaviour>(true)) BallSplash(screen, "_BallSplash");
        foreach (Component screen in _root.GetComponentsInChildren<ScreenBehaviour>(true)) Wire(screen);

        new GameObject("GameScreenManager").AddComponent<GameScreenManager>();
    }

    // The profile: the player's stats of each game, in training and in multiplayer, on tabs
    static void Profile()
    {
        Screen_ProfileBehaviour profile = Screen<Screen_ProfileBehaviour>("SCR_Profile", "Btn_Register", "Btn_Back", "Btn_Logout",
            "Btn_ArrowBack", "Btn_ArrowNext", "Btn_Multiplayer", "Btn_Training");
        GameObject indicators = Child(profile.gameObject, "Indicators");
        Child(indicators, "0").AddComponent<UISprite>();
        Set(profile, "_uiGridInd", indicators.AddComponent<UIGrid>());
        Set(profile, "_rankingPos", Child(Child(profile.gameObject, "Ranking"), "Lbl_Position").AddComponent<UILabel>());
        Bind(profile, "_TrainingStatsBtn", "Btn_Training");
        Bind(profile, "_MultiStatsBtn", "Btn_Multiplayer");
        Bind(profile, "_loading").SetActive(false);
        UIInput nick = Part<UIInput>(profile, "_profileNameInput");
        nick.label = Part<UILabel>(profile, "_profileName");
        EventDelegate.Add(nick.onSubmit, profile.OnNickChanged);
    }

    // The rankings: a row for each player of the game shown, with its share button
    static void Rankings()
    {
        Screen_RankingBehaviour rankings = Screen<Screen_RankingBehaviour>("SCR_Rankings", "Btn_Back", "Btn_ArrowBack", "Btn_ArrowNext");
        GameObject rows = new GameObject("Prefabs");
        rows.SetActive(false);
        GameObject row = Child(rows, "PlayerGridItem");
        row.AddComponent<UISprite>();
        PlayerGrid playerGrid = row.AddComponent<PlayerGrid>();
        Wired(playerGrid, "Btn_Icon", playerGrid.OnClicked);
        Set(playerGrid, "_icon", Child(row.transform.Find("Btn_Icon").gameObject, "Icon").AddComponent<UISprite>());
        Part<UISprite>(playerGrid, "_team");
        foreach (string label in new[] { "_name", "_points", "_position" }) Part<UILabel>(playerGrid, label);
        Set(rankings, "_playerGridPrefab", row);
    }

    // The team and player choice: the teams' grid in a scroll view centred on the team shown, the team's three players
    static void TeamDialog()
    {
        Screen_TeamBehaviour team = Screen<Screen_TeamBehaviour>("SCR_SelectTeam", "Btn_Choose", "Btn_Back", "Btn_ArrowUp",
            "Btn_ArrowDown", "Star_1", "Star_2", "Star_3");
        Set(team, "_toggleStar", new[] { "Star_1", "Star_2", "Star_3" }.Select(star => team.transform.Find(star).gameObject.AddComponent<UIButton>()).ToArray());
        Child(team.gameObject, "_AVAILABLE");
        // the tabs, hidden while no player is bought
        GameObject bought = Bind(team, "_boughtTeamsObject");
        Set(team, "_YourPlayersSpr", Button(bought, "Tab_YourPlayers").AddComponent<UISprite>());
        Set(team, "_AllPlayersSpr", Button(bought, "Tab_AllPlayers").AddComponent<UISprite>());
        Players(team.gameObject, "Players");
        GameObject scroll = Child(Child(Child(team.gameObject, "Panel"), "TeamScroll"), "Panel_TeamScroll");
        scroll.AddComponent<UIPanel>();
        GameObject grid = Child(scroll, "Grid");
        grid.AddComponent<UIGrid>();
        ScrollPlayerTeamManager teamScroll = Part<ScrollPlayerTeamManager>(team, "_teamScroll");
        Set(teamScroll, "_scrollViewTeam", scroll.AddComponent<UIScrollView>());
        Set(teamScroll, "_centerOnChildTeam", grid.AddComponent<UICenterOnChild>());
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        GameObject item = Child(prefabs, "TeamGridItem");
        item.AddComponent<UISprite>();
        item.AddComponent<TeamGrid>().StarSprites = new[] { Child(item, "Star1"), Child(item, "Star2"), Child(item, "Star3") };
        Set(team, "_teamGridPrefab", item);
        Part<Camera>(team, "_PlayerCamera");
        Set(team, "_Reflexion", _floor);
        Part<UIButton>(team, "_backgroundButton");
        Part<ParticleSystem>(team, "_ChangeTeamShoot").playOnAwake = false;
    }

    // The 3-point shootout: its HUD, its results, and the court with the basket and the five carts on the arc
    static void Shootout()
    {
        Screen_HUDBehaviour hud = ShootoutHUD("SCR_3PHUD");
        Screen_ResultsBehaviour results = Screen<Screen_ResultsBehaviour>("SCR_3PMatchResult", "Btn_Back", "Btn_TryAgain",
            "Btn_Twitter", "Btn_Facebook", "Btn_Multiplayer", "Btn_Accept");
        Set(results, "_cartPoints", Many<UILabel>(results.gameObject, "CartPoints", 5));
        Set(results, "_ballSprites", Many<UISprite>(results.gameObject, "Ball", 25));
        results.ShotsPerfect = 25;
        results.PointsForMessage1 = 10000;
        results.PointsForMessage2 = 20000;

        Screen_3PGameBehaviour screen = Screen<Screen_3PGameBehaviour>("SCR_3PGame");
        ShootoutCourt(screen, screen.gameObject.AddComponent<BasketballGame3PShootout>(), hud);
    }

    // The shootout's HUD: the pause, and the balls of the carts
    static Screen_HUDBehaviour ShootoutHUD(string name)
    {
        Screen_HUDBehaviour hud = Screen<Screen_HUDBehaviour>(name);
        Wired(hud, "Btn_Pause", hud.OnTogglePauseButton);
        Set(hud, "_ballUISprites", Many<UISprite>(hud.gameObject, "Ball", 25));
        return hud;
    }

    // The shootout's court: the basket, the five carts on the arc and the spots the player shoots from
    static void ShootoutCourt(Component screen, BasketballGame3PShootout game, Screen_HUDBehaviour hud)
    {
        game.HudBehaviour = hud;
        game.Rim = Basket(screen.gameObject);
        game.InputShootControl = Button(screen.gameObject, "Input").AddComponent<InputShootController>();
        game.Carts = new Cart3PShootoutBehaviour[5];
        game.CartShotPositions = new Transform[5];
        for (int i = 0; i < 5; i++)
        {
            float angle = Mathf.PI * i / 4f;
            Vector3 spot = new Vector3(6.75f * Mathf.Cos(angle), 0f, 6.75f * Mathf.Sin(angle));
            Cart3PShootoutBehaviour cart = Child(screen.gameObject, "Cart" + (i + 1)).AddComponent<Cart3PShootoutBehaviour>();
            cart.CartID = i + 1;
            cart.PrefabBallNormal = Ball(cart.gameObject, "Ball Normal");
            cart.PrefabBallDouble = Ball(cart.gameObject, "Ball Double");
            cart.BallPositions = new List<GameObject>();
            for (int j = 0; j < 5; j++)
            {
                GameObject position = Child(cart.gameObject, "Position" + j);
                position.transform.position = spot * 1.1f + new Vector3(0f, 0.8f, 0.25f * j);
                cart.BallPositions.Add(position);
            }
            cart.BallRepositioningDuration = 0.5f;
            game.Carts[i] = cart;
            game.CartShotPositions[i] = Child(screen.gameObject, "Spot" + (i + 1)).transform;
            game.CartShotPositions[i].position = spot;
        }
        game.PlayerLayerName = "Player";
        game.PlayerDummyBallHelperName = "Dummy Ball";
        game.AnimShootStateName = "Base Layer.Shoot";
        game.PrepareArmsAnimLength = 0.3f;
        game.PickBallAnimSpeed = 1f;
        game.RoundDuration = 60f;
        game.ShotEasyness = 1f;
        Wire(game);
    }

    // The head-tracked shootout: the team choice around the head (the teams on an arc, the first straight ahead; once one is
    // chosen, its three players before it, the first straight ahead), the round on its own court with the shootout's HUD, its
    // results, and the head's rig, whose camera gazes and reads the touches on either half of the screen
    static void Landerex()
    {
        new GameObject("LanderexCamera").AddComponent<LanderexCameraManager>();
        LanderexScreen_SelectTeamBehaviour select = Screen<LanderexScreen_SelectTeamBehaviour>("SCR_SelectTeam_Landerex");
        Child(Bind(select, "_popUpObject", "PopUp"), "Lbl_Message").AddComponent<UILabel>();
        GameObject teams = Part<Animation>(select, "_Teams").gameObject;
        Team[] all = TeamsData.Instance.Teams;
        for (int i = 0; i < all.Length; i++)
        {
            float angle = 40f * i;
            GameObject team = Gazed(teams, "Team_" + all[i].TeamName, all[i].TeamName, LanderexIdComponent.Type.Team,
                Quaternion.Euler(0f, angle, 0f) * new Vector3(0f, 0f, 8f));
            team.transform.localEulerAngles = new Vector3(0f, angle, 0f);
            team.AddComponent<Animation>();
            Set(team.AddComponent<LanderexScaleVisualComponent>(), "_Glow", Child(team, "Glow"));
        }
        GameObject spawn = Bind(select, "_playerSpawnPositionObject", "PlayerSpawn");
        for (int i = 0; i < 3; i++)
        {
            GameObject slot = Gazed(spawn, "Player" + i, i.ToString(), LanderexIdComponent.Type.Player, new Vector3(new[] { 0f, -1.5f, 1.5f }[i], 0f, 5f));
            LanderexPlayerVisualComponent visual = slot.AddComponent<LanderexPlayerVisualComponent>();
            Bind(visual, "_Selected_Player", "Selected").AddComponent<ParticleSystem>();
            Wire(visual);
        }

        LanderexScreen_3PGameBehaviour screen = Screen<LanderexScreen_3PGameBehaviour>("SCR_3PGame_Landerex");
        ShootoutCourt(screen, screen.gameObject.AddComponent<BasketballGame3PShootoutLanderex>(), ShootoutHUD("SCR_3PGame_Landerex_HUD"));

        LanderexScreen_3PResultsBehaviour results = Screen<LanderexScreen_3PResultsBehaviour>("SCR_3PGame_Landerex_Results");
        Type cartType = typeof(LanderexScreen_3PResultsBehaviour).GetNestedType("CartObject", BindingFlags.NonPublic);
        Array carts = Array.CreateInstance(cartType, 5);
        for (int i = 0; i < carts.Length; i++)
        {
            object cart = Activator.CreateInstance(cartType, true);
            Set(cart, "_cartScore", Child(results.gameObject, "CartPoints" + i).AddComponent<UILabel>());
            UISprite[] balls = Many<UISprite>(results.gameObject, "Cart" + i + "Ball", 5);
            foreach (UISprite ball in balls) Child(ball.gameObject, "Clean");
            Set(cart, "_ballSprites", balls);
            carts.SetValue(cart, i);
        }
        Set(results, "_cartObjects", carts);
        BallSplash(results, "_resultBallBehaviour");

        // the rig after the screens: a player the gaze meets is seen on the frame after the touch that shows it
        GameObject head = new GameObject("Landerex Head");
        head.transform.position = new Vector3(0f, 1.7f, 0f);
        GameObject eye = Child(head, "Camera");
        eye.AddComponent<Camera>();
        LanderexInputManager input = eye.AddComponent<LanderexInputManager>();
        head.AddComponent<LanderexCameraBehaviour>();
        Set(select, "_landerexInput", input);
        Set(results, "_landerexInput", input);
        foreach (LanderexPlayerVisualComponent visual in spawn.GetComponentsInChildren<LanderexPlayerVisualComponent>(true)) Set(visual, "_Landerex_Camera", eye);
    }

    // What the head's gaze picks: an object on the gaze's layer, standing there, with its id
    static GameObject Gazed(GameObject parent, string name, string id, LanderexIdComponent.Type type, Vector3 position)
    {
        GameObject gazed = Child(parent, name);
        gazed.transform.localPosition = position;
        gazed.layer = LayerMask.NameToLayer("LanderexInput");
        BoxCollider box = gazed.AddComponent<BoxCollider>();
        box.center = new Vector3(0f, 1f, 0f);
        box.size = new Vector3(1f, 2f, 1f);
        LanderexIdComponent component = gazed.AddComponent<LanderexIdComponent>();
        Set(component, "_id", id);
        Set(component, "_type", type);
        return gazed;
    }

    // A touch on the left or right half of the screen, begun on a frame and ended on the next, as the head-tracked mode reads it
    static void SideTouch(string side)
    {
        Console.WriteLine("> " + side);
        float x = UnityEngine.Screen.width * (side == "Left" ? 0.25f : 0.75f);
        foreach (TouchPhase phase in new[] { TouchPhase.Began, TouchPhase.Ended })
        {
            Input.SetTouches(new UnityEngine.Touch { position = new Vector2(x, UnityEngine.Screen.height / 2f), phase = phase });
            EngineHost.Frame();
        }
        Input.SetTouches();
    }

    // Multiplayer: the player's challenges (a row each, pending or played, to play or to view), a new challenge (to an
    // address or a nickname, or to a Facebook friend of a paged list) and a played challenge's two results
    static void Multiplayer()
    {
        Screen_MultiPlayerBehaviour challenges = Screen<Screen_MultiPlayerBehaviour>("SCR_Multiplayer", "Btn_Back", "Btn_NewMatch",
            "Btn_RandomMatch", "Tab_PendingMatches", "Tab_Archive", "Btn_ArrowBottom", "Btn_ArrowTop", "Btn_Update");
        GameObject row = new GameObject("MultiplayerGridItem");
        row.SetActive(false);
        row.AddComponent<UISprite>();
        MultiplayerGrid grid = row.AddComponent<MultiplayerGrid>();
        foreach (string[] button in new[] { new[] { "_PlayButton", "Btn_Play" }, new[] { "_ViewButton", "Btn_View" }, new[] { "_deleteButton", "Btn_Delete" } })
            Part<BoxCollider>(grid, button[0], button[1]).gameObject.AddComponent<ControlInput>();
        FacebookFriend(Child(row, "Facebook"));
        Bind(grid, "_facebookGrid", "Facebook");
        Wire(grid);
        Set(challenges, "_multiGridPrefab", row);
        GameObject scroll = Child(challenges.gameObject, "Scroll");
        scroll.AddComponent<UIPanel>();
        scroll.AddComponent<UIScrollView>();
        Set(challenges, "_multiGrid", Child(scroll, "Grid").AddComponent<UIGrid>());
        Part<UISprite>(challenges, "_pendingToggle", "Tab_PendingMatches");
        Part<UISprite>(challenges, "_resolvedToggle", "Tab_Archive");

        Screen_NewChallenge match = Screen<Screen_NewChallenge>("SCR_NewMatch", "Btn_Back", "Btn_FriendMatch", "Btn_Facebook",
            "Btn_FacebookMatch", "Tab_3PShoot", "Tab_21", "Tab_Possession", "Tab_FB_Invites");
        Set(match, "_friendMail", TextField(match, "Input_Mail", "_INPUT_MAIL").label);
        Set(match, "_uiFindFbFriendFilterInput", TextField(match, "Input_FacebookFriend", "_INPUT_FB_USER"));
        UIPanel panel = Part<UIPanel>(match, "_ScrollFacebook", "Panel_Facebook");
        panel.gameObject.AddComponent<UIScrollView>();
        GameObject friends = Child(panel.gameObject, "Grid");
        Set(match, "_fbFriendsGrid", friends.AddComponent<UIGrid>());
        friends.AddComponent<UICenterOnChild>();
        GameObject friend = new GameObject("FacebookGridItem");
        friend.SetActive(false);
        FacebookFriend(friend);
        friends.AddComponent<UIMultiPageGrid>().GridItemPrefab = friend;
        Bind(match, "_Btn_FBChallenge", "Btn_FacebookMatch");
        Bind(match, "_loginFacebookButton", "Btn_Facebook");
        Bind(match, "_btnInviteFbFriends", "Tab_FB_Invites");
        Part<UILabel>(match, "_TXTInviteFbFriends").gameObject.AddComponent<UILocalize>();

        Screen_MultiPlayerResultsBehaviour result = Screen<Screen_MultiPlayerResultsBehaviour>("SCR_MultiplayerResult", "Btn_MyDetails",
            "Btn_TheirDetails", "Btn_Back", "Btn_Accept", "Btn_Rematch", "Btn_Facebook", "Btn_Twitter");
        GameObject players = Players(result.gameObject, "Players");
        foreach (SkinnedMeshRenderer body in players.GetComponentsInChildren<SkinnedMeshRenderer>(true)) body.transform.parent.gameObject.AddComponent<Animator>();
        Set(result, "_3Dplayer", players);
        Set(result, "_Reflexion", _floor);
    }

    // A row of a Facebook friend: the picture, the name, and the button to challenge the friend
    static void FacebookFriend(GameObject row)
    {
        row.AddComponent<UISprite>();
        FacebookGrid friend = row.AddComponent<FacebookGrid>();
        Set(friend, "_photo", Child(Child(row, "Picture"), "Photo").AddComponent<UITexture>());
        GameObject button = Button(row, "Btn_Challenge");
        button.AddComponent<ControlInput>();
        Set(friend, "_buttonIcon", Child(button, "Icon").AddComponent<UISprite>());
        Wire(friend);
    }

    // A text field, showing its hint until something is typed
    static UIInput TextField(Component screen, string name, string hint)
    {
        UIInput input = Button(screen.gameObject, name).AddComponent<UIInput>();
        input.label = Child(input.gameObject, "Lbl_" + name.Substring("Input_".Length)).AddComponent<UILabel>();
        input.label.text = Localization.Get(hint);
        return input;
    }

    // The players' prefabs are art, a blank placeholder here: each gets the parts the games look up on a player
    // (the animator, the body wearing the team's kit and the face, the ball's place in the hand, the foot)
    static void PlayerModels()
    {
        foreach (Team team in TeamsData.Instance.Teams)
            foreach (BasketballPlayerDesc desc in team.Players)
            {
                GameObject prefab = (GameObject)Resources.Load("Prefabs/" + desc.PrefabName);
                if (prefab.GetComponent<Animator>() != null) continue;
                prefab.AddComponent<Animator>();
                prefab.AddComponent<BoxCollider>();
                Child(prefab, "Body").AddComponent<SkinnedMeshRenderer>().materials = new Material[2];
                GameObject hand = Child(prefab, "Dummy Ball");
                hand.transform.localPosition = new Vector3(0f, 2.2f, 0.3f);
                hand.AddComponent<MeshRenderer>();
                Child(prefab, "Foot");
                Child(prefab, "Dunk Camera");
                prefab.AddComponent<SprintRun>();
            }
    }

    // "21" against the computer: its HUD, its results, the court, and the game's state machine, whose graph is a scene
    // asset: here only its start, the intro, then the 3-2-1 before the sprint to the ball, then the sprint
    static void Game21()
    {
        Screen_21HUDBehaviour hud = Screen<Screen_21HUDBehaviour>("SCR_21HUD");
        Wired(hud, "Btn_Pause", hud.OnTogglePauseButton);
        Part<UIWidget>(hud, "_normalArrow");
        Part<UILabel>(hud, "_animationScore").gameObject.AddComponent<Animation>();
        Part<Animation>(hud, "_score");
        Screen<Screen_21ResultsBehaviour>("SCR_21MatchResult", "Btn_Back", "Btn_TryAgain", "Btn_ChangePlayer", "Btn_Twitter",
            "Btn_Facebook", "Btn_Multiplayer", "Btn_Accept");

        Screen_21GameBehaviour screen = Screen<Screen_21GameBehaviour>("SCR_21Game");
        BasketballGame21 game = screen.gameObject.AddComponent<BasketballGame21>();
        PlayMakerFSM fsm = screen.gameObject.AddComponent<PlayMakerFSM>();
        fsm.Fsm.States.Add(IntroState("Sprint Setup"));
        fsm.Fsm.States.Add(Sends("Sprint Setup", "OnPrepareGame", "OnSprintSetup"));
        fsm.Fsm.States[1].Transitions["Sprint Setup Finished"] = "Sprint";
        fsm.Fsm.States.Add(Sends("Sprint", "OnSprintStart"));
        game.HudBehaviour = hud;
        Court<Camera21Behaviour>(game);
        game.HalfCourtCollider = Child(screen.gameObject, "HalfCourt").AddComponent<BoxCollider>();
        game.HalfCourtCollider.size = new Vector3(15f, 10f, 14f);
        game.HalfCourtCollider.center = new Vector3(0f, 5f, 6f);
        game.FreethrowLine = Child(screen.gameObject, "Freethrow").transform;
        game.FreethrowLine.position = new Vector3(0f, 0f, 4.6f);
        game.InitialShotEasyness = 1f;
        game.EasynessShotDecrease = 0.05f;
        game.LowestEasyness = 0.5f;
        Wire(game);
        // the sprint from the half-court line to the ball
        game.PlayerSprintStart.position = new Vector3(-1f, 0f, 14f);
        game.IASprintStart.position = new Vector3(1f, 0f, 14f);
        game.SprintEnd.position = new Vector3(0f, 0f, 2f);
    }

    // The Slam Dunk contest: the dunk choice (a card for each dunk, the gestures' art a blank placeholder), the HUD with the
    // run-up's bar and its touch area, the results, and the court; the game's state machine holds here only its start: the
    // intro, then the first dunk, which the dunk's animation (art, not here) would tell the game has begun with its run-up
    static void DunkContest()
    {
        Screen_SelectDunk select = Screen<Screen_SelectDunk>("SCR_DunkContestSelection", "Btn_Back", "Btn_Play", "Btn_Slot_01",
            "Btn_Slot_02", "Btn_Slot_03");
        GameObject card = new GameObject("Card");
        card.SetActive(false);
        card.AddComponent<UISprite>();
        card.AddComponent<TweenHeight>();
        SlamDunk_Card_Behavior cardBehaviour = card.AddComponent<SlamDunk_Card_Behavior>();
        Part<ControlInput>(cardBehaviour, "_btnSelect", "Btn_Select");
        Part<SpriteAniQueue>(cardBehaviour, "_DunkPrefix");
        Set(cardBehaviour, "_DunkDescript", Child(Child(card, "Description"), "Lbl_Description").AddComponent<UILabel>());
        card.transform.Find("Description").gameObject.AddComponent<TweenAlpha>();
        Set(cardBehaviour, "_Price", Child(Child(card, "Price"), "Lbl_Price").AddComponent<UILabel>());
        Wire(cardBehaviour);
        Set(select, "_cardPrefab", cardBehaviour);
        foreach (string id in DunkData.Instance.DunkDic.Values.SelectMany(def => def.GesturePool).Distinct())
        {
            Gesture gesture = ((GameObject)Resources.Load("Prefabs/Gestures/Gesture" + id)).AddComponent<Gesture>();
            foreach (string particles in new[] { "PrefabParticlesOK", "PrefabParticlesFail", "PrefabParticlesPerfect" }) Part<ParticleSystem>(gesture, particles);
            Part<MeshRenderer>(gesture, "CurveMeshObject");
            Wire(gesture);
        }

        Screen_DunkContestHUDBehaviour hud = Screen<Screen_DunkContestHUDBehaviour>("SCR_DunkContestHUD", "Btn_SkipRepetition");
        Wired(hud, "Btn_Pause", hud.OnTogglePauseButton);
        Set(hud, "DunkColors", new[] { Color.red, Color.white, Color.green, Color.black });
        Wire(hud);
        foreach (string box in new[] { "DunkPerfectCheckBox", "DunkRealtimeCheckBox" }) Part<Transform>(hud, box).gameObject.SetActive(false);
        foreach (string score in new[] { "_animationScore", "_GlobalScore" }) Part<UILabel>(hud, score).gameObject.AddComponent<Animation>();
        Part<TweenScale>(hud, "_ChronometerFill");
        Part<BoxCollider>(hud, "_InputRunBar", "Input");
        foreach (string mark in new[] { "Background_Brd", "MIN_Pt", "MAX_Pt" }) Child(Bind(hud, "_DifficultyBar"), mark).AddComponent<UISprite>();
        foreach (string mark in new[] { "MIN_run", "MAX_run" }) Child(Bind(hud, "_RunBar"), mark);
        string[] resultButtons = { "Btn_Back", "Btn_TryAgain", "Btn_ChangePlayer", "Btn_Twitter", "Btn_Facebook", "Btn_Multiplayer", "Btn_Accept" };
        Screen_DunkResultsBehaviour results = Screen<Screen_DunkResultsBehaviour>("SCR_DunkContestMatchResult", resultButtons);
        Screen_DunkResultVSBehaviour resultsVS = Screen<Screen_DunkResultVSBehaviour>("SCR_DunkContestMatchResultVS", resultButtons);
        Set(results, "_slamDunkStatsCard", StatsCards(results, "_slamDunkStatsCard"));
        Set(resultsVS, "_slamDunkStatsCardP1", StatsCards(resultsVS, "_slamDunkStatsCardP1"));
        Set(resultsVS, "_slamDunkStatsCardP2", StatsCards(resultsVS, "_slamDunkStatsCardP2"));

        Screen_DunkContestGameBehaviour screen = Screen<Screen_DunkContestGameBehaviour>("SCR_DunkContestGame");
        PlayMakerFSM fsm = screen.gameObject.AddComponent<PlayMakerFSM>();
        BasketballGameDunkContest game = screen.gameObject.AddComponent<BasketballGameDunkContest>();
        Set(screen, "_gameDunkContest", game);
        fsm.Fsm.States.Add(IntroState("Dunk"));
        FsmState dunk = Sends("Dunk", "StartDunk", "OnDunkStart", "OnRunStart");
        ((ActionSendMessageEx)dunk.Actions[0]).functionCall.ParameterType = "int";
        ((ActionSendMessageEx)dunk.Actions[0]).functionCall.IntParameter = fsm.FsmVariables.GetFsmInt("Dunk Index");
        fsm.Fsm.States.Add(dunk);
        game.HudBehaviour = hud;
        game.Rim = Basket(screen.gameObject);
        game.Ball = Ball(screen.gameObject, "Ball").GetComponent<BallBehaviour>();
        game.FloorReflection = _floor.GetComponent<PlanarReflection>();
        game.CameraNames = new[] { "Dunk Camera" };
        game.DunkControllers = DunkData.Instance.DunkDic.Values.Select(def => new RuntimeAnimatorController()).ToArray();
        game.DunkSegment1StateName = "Idle";
        game.DunkSegment2StateName = "Palmando";
        game.DunkSegment3StateName = "Mate";
        game.PlayerLayerName = "Player";
        game.PlayerDummyBallHelperName = "Dummy Ball";
        Wire(game);
        Wire(Part<UILabel>(game, "ChangePhaseshoot").GetComponent<AnimTransformations>());
        Wire(Part<BoardFracture>(game, "BasketFracture"));
        Part<Animation>(game, "BasketFracture").gameObject.AddComponent<BoxCollider>();
    }

    // Last Possession: the tactics screen (the five players' slots; ten attack spots on three lines and three defence zones,
    // each with its three actions, over their places on the court), the HUD with the actions and their minigames, the
    // results, the exit confirmation, and the court
    static void LastPossession()
    {
        Screen_LastPossessionTacticsBehaviour tactics = Screen<Screen_LastPossessionTacticsBehaviour>("SCR_LastPossessionTactics",
            "Btn_Back", "Btn_Log", "Btn_Play");
        GameObject log = Part<UIPanel>(tactics, "_panelLog", "Panel_Log").gameObject;
        foreach (string button in new[] { "Btn_LogClose" }.Concat(Enumerable.Range(1, 8).Select(i => "Btn_Step" + i))) Button(log, button);
        GameObject[] slots = new GameObject[5];
        UISprite[] boxes = new UISprite[5];
        for (int i = 0; i < 5; i++)
        {
            slots[i] = Button(tactics.gameObject, "Player_0" + (i + 1));
            Child(slots[i], "Lbl_Name").AddComponent<UILabel>();
            foreach (string part in new[] { "Team", "Fll_Defense", "Fll_Jump", "Fll_Shoot", "Fll_Speed" }) Child(slots[i], part).AddComponent<UISprite>();
            foreach (string part in new[] { "Active", "Star_1", "Star_2", "Star_3" }) Child(slots[i], part);
            boxes[i] = Child(tactics.gameObject, "Box_0" + (i + 1)).AddComponent<UISprite>();
            boxes[i].gameObject.AddComponent<TweenColor>();
        }
        Set(tactics, "_playerSlots", slots);
        Set(tactics, "_playerBoxes", boxes);
        GameObject attack = Bind(tactics, "_panelAttack", "Panel_Attack"), attack3D = Bind(tactics, "_root3DAttack", "3D_Attack");
        for (int i = 1; i <= 10; i++)
        {
            string n = "_" + i.ToString("00");
            Place(attack, "Bkg_Position" + n, "Available", n);
            Child(attack3D, "Position" + n).transform.position = new Vector3((i % 3 - 1) * 2f, 0f, 7.5f - 2.5f * ((i - 1) / 3));
        }
        GameObject defense = Bind(tactics, "_panelDefense", "Panel_Defense"), defense3D = Bind(tactics, "_root3DDefense", "3D_Defense");
        for (int i = 1; i <= 3; i++)
        {
            string n = "_0" + i;
            GameObject zone = Place(defense, "Bkg_Zone" + n, "Inactive", "_Def" + n);
            Child(zone, "Fll_Hability").AddComponent<UISprite>();
            Child(zone, "Lbl_Action").AddComponent<UILabel>();
            foreach (string action in new[] { "Bloqueo", "Robo", "Tapon" })
            {
                Child(zone, action + n).AddComponent<TweenRotation>();
                Button(zone, "Btn_" + action + n).AddComponent<UIButton>().gameObject.AddComponent<UIToggle>();
            }
            Child(defense3D, "Position" + n).transform.position = new Vector3(i - 2f, 0f, 3f);
        }
        Set(tactics, "_Reflexion", _floor);
        Set(tactics, "PlayerLayerName", "Player");

        Screen_LastPossessionHUDBehaviour hud = Screen<Screen_LastPossessionHUDBehaviour>("SCR_LastPossessionHUD", "Btn_Pass",
            "Btn_Dribble", "Btn_Shoot", "Btn_SkipTutorial");
        Wired(hud, "Btn_Pause", hud.OnTogglePauseButton);
        foreach (string[] button in new[] { new[] { "_passButton", "Btn_Pass" }, new[] { "_dribblingButton", "Btn_Dribble" },
            new[] { "_throwButton", "Btn_Shoot" }, new[] { "_skipButton", "Btn_SkipTutorial" } })
            Bind(hud, button[0], button[1]);
        DribblingMinigame dribbling = Part<DribblingMinigame>(hud, "_dribblingMinigame", "Dribbling");
        dribbling.gameObject.SetActive(false);
        Wire(dribbling);
        PassMinigame pass = Part<PassMinigame>(hud, "_passMinigame", "Pass");
        pass.gameObject.SetActive(false);
        Wire(pass);
        Part<UIWidget>(hud, "_normalArrow");
        Screen<Screen_LastPossessionResultsBehaviour>("SCR_LastPossessionMatchResult", "Btn_Back", "Btn_Accept");
        Screen<Screen_ExitLPConfirmation>("SCR_ExitLPConfirmation", "Btn_Button", "Btn_Back");

        // the game board's screen, plain as the other games' are; the game's state machine: the intro, then the walk-in
        Screen_21GameBehaviour screen = Screen<Screen_21GameBehaviour>("SCR_LastPossessionGame");
        PlayMakerFSM fsm = screen.gameObject.AddComponent<PlayMakerFSM>();
        fsm.Fsm.States.Add(IntroState("Walk In"));
        fsm.Fsm.States.Add(Sends("Walk In", "OnPrepareGame", "OnWalkIn"));
        BasketballGameLastPossession game = screen.gameObject.AddComponent<BasketballGameLastPossession>();
        game.HudBehaviour = hud;
        Court<CameraLastPossessionBehaviour>(game).InitialPosition = Child(screen.gameObject, "Camera Start").transform;
        game.ShotEasyness = 1f;
        Wire(game);
    }

    // The court under a game's screen: the basket, the ball, the touch area of the shots, the
    // three-point line's zone, the basket's fire effects, the camera following the game up close and the floor's mirror;
    // and where the game finds the parts of a player's model
    static T Court<T>(Component game) where T : CameraBehaviour
    {
        Set(game, "Rim", Basket(game.gameObject));
        Set(game, "Ball", Ball(game.gameObject, "Ball").GetComponent<BallBehaviour>());
        Set(game, "InputShootControl", Button(game.gameObject, "Input").AddComponent<InputShootController>());
        GameObject threePoint = Child(game.gameObject, "ThreePoint");
        threePoint.AddComponent<SphereCollider>().radius = 6.75f;
        Set(game, "CollidersThreePoint", threePoint);
        Child(game.gameObject, "FX_BasketFire");
        Child(game.gameObject, "FX_BasketFireBlue");
        Camera camera = Child(game.gameObject, "Main Camera").AddComponent<Camera>();
        Set(game, "MainCamera", camera);
        T near = camera.gameObject.AddComponent<T>();
        near.CameraBehaviourName = "Near Camera";
        Set(near, "GameObjectLogic", game);
        Set(game, "NearCameraBehaviourName", near.CameraBehaviourName);
        Set(game, "CameraBehaviourNames", new[] { near.CameraBehaviourName });
        Set(game, "FloorReflection", _floor.GetComponent<PlanarReflection>());
        Set(game, "PlayerLayerName", "Player");
        Set(game, "PlayerDummyBallHelperName", "Dummy Ball");
        Set(game, "Player3PointFootHelperName", "Foot");
        Set(game, "AnimShootStateName", "Base Layer.Shoot");
        Set(game, "PrepareArmsAnimLength", 0.3f);
        return near;
    }

    // The basket: the rim at 3.05 m over the origin with its net, and the board behind it that the ball bounces off
    static RimBehaviour Basket(GameObject court)
    {
        RimBehaviour rim = Child(court, "Rim").AddComponent<RimBehaviour>();
        rim.transform.position = new Vector3(0f, 3.05f, 0f);
        rim.GenerateNetAtStartup = true;
        rim.NetGameObject = Child(rim.gameObject, "Net");
        GameObject board = Child(court, "Board");
        board.transform.position = rim.transform.position + new Vector3(0f, rim.BoardVerticalOffset, -rim.BoardDistance);
        board.AddComponent<BoxCollider>().size = new Vector3(rim.BoardWidth, rim.BoardHeight, 0.05f);
        return rim;
    }

    // A results screen's stat card for each of the three dunks
    static SlamDunkStatsCard[] StatsCards(Component screen, string field)
    {
        return Enumerable.Range(0, 3).Select(i => (SlamDunkStatsCard)Made(screen.gameObject, field + i, typeof(SlamDunkStatsCard))).ToArray();
    }

    // A place on the tactics' field, taken or free, with its buttons to take it for the player chosen and to free it
    static GameObject Place(GameObject panel, string name, string free, string suffix)
    {
        GameObject place = Child(panel, name);
        Child(place, "Active").SetActive(false);
        Child(place, free);
        Button(place, "Btn_Back" + suffix);
        Button(place, "Btn_Orange" + suffix).AddComponent<UISprite>();
        return place;
    }

    // The graph's first state: a second of intro, then the next state
    static FsmState IntroState(string next)
    {
        FsmState intro = new FsmState("Intro + Setup");
        intro.Actions.Add(new Wait { time = 1f });
        intro.Transitions["FINISHED"] = next;
        return intro;
    }

    // A state of the game's graph that sends the game these messages
    static FsmState Sends(string name, params string[] messages)
    {
        FsmState state = new FsmState(name);
        foreach (string message in messages)
            state.Actions.Add(new ActionSendMessageEx { Target = new FsmOwnerDefault(), EveryFrame = new FsmBool(),
                functionCall = new FunctionCall { FunctionName = message } });
        return state;
    }

    static GameObject Ball(GameObject parent, string name)
    {
        GameObject ball = Child(parent, name);
        ball.AddComponent<BallBehaviour>();
        ball.AddComponent<Rigidbody>();
        ball.AddComponent<SphereCollider>().material = new PhysicMaterial { bounciness = 0.6f };
        ball.AddComponent<MeshRenderer>();
        ball.transform.localScale = Vector3.one * 0.24f;
        return ball;
    }

    static T[] Many<T>(GameObject parent, string name, int count) where T : Component
    {
        T[] items = new T[count];
        for (int i = 0; i < count; i++) items[i] = Child(parent, name + i).AddComponent<T>();
        return items;
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    // The 3D players a menu shows, one per star, dressed in the team's kit
    static GameObject Players(GameObject parent, string name)
    {
        GameObject players = Child(parent, name);
        GameObject[] models = new GameObject[3];
        for (int i = 0; i < models.Length; i++)
        {
            Child(players, (i + 1) + "Star");
            models[i] = Child(players, "Player_" + (i + 1) + "Star");
            Child(models[i], "Body").AddComponent<SkinnedMeshRenderer>().materials = new Material[2];
        }
        Set(players.AddComponent<Choose3DPlayerManager>(), "_players", models);
        return players;
    }

    static GameObject Button(GameObject parent, string name)
    {
        GameObject button = Child(parent, name);
        button.AddComponent<BoxCollider>();
        return button;
    }

    // The results' buttons the screen shows or hides by the game played: retry, change of player, back to the challenges,
    // accept, and the social ones together
    static void ResultButtons(Component screen)
    {
        foreach (string[] button in new[] { new[] { "_buttonretry", "Btn_TryAgain" }, new[] { "_buttonchangeplayer", "Btn_ChangePlayer" },
            new[] { "_buttonMultiplayer", "Btn_Multiplayer" }, new[] { "_buttonAccept", "Btn_Accept" } })
            if (Field(screen.GetType(), button[0]) != null) Bind(screen, button[0], button[1]);
        if (Field(screen.GetType(), "_social") == null) return;
        GameObject social = Bind(screen, "_social", "Social");
        foreach (string button in new[] { "Btn_Twitter", "Btn_Facebook" }) screen.transform.Find(button).parent = social.transform;
    }

    // The results' feedback splash, if the screen has one: the ball thrown in with the message, hidden until the screen
    // shows it
    static void BallSplash(Component results, string field)
    {
        if (Field(results.GetType(), field) == null) return;
        Results_BallBehaviour splash = Part<Results_BallBehaviour>(results, field, "BallSplash");
        splash.gameObject.SetActive(false);
        Set(splash, "_Flash_Times", new[] { 1f, 1f, 1f, 1f });
        Set(splash, "_Flash_Fracciones", new[] { 0.25f, 0.25f, 0.25f, 0.25f });
        Set(splash, "_Text_Colors", new[] { Color.white, Color.white, Color.white, Color.white });
        Set(splash, "_resultsScreens", new[] { results.gameObject });
        Part<Animation>(splash, "_Ball_Results");
        Part<Animation>(splash, "_Results_Text").gameObject.AddComponent<UILabel>().gameObject.AddComponent<UILocalize>();
        Wire(splash);
    }

    // A button whose click the scene wires to a handler of its screen
    static void Wired(Component screen, string name, EventDelegate.Callback handler)
    {
        EventDelegate.Add(Button(screen.gameObject, name).AddComponent<UIButton>().onClick, handler);
    }

    // A screen under Root, hidden until the screen manager shows it, with its buttons
    static T Screen<T>(string name, params string[] buttons) where T : ScreenBehaviour
    {
        GameObject screen = Child(_root, name);
        screen.SetActive(false);
        foreach (string button in buttons) Button(screen, button);
        return screen.AddComponent<T>();
    }

    static FieldInfo Field(Type type, string name)
    {
        for (; type != null; type = type.BaseType)
        {
            FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (field != null) return field;
        }
        return null;
    }

    static void Set(object target, string field, object value) { Field(target.GetType(), field).SetValue(target, value); }

    // A field's object in the scene: the child of that name (the field's own name if none is given, made if missing),
    // holding what the field asks for
    static GameObject Bind(Component owner, string field, string name = null)
    {
        FieldInfo f = Field(owner.GetType(), field);
        Transform child = owner.transform.Find(name ?? field);
        GameObject go = child != null ? child.gameObject : Child(owner.gameObject, name ?? field);
        f.SetValue(owner, f.FieldType == typeof(GameObject) ? go : (object)(go.GetComponent(f.FieldType) ?? go.AddComponent(f.FieldType)));
        return go;
    }

    // The same, with a component the scene gives that object
    static T Part<T>(Component owner, string field, string name = null) where T : Component
    {
        GameObject go = Bind(owner, field, name);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    // The rest of what the scene holds for a behaviour: each object reference left empty gets a child named after its field
    // holding what the field asks for (an array, four)
    static void Wire(Component component)
    {
        for (Type t = component.GetType(); t != typeof(ScreenBehaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsPublic && !f.IsDefined(typeof(SerializeField)) || f.GetValue(component) != null) continue;
                Type type = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
                if (type != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)) continue;
                if (!f.FieldType.IsArray)
                {
                    f.SetValue(component, Made(component.gameObject, f.Name, type));
                    continue;
                }
                Array items = Array.CreateInstance(type, 4);
                for (int i = 0; i < items.Length; i++) items.SetValue(Made(component.gameObject, f.Name + i, type), i);
                f.SetValue(component, items);
            }
    }

    static object Made(GameObject parent, string name, Type type)
    {
        GameObject go = type == typeof(UIButton) ? Button(parent, name) : Child(parent, name);
        if (type == typeof(GameObject)) return go;
        if (type == typeof(Transform)) return go.transform;
        Component made = go.AddComponent(type);
        if (type.Assembly == typeof(GameManager).Assembly) Wire(made);
        return made;
    }
}

// The players' run clip is art too: here it moves the player down the court as fast as the animator's sprint says
class SprintRun : MonoBehaviour
{
    void Update()
    {
        Animator animator = GetComponent<Animator>();
        transform.position += Vector3.back * animator.GetFloat("Sprint") * (2f + 10f * animator.GetFloat("Sprint Speed")) * Time.deltaTime;
    }
}
