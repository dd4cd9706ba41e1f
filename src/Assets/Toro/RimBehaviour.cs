/*
 * Computes a rectangular board placed behind and above this object, and optionally adds and
 * configures cloth and cloth-renderer components on a separate net object. Because of
 * ExecuteInEditMode, Awake and Update also run in the editor. Awake fills the board corners and
 * plane that the getters return, and CreateNet must run before EnableCloth or
 * MakeNetUpwardsJumpFromRimHit can reach a cloth. A shot arms a countdown that Update runs down,
 * while a rim hit pushes the cloth upward at a point right away.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RimBehaviour : MonoBehaviour
{
    public GameObject NetGameObject;
    public bool GenerateNetAtStartup;
    public Mesh NetMesh;
    public Collider NetAttachedCollider;
    public Material NetMaterial;

    public float RimRadius = 0.3f;
    public float RimHitMissRadius = 0.35f;
    public float RimHitSuccessRadius = 0.25f;
    public float BoardDistance = 0.5f;
    public float BoardVerticalOffset = 0.55f;
    public float BoardWidth = 2.0f;
    public float BoardHeight = 1.1f;
    public float NetBottomOffset = 0.6f;
    public float NetUpwardsJumpVelocityShot = 10.0f;
    public float NetUpwardsJumpVelocityRimHit = 4.0f;
    public float NetUpwardsJumpRadius = 0.5f;
    public float NetUpwardsJumpShotDelay = 0.3f;
    public float NetThickness = 0.025f;

    /// <summary>
    /// Set only by CreateNet when GenerateNetAtStartup is true, and cleared by DestroyNet;
    /// MakeNetUpwardsJumpFromRimHit needs it to be set.
    /// </summary>
    private InteractiveCloth _netCloth;
    private ClothRenderer _clothRenderer;

    /// <summary>
    /// Four world-space corners indexed by BoardCorner, written by ComputeBoardCorners;
    /// GetBoardVertices hands out this same array, not a copy.
    /// </summary>
    private Vector3[] _av3BoardVertices;
    private Plane _planeBoard;

    /// <summary>
    /// Armed by MakeNetUpwardsJumpFromShot and counted down in Update while it is not approximately
    /// zero.
    /// </summary>
    private float _fTimerNetJumpUpwardsShot;
    
    public enum BoardCorner
    {
        TopLeft     = 0,
        BottomLeft    ,
        BottomRight   ,
        TopRight      ,
    }

    void Awake()
    {
        // The array must exist before ComputeBoardCorners writes into it, and the corners use the
        // transform as it is now, so call ComputeBoardCorners again after moving the object or
        // changing the board sizes.
        _av3BoardVertices = new Vector3[4];
        ComputeBoardCorners();

        _fTimerNetJumpUpwardsShot = 0.0f;
    
        _netCloth = null;
        _clothRenderer = null;
    }

    void Start()
    {
    }

    void Update() 
    {
        if (!Mathf.Approximately(_fTimerNetJumpUpwardsShot, 0.0f))
        {
            // Subtracts the frame time, so a delay of 0.3 runs out after about 0.3 seconds of
            // frames.
            _fTimerNetJumpUpwardsShot -= Time.deltaTime;
            if (_fTimerNetJumpUpwardsShot <= 0.0f)
            {
            }
        }
    }

    public void EnableCloth(bool bEnable)
    {
        if (_netCloth)
        {
            _netCloth.enabled = bEnable;
        }
    }

    public void CreateNet()
    {
        if (GenerateNetAtStartup) 
        {
            // Reuses an existing InteractiveCloth and adds one only when none is present, so
            // calling this again does not stack components.
            _netCloth = NetGameObject.GetComponent<InteractiveCloth>();
            if (_netCloth == null)
            {
                _netCloth = NetGameObject.AddComponent<InteractiveCloth>();
            }
            else
            {
                _netCloth = NetGameObject.GetComponent<InteractiveCloth>();
            }
            _netCloth.mesh = NetMesh;
            _netCloth.thickness = NetThickness;
            // The cloth is attached to NetAttachedCollider after its mesh and thickness are set.
            _netCloth.AttachToCollider(NetAttachedCollider, false, false);
        
            _clothRenderer = NetGameObject.GetComponent<ClothRenderer>();
            if (_clothRenderer == null)
            {
                _clothRenderer = NetGameObject.AddComponent<ClothRenderer>();   
            }
            // sharedMaterial assigns the asset itself, so edits to it reach every renderer that
            // uses it.
            _clothRenderer.sharedMaterial = NetMaterial;
        }
    }

    public void DestroyNet()
    {
        if (GenerateNetAtStartup)
        {
            if (_clothRenderer)
            {
                // DestroyImmediate removes the components at once, which also works in edit mode,
                // where Destroy is not allowed; the renderer goes before the cloth.
                DestroyImmediate(_clothRenderer);
                _clothRenderer = null;
            }

            if (_netCloth)
            {
                DestroyImmediate(_netCloth);
                _netCloth = null;
            }
        }
    }

    public void ComputeBoardCorners()
    {
        // The center sits BoardDistance against the forward axis and BoardVerticalOffset up; with
        // the defaults that is 0.5 back and 0.55 up in local axes.
        Vector3 v3BoardCenter = transform.position - (transform.forward * BoardDistance) + (transform.up * BoardVerticalOffset);

		// Each corner is the center plus or minus half the width along right and half the height
		// along up; with width 2 and height 1.1 that is ±1 and ±0.55.
		_av3BoardVertices[0] = v3BoardCenter + transform.right * BoardWidth * 0.5f + transform.up * BoardHeight * 0.5f;
		_av3BoardVertices[1] = v3BoardCenter + transform.right * BoardWidth * 0.5f - transform.up * BoardHeight * 0.5f;
		_av3BoardVertices[2] = v3BoardCenter - transform.right * BoardWidth * 0.5f - transform.up * BoardHeight * 0.5f;
		_av3BoardVertices[3] = v3BoardCenter - transform.right * BoardWidth * 0.5f + transform.up * BoardHeight * 0.5f;

        // The plane is built from three of the corners, and its normal's sign follows the order in
        // which they are passed.
        _planeBoard = new Plane(_av3BoardVertices[(int)BoardCorner.TopLeft],
                                _av3BoardVertices[(int)BoardCorner.BottomRight],
                                _av3BoardVertices[(int)BoardCorner.BottomLeft]);
    }

    public Vector3[] GetBoardVertices()
    {
        return _av3BoardVertices;
    }

    public Vector3 GetBoardCorner(BoardCorner corner)
    {
        return _av3BoardVertices[(int)corner];
    }

    public Plane GetBoardPlane()
    {
        return _planeBoard;
    }

    public Vector3 GetBottomNetWorldPos()
    {
        // The offset is along world Y, not transform.up, so it stays straight down even if the
        // object is tilted.
        return transform.position - new Vector3(0.0f, NetBottomOffset, 0.0f);
    }

    public void MakeNetUpwardsJumpFromShot() 
    {
        _fTimerNetJumpUpwardsShot = NetUpwardsJumpShotDelay;
    }

    public void MakeNetUpwardsJumpFromRimHit(Vector3 v3Pos) 
    {
        // VelocityChange adds NetUpwardsJumpVelocityRimHit of upward speed, ignoring mass, to
        // cloth points within NetUpwardsJumpRadius of v3Pos.
        _netCloth.AddForceAtPosition(new Vector3(0.0f, NetUpwardsJumpVelocityRimHit, 0.0f), v3Pos, NetUpwardsJumpRadius, ForceMode.VelocityChange);
    }

    public bool IsWorldPositionBehindRimCenter(Vector3 v3World)
    {
        // The plane passes through the object with forward as its normal, so a negative distance
        // means the point is on the back side, where the board lies.
        Plane planeRim = new Plane(transform.forward, transform.position);
        return  (planeRim.GetDistanceToPoint(v3World) < 0.0f);
    }
}
