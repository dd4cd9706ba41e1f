/*
 * Highlights an element on enter by tweening its scale up to 1.2 over 0.3 s and showing a glow
 * object. On exit it tweens the scale down to 0.9 over the same time and hides the glow. Start
 * hides the glow at first.
 */
using UnityEngine;

public class LanderexScaleVisualComponent : LanderexVisualComponent 
{

    [SerializeField]
    private GameObject _Glow;

    private Animation _Emblema_Anim;

    readonly Vector3 EnterScale = new Vector3(1.2F, 1.2F, 1.2F);
    readonly Vector3 ExitScale = new Vector3(0.9F, 0.9F, 0.9F);


    void Start()
    {
        Animation[] anim = gameObject.GetComponentsInChildren<Animation>();
        _Glow.SetActive(false);
        if (anim[0] != null)
        {
            _Emblema_Anim = anim[0];
        }
    }

    public override void OnEnterVisual()
    {
        TweenScale.Begin(gameObject, 0.3f, EnterScale);
        _Glow.SetActive(true);

    }

    public override void OnExitVisual()
    {
        TweenScale.Begin(gameObject, 0.3f, ExitScale);
        _Glow.SetActive(false);
    }

}
