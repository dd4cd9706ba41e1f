/*
 * Alternates a UISpriteAnimation between a start prefix and the prefix it was set up with,
 * switching each time the current playback stops. ConfigAnim picks the start prefix from the dunk
 * type and lets the prefixes Dunk03 and Dunk04 override it. It must be called before Update does
 * anything. For Dunk06 and Dunk09 it sets the animation to loop and disables this script, so no
 * alternation happens.
 */
using UnityEngine;
using Framework;
using Framework.Audio;
using RalreVio;

public class SpriteAniQueue : MonoBehaviour {

    public enum _DunkType
    {
        Front,
        FinalFront,
        Back,
    }
    [SerializeField] private _DunkType _DunkTypeAnim;
    private UISpriteAnimation _DunkAnim;
    private string _StartAni;
    private string _Prefix;
    private bool _state;
    private bool _config;

    //ESTA CLASE FUNCIONA EN muchos ceason CON PARTICULAR LOGICA COMO EL DUNK04 O MANIOBRAS AEREAS



    public void ConfigAnim()
    {
        // Records the prefix already on the animation as the one to return to after the start
        // prefix.
        _DunkAnim = gameObject.GetComponent<UISpriteAnimation>();
        _state = false;
        _config = false;
        _Prefix = _DunkAnim.namePrefix;
        switch (_DunkTypeAnim)
        {
            case _DunkType.Front:
                _StartAni = "DunkIni";
                break;
            case _DunkType.FinalFront:
                _StartAni = "DunkFront";
                break;
            case _DunkType.Back:
                _StartAni = "DunkBack";
                break;
        }
        // These checks run after the switch, so they take priority over the dunk type.
        if (_Prefix == "Dunk03")
        {
            _StartAni = "DunkFront";
            _DunkAnim.loop = true;
        }
        if (_Prefix == "Dunk04")
        {
            _StartAni = "DunkBack";
        }
        if (_Prefix == "Dunk06" || _Prefix == "Dunk09")
        {
            _DunkAnim.loop = true;
            SpriteAniQueue _miscript = gameObject.GetComponent<SpriteAniQueue>();
            _miscript.enabled = false;
        }
        _config = true;
    }


    /// <summary>
    /// With _state false it waits for the current playback to stop and then plays the start prefix;
    /// with _state true it waits again and restores the recorded prefix.
    /// </summary>
    public void Update()
    {
        if (!_state && _config)
        {
                if (!_DunkAnim.isPlaying)
                {
                    _DunkAnim.namePrefix = _StartAni;
                    _DunkAnim.Reset();
                    _state = true;
                }
        }
        if (_state && _config)
        {
                if (!_DunkAnim.isPlaying)
                {
                    _DunkAnim.namePrefix = _Prefix;
                    _DunkAnim.Reset();
                    _state = false;
                }
        }
    }

}
