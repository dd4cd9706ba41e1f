using UnityEngine;

public class UpdateSpriteOnAnimation : MonoBehaviour
{
	private UISprite m_sprite;
	private Animation m_animation;
	// Use this for initialization
	void Start ()
	{
		m_sprite = GetComponent<UISprite>();
		m_animation = GetComponent<Animation>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// While the Animation plays, marks the sprite changed each frame so NGUI redraws the
		// animated values.
		if (m_animation.isPlaying)
		{
			m_sprite.MarkAsChanged();
		}
	}
}
