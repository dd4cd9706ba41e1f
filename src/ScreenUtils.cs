/*
 * Null-tolerant helpers that show game objects and set label text, sprite alpha and sprite names,
 * plus a lookup from shot result to ball sprite name.
 */
using UnityEngine;


public static class ScreenUtils
{
	public static void ShowGameObject(GameObject gameObject, bool show)
	{
		if (gameObject != null)
		{
			// Checking activeSelf first skips SetActive when the state already matches.
			if (gameObject.activeSelf != show)
			{
				gameObject.SetActive(show);
			}
		}
	}

	public static void SetLabelText(UILabel label, string text)
	{
		// A null widget makes each setter do nothing.
		if (label != null)
		{
			label.text = text;
		}
	}

	public static void SetTextureSpriteAlpha(UISprite sprite, float alpha)
	{
		if (sprite != null)
		{
			sprite.alpha = alpha;
		}
	}

	public static void SetTextureSpriteByName(UISprite sprite, string textureName)
	{
		if (sprite != null)
		{
			sprite.spriteName = textureName;
		}
	}

	public static class GetTextureName
	{
		/// <summary>
		/// Misses and empty results map to gray, normal makes to orange and special makes to blue,
		/// with clean variants sharing their sprite. A value outside the switch also falls back to
		/// gray.
		/// </summary>
		public static string ByShotResult(RalreVio.BasketballGame.ShotResult shotResult)
		{
			switch (shotResult)
			{
				case RalreVio.BasketballGame.ShotResult.Empty:
					return "Img_Ball_Gray";
				case RalreVio.BasketballGame.ShotResult.Fail:
					return "Img_Ball_Gray";
				case RalreVio.BasketballGame.ShotResult.SuccessNormal:
					return "Img_Ball_Orange";
				case RalreVio.BasketballGame.ShotResult.SuccessNormalClean:
					return "Img_Ball_Orange";
				case RalreVio.BasketballGame.ShotResult.SuccessSpecial:
					return "Img_Ball_Blue";
				case RalreVio.BasketballGame.ShotResult.SuccessSpecialClean:
					return "Img_Ball_Blue";
			}	
			// Unknown
			return "Img_Ball_Gray";
		}
	}
}
