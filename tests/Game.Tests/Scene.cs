using System;
using System.Reflection;
using Framework.Audio;
using Framework.GUI;
using Framework.PlatformNetwork;
using Framework.PlatformNetwork.App42;
using Framework.Stats;
using Framework.Utils;
using RalreVio;
using UnityEngine;

namespace Game.Tests
{
    // The scene's part in the tests: objects and screens, the inspector's fields, the players' placeholder prefabs, the
    // managers, the courts and the network
    static class Scene
    {
        // A screen that only shows itself: the menus of another area, and the game board's screen holding a game
        public class PlainScreen : ScreenBehaviour
        {
            /// <summary>
            /// Showing is all this screen does. It has no setup of its own.
            /// </summary>
            public override void SetupScreen() { gameObject.SetActive(true); }
        }

        public static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.parent = parent.transform;
            return go;
        }

        // A screen under Root, hidden until the screen manager shows it, with the buttons a touch reaches
        public static GameObject Hidden(GameObject root, string name, params string[] buttons)
        {
            GameObject screen = Child(root, name);
            screen.SetActive(false);
            foreach (string button in buttons) Add<BoxCollider>(screen, button);
            return screen;
        }

        public static T Add<T>(GameObject parent, string name) where T : Component
        {
            return Child(parent, name).AddComponent<T>();
        }

