using UnityEngine;
using Framework.Logic.Objects;
using Framework.Utils;

/// <summary>
/// Singleton that forwards every IObjectProxy call to the ObjectManager created in Awake.
/// </summary>
public class GameObjectManager : SingletonComponent<GameObjectManager>, IObjectProxy
{
    #region LanderexObjects
    /// <summary>
    /// Prefab paths for callers to pass to CreateObject.
    /// </summary>
    public const string
        PF_ButtonPrefab = "Prefabs/ButtonPrefab",
        PF_Dragon = "Prefabs/Dragon",
        PF_Egg = "Prefabs/Egg",
        PF_Flamingo = "Prefabs/Flamingo",
        PF_Mountain = "Prefabs/Mountain"
        ;  
    #endregion

    #region Lifecycle methods
    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    protected override void Awake()
    {
        // Base setup runs before Init creates the ObjectManager. Forwarding calls made before
        // Awake find it null.
        base.Awake();

        Init();
    }

    /// <summary>
    /// Start is called on the frame when a script is enabled just before
    /// any of the Update methods is called the first time.
    /// </summary>
    void Start()
    {

    }
	
	// Update is called once per frame
	void Update () 
	{
	
	}
    #endregion // Lifecycle methods

    #region IObjectProxy methods

    public GameObject CreateObject(string prefab, GameObject root,
                                    Quaternion rotation, Vector3 position,
                                    Vector3 scale, GameObject parent, string instanceName = "")
    {
        return ObjectManagerInstance.CreateObject(prefab, root, rotation,
                                            position, scale, parent, instanceName);
    }

    public GameObject GetObject(string instance, GameObject parent)
    {
        return ObjectManagerInstance.GetObject(instance, parent);
    }

    public void ReleaseObject(string instance, GameObject root, 
                                GameObject parent = null)
    {
        ObjectManagerInstance.ReleaseObject(instance, root, parent);
    }

    public void RegisterRoot(GameObject root)
    {
        ObjectManagerInstance.RegisterRoot(root);
    }

    public void ReleaseRoot(GameObject root)
    {
        ObjectManagerInstance.ReleaseRoot(root);
    }
    #endregion // IObjectProxy methods

    #region Inits
    protected void Init()
    {
        ObjectManagerInstance = new ObjectManager();
    }
    #endregion // Inits

    /// <summary>
    /// The public setter lets all forwarded calls be redirected to another ObjectManager.
    /// </summary>
    public ObjectManager ObjectManagerInstance { get; set; }

}
