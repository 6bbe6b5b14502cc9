/*
 * Sets its UI sprite to the Google Play services icon name when the component starts, then resizes
 * the sprite to its pixel size.
 */
using UnionAssets.FLE;
using UnityEngine;

namespace  Fenrivel.GameService {
	public class GameServiceButton : MonoBehaviour 
	{
		[SerializeField]
		private string _googlePlayServiceSpriteName;

		[SerializeField]
		private string _gameCenterSpriteName;

		[SerializeField]
		private UISprite _spriteIcon;

		private void Start()
		{
			_spriteIcon.spriteName = _googlePlayServiceSpriteName;
			_spriteIcon.MakePixelPerfect();
		}
	}
}
