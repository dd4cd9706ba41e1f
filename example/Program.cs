// The start: the Unity player's part for the game's scripts, on the engine stand-in. It registers the builders of the
// game's two scenes (the intro, then "Game3PShootout con menus"), holding the game's own classes with the field values
// the scene assets would hold, loads the intro and runs the frames. It prints what the player sees (the screens shown,
// their labels, the log) and reads each line of standard input as a touch on the button of that name; an empty line
// waits. It ends at the end of the input or when the game quits.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Framework.Audio;
using Framework.GUI;
using Framework.PlatformNetwork;
using Framework.PlatformNetwork.App42;
using Framework.Stats;
using RalreVio;
using UnityEngine;

static class Program
{
    const string IntroScene = "Intro";
    const string MenusScene = "Game3PShootout con menus";

    static GameObject _root;
    static string _shown = "", _view = "";

    static void Main()
    {
        EngineHost.Reset();
        EngineHost.RegisterScene(IntroScene, Intro);
        EngineHost.RegisterScene(MenusScene, Menus);
        Application.LoadLevel(IntroScene);
        // the intro, then the main menu while the player's guest account signs in
        Wait(4f);
        for (int i = 0; i < 30 && !ApplicationNetwork.Instance.IsLogged(); i++) Wait(1f);
        string line;
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length > 0) Touch(line.Trim());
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

    // The screens shown and their labels
    static void Print()
    {
        var view = new System.Text.StringBuilder();
        foreach (GameObject screen in Screens())
        {
            view.AppendLine("[" + screen.name + "]");
            foreach (UILabel label in screen.GetComponentsInChildren<UILabel>())
                if (!string.IsNullOrEmpty(label.text)) view.AppendLine("  " + label.name + ": " + label.text);
        }
        if (view.ToString() != _view) Console.Write(view);
        _view = view.ToString();
    }

    // A touch on the button of that name: NGUI sends the press, the release and the click to the collider it hits
    static void Touch(string name)
    {
        Console.WriteLine("> " + name);
        foreach (GameObject screen in Screens().OrderBy(Front))
            foreach (Collider collider in screen.GetComponentsInChildren<Collider>())
                if (collider.name == name && collider.enabled)
                {
                    collider.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
                    collider.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
                    collider.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                    return;
                }
        Console.WriteLine("  (no button " + name + " to touch)");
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
        Child(splash.Loading, "Lbl_Loading").AddComponent<UILabel>().text = "Loading";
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

        _root = new GameObject("Root");
        Screen_PopUp popUp = Screen<Screen_PopUp>("SCR_TutorialPopUp", "Btn_SkipTutorials");
        Set(popUp, "_background", Button(popUp.gameObject, "Bkg_CrystalBackground").AddComponent<UISprite>());
        Set(popUp, "_tutorialButton", popUp.transform.Find("Btn_SkipTutorials").gameObject);
        Screen_DialogBehaviour dialog = Screen<Screen_DialogBehaviour>("SCR_DialogYesNoCancel", "Btn_Yes", "Btn_No", "Btn_Cancel");
        Set(dialog, "_yesButton", dialog.transform.Find("Btn_Yes").gameObject);
        Set(dialog, "_noButton", dialog.transform.Find("Btn_No").gameObject);
        Set(dialog, "_cancelButton", dialog.transform.Find("Btn_Cancel").gameObject);
        Screen<Screen_GenericMessageBoxBehaviour>("SCR_GenericMessageBox", "Btn_Button");
        Screen_MainMenu3DBehaviour menu = Screen<Screen_MainMenu3DBehaviour>("SCR_MainMenu", "Btn_Training", "Btn_Multiplayer",
            "Btn_Rankings", "Btn_Events", "Btn_Profile", "Btn_Teams", "Btn_Enjoy", "Btn_Help", "Btn_Rate", "Btn_Start", "Btn_VS",
            "Btn_Options", "Btn_Facebook", "Btn_Twitter", "Btn_Web", "Btn_LoginFB");
        Set(menu, "_Player", Players(menu.gameObject, "_Player"));
        Part<PlanarReflection>(menu, "_Reflexion");
        Part<Animation>(menu, "_Logo");
        foreach (Component screen in _root.GetComponentsInChildren<ScreenBehaviour>(true)) Wire(screen);

        new GameObject("GameScreenManager").AddComponent<GameScreenManager>();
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

    // A field's object holding the component the scene gives it
    static T Part<T>(Component owner, string field) where T : Component
    {
        T part = Child(owner.gameObject, field).AddComponent<T>();
        FieldInfo f = Field(owner.GetType(), field);
        f.SetValue(owner, f.FieldType == typeof(GameObject) ? (object)part.gameObject : part);
        return part;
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
