/*
 * Shows a selected player's highlight, particles and stats panel when the visual is entered, and
 * hides them on exit. SetPlayerName and SetPlayerStats only store values. The labels and fill bars
 * are refreshed from those values in OnEnterVisual, so the setters must run before entering for
 * the panel to show current data. Start caches the first particle system under the selected-player
 * object and hides that object.
 */
using UnityEngine;

public class LanderexPlayerVisualComponent : LanderexVisualComponent 
{
    [SerializeField]
    private GameObject _Selected_Player;

    [SerializeField]
    private GameObject _Landerex_Camera;

    [SerializeField]
    private GameObject _HabilitiesPanel;

    [SerializeField]
    private Transform _Stats_Pos;

    [SerializeField]
    private UILabel _SpeedLB;

    [SerializeField]
    private UILabel _JumpLB;

    [SerializeField]
    private UILabel _ShootLB;

    [SerializeField]
    private UILabel _DefenseLB;

    [SerializeField]
    private UILabel _NameLB;

    [SerializeField]
    private UISprite _SpeedFill;

	[SerializeField]
    private UISprite _JumpFill;
	
	[SerializeField]
    private UISprite _ShootFill;
	
	[SerializeField]
    private UISprite _DefenseFill;

    private ParticleSystem _Player_Particles;

	private float _Speed;
	private float _Jump;
	private float _Shoot;
	private float _Defense;
	private string _Name;

    private void Start()
    {

        // Only the first particle system found is kept; if there is none, enter and exit skip the
        // particle calls.
        ParticleSystem[] particles = _Selected_Player.GetComponentsInChildren<ParticleSystem>();
        if (particles.Length > 0)
        {
            _Player_Particles = particles[0];
        }
        _Selected_Player.SetActive(false);
    }

    public override void OnEnterVisual()
    {
        _SpeedLB.transform.parent.gameObject.SetActive(true);
        // Starts a half-second fade to full alpha, then moves the panel to the stats anchor and
        // turns it to face the camera.
        TweenAlpha.Begin(_HabilitiesPanel, 0.5f, 1f);
        _HabilitiesPanel.transform.position = _Stats_Pos.position;
        _HabilitiesPanel.transform.LookAt(_Landerex_Camera.transform);
        _Selected_Player.SetActive(true);
        if (_Player_Particles != null)
        {
            _Player_Particles.Play();
        }

        _SpeedLB.text = _Speed.ToString();
		_JumpLB.text = _Jump.ToString();
		_ShootLB.text = _Shoot.ToString();
		_DefenseLB.text = _Defense.ToString();
		_NameLB.text = _Name;

		// Stats are read as values from 0 to 100 mapped to a 0–1 fill; for example, a speed of 75
		// gives a fill of 0.75.
		_SpeedFill.fillAmount = _Speed / 100;
		_JumpFill.fillAmount = _Jump / 100;
		_ShootFill.fillAmount = _Shoot / 100;
		_DefenseFill.fillAmount = _Defense / 100;
    }

    public override void OnExitVisual()
    {
        // The fade-out (0.1 s) is quicker than the fade-in. The particles are cleared as well as
        // stopped, so none stay visible after the player object is hidden.
        TweenAlpha.Begin(_HabilitiesPanel, 0.1f, 0f);
        if (_Player_Particles != null)
        {
            _Player_Particles.Clear();
            _Player_Particles.Stop();
        }
        _Selected_Player.SetActive(false);
    }

    public void SetPlayerName (string _name){
		_Name = _name;
	}
	/// <summary>
	/// Values map by index: 0 speed, 1 jump, 2 shoot, 3 defense. Extra entries are ignored, and a
	/// shorter array leaves the remaining stats at their previous values.
	/// </summary>
	public void SetPlayerStats(float[] values){
		for(int i=0;i<values.Length;i++){
			switch(i){
			case 0:
				_Speed=values[i];
				break;
			case 1:
				_Jump=values[i];
				break;
			case 2:
				_Shoot=values[i];
				break;
			case 3:
				_Defense=values[i];
				break;
			default:
				break;
			}
		}
	}


}
