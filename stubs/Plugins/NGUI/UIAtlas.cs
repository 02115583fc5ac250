// Stand-in for NGUI 3.x UIAtlas and UISpriteData. The atlas art is missing: its texture is a blank placeholder
// and every sprite name answers a blank sprite (x, y, width, height 0).
using System.Collections.Generic;
using UnityEngine;

public class UISpriteData
{
	public string name = "Sprite";
	public int x = 0;
	public int y = 0;
	public int width = 0;
	public int height = 0;
}

public class UIAtlas : MonoBehaviour
{
	[HideInInspector][SerializeField] Texture mTexture;
	Dictionary<string, UISpriteData> _sprites = new Dictionary<string, UISpriteData>();

	public Texture texture
	{
		get
		{
			if (mTexture == null)
				mTexture = new Texture2D();
			return mTexture;
		}
	}

	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name))
			return null;
		UISpriteData sprite;
		if (!_sprites.TryGetValue(name, out sprite))
		{
			sprite = new UISpriteData();
			sprite.name = name;
			_sprites[name] = sprite;
		}
		return sprite;
	}
}