        // The inspector's part: every object field of a behaviour left empty gets its own object with that component
        public static void Fill(MonoBehaviour behaviour)
        {
            // Walking up the base types stops at MonoBehaviour or ScreenBehaviour, so fields of
            // those are left alone. DeclaredOnly visits each field once.
            for (Type t = behaviour.GetType(); t != typeof(MonoBehaviour) && t != typeof(ScreenBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // A field that already has a value keeps it. A private field without
                    // [SerializeField] is skipped, as the inspector would skip it.
                    if (f.GetValue(behaviour) != null || !f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                    // Transform is tested before the general Component case because a new object
                    // already has its Transform. Abstract component types are left null because
                    // AddComponent needs a concrete type.
                    if (f.FieldType == typeof(GameObject)) f.SetValue(behaviour, Child(behaviour.gameObject, f.Name));
                    else if (f.FieldType == typeof(Transform)) f.SetValue(behaviour, Child(behaviour.gameObject, f.Name).transform);
                    else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract) f.SetValue(behaviour, Child(behaviour.gameObject, f.Name).AddComponent(f.FieldType));
                    else if (f.FieldType.IsArray && (typeof(UIWidget).IsAssignableFrom(f.FieldType.GetElementType()) || f.FieldType.GetElementType() == typeof(SlamDunkStatsCard)))
                    {
                        // Widget and stats card arrays get three items, each on its own child
                        // named field plus index: a field "Items" gives "Items0" to "Items2".
                        var items = Array.CreateInstance(f.FieldType.GetElementType(), 3);
                        for (int i = 0; i < 3; i++) items.SetValue(Child(behaviour.gameObject, f.Name + i).AddComponent(f.FieldType.GetElementType()), i);
                        f.SetValue(behaviour, items);
                    }
                    else if (f.FieldType.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType.GetElementType())) f.SetValue(behaviour, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                    else if (f.FieldType == typeof(Color[])) f.SetValue(behaviour, new Color[4]);
                    else if (f.FieldType == typeof(string)) f.SetValue(behaviour, f.Name);
                    else if (f.FieldType == typeof(string[])) f.SetValue(behaviour, new string[0]);
                }
        }

        static FieldInfo Field(object target, string field)
        {
            FieldInfo info = null;
            // The search climbs the base types until one declares the name. A name no type
            // declares ends with t null and an exception.
            for (Type t = target.GetType(); info == null; t = t.BaseType)
                info = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            return info;
        }

        public static void Set(object target, string field, object value) { Field(target, field).SetValue(target, value); }

        public static T Get<T>(object target, string field) { return (T)Field(target, field).GetValue(target); }

        public static GameObject Find(GameObject root, string name)
        {
            return GameObjectUtils.SearchForChildByGameObject(root, name);
        }

        public static void Click(GameObject root, string name)
        {
            // OnClick is sent as a touch on the button would send it.
            Find(root, name).SendMessage("OnClick");
        }

        // A new player of the first team, the game's tutorial off; the players' prefabs are art: the placeholder gets what
        // the game looks up on a player
        public static PersistenceManager NewPlayer(GameManager.eGameType game)
        {
            EngineHost.Reset();
            PersistenceManager pm = PersistenceManager.Instance;
            PersistenceManager.Reset();
            // pm is read again after Reset, so the settings below go to the manager in place after
            // it.
            pm = PersistenceManager.Instance;
            pm.TutorialEnabled[(int)game] = false;
            pm.Team = TeamsData.Instance.Teams[0].TeamName;
            pm.PlayerDesc = TeamsData.Instance.Teams[0].Players[0];
            foreach (Team team in TeamsData.Instance.Teams)
                foreach (BasketballPlayerDesc desc in team.Players)
                {
                    var prefab = (GameObject)Resources.Load("Prefabs/" + desc.PrefabName);
                    // A prefab that already has an Animator has been fitted before, so it is
                    // skipped and no part is added twice.
                    if (prefab.GetComponent<Animator>() != null) continue;
                    prefab.AddComponent<Animator>();
                    prefab.AddComponent<BoxCollider>();
                    Child(prefab, "Body").AddComponent<SkinnedMeshRenderer>().materials = new Material[2];
                    // "Dummy Ball" and "Foot" match the helper names that Court sets on the game.
                    var hand = Child(prefab, "Dummy Ball");
                    hand.transform.localPosition = new Vector3(0f, 2.2f, 0.3f);
                    hand.AddComponent<MeshRenderer>();
                    Child(prefab, "Foot");
                }
            return pm;
        }

        // The managers' object: sound, cameras, analytics with no provider, and the network not started
        public static GameObject Managers()
        {
            var managers = new GameObject("Managers");
            managers.AddComponent<AudioManager>();
            // CameraManager is looked up by name in GameScreenManager's assembly.
            managers.AddComponent(typeof(GameScreenManager).Assembly.GetType("CameraManager"));
            // An empty provider array leaves analytics with nothing to send to.
            Set(managers.AddComponent<AppStatsManager>(), "_providers", new IAppStatsProvider[0]);
            // The network component is disabled, so its Start and Update do not run.
            managers.AddComponent<ApplicationNetwork>().enabled = false;
            return managers;
        }

        public static GameObject Ball(GameObject parent, string name)
        {
            GameObject ball = Child(parent, name);
            ball.AddComponent<BallBehaviour>();
            ball.AddComponent<Rigidbody>();
            ball.AddComponent<SphereCollider>().material = new PhysicMaterial { bounciness = 0.6f };
            ball.AddComponent<MeshRenderer>();
            // The default SphereCollider radius of 0.5 scaled by 0.24 gives a 0.12 m radius, 0.24
            // m across.
            ball.transform.localScale = Vector3.one * 0.24f;
            return ball;
        }

        // The court under a game's screen: the basket at 3.05 m facing the court (+z), the ball, the shots' touch area, the
        // three-point zone a 6.75 m disc, the basket's fire, the camera following the game up close; and where the game
        // finds the parts of a player's model
        public static T Court<T>(MonoBehaviour game) where T : CameraBehaviour
        {
            GameObject go = game.gameObject;
            RimBehaviour rim = Add<RimBehaviour>(go, "Rim");
            rim.transform.position = new Vector3(0f, 3.05f, 0f);
            Set(game, "Rim", rim);
            Set(game, "Ball", Ball(go, "Ball").GetComponent<BallBehaviour>());
            Set(game, "InputShootControl", Add<BoxCollider>(go, "Input").gameObject.AddComponent<InputShootController>());
            GameObject threePoint = Child(go, "ThreePoint");
            // The radius takes the default scale, so the disc is 6.75 m around the game object's
            // origin.
            threePoint.AddComponent<SphereCollider>().radius = 6.75f;
            Set(game, "CollidersThreePoint", threePoint);
            Child(go, "FX_BasketFire");
            Child(go, "FX_BasketFireBlue");
            Camera camera = Add<Camera>(go, "Main Camera");
            Set(game, "MainCamera", camera);
            T near = camera.gameObject.AddComponent<T>();
            // The same name is stored as the game's near camera and as the only entry of its list.
            near.CameraBehaviourName = "Near Camera";
            Set(near, "GameObjectLogic", game);
            Set(game, "NearCameraBehaviourName", near.CameraBehaviourName);
            Set(game, "CameraBehaviourNames", new[] { near.CameraBehaviourName });
            Set(game, "PlayerDummyBallHelperName", "Dummy Ball");
            Set(game, "Player3PointFootHelperName", "Foot");
            // The state name matches the one the PlayMaker animator actions compare against.
            Set(game, "AnimShootStateName", "Base Layer.Shoot");
            Set(game, "PrepareArmsAnimLength", 0.3f);
            return near;
        }

        // A flick up a third of the screen on a shot's touch area (half the strength: straight at the rim), then a stop
        public static void Flick(GameObject input)
        {
            // The touch rises 240 px, from y 100 to y 340.
            UICamera.lastTouchPosition = new Vector2(640f, 100f);
            input.SendMessage("OnPress", true);
            UICamera.lastTouchPosition = new Vector2(640f, 340f);
            input.SendMessage("OnDrag", new Vector2(0f, 240f));
            // A zero drag is the stop that ends the flick.
            input.SendMessage("OnDrag", new Vector2(0f, 0f));
        }

        // The network's parts under the game's own: the App42 cloud's provider and the messages' scheduler
        public static void Network(GameObject go, float retrySeconds)
        {
            App42Provider provider = go.AddComponent<App42Provider>();
            Set(provider, "_apiKey", "api-key");
            Set(provider, "_secretKey", "secret-key");
            Set(provider, "_adminKey", "admin-key");
            Set(go.AddComponent<PlatformNetworkManager>(), "_provider", provider);
            ClientMessageScheduler scheduler = go.AddComponent<ClientMessageScheduler>();
            // Messages go out every 0.1 s and time out after 10 s. The retry delay is the one
            // given by the caller.
            Set(scheduler, "_msgIntervalSeconds", 0.1f);
            Set(scheduler, "_msgRetrySeconds", retrySeconds);
            Set(scheduler, "_msgTimeoutSeconds", 10f);
        }
    }
}
