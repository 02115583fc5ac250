// Stand-in for NGUI 3.x UIRect, UIWidget, UIBasicSprite, UISprite, UITexture and UILabel: display widgets that
// keep their state (text, colour, alpha, sprite name, atlas, fill amount, texture, width). Nothing renders.
// State sits in [HideInInspector][SerializeField] fields as in NGUI, so Instantiate copies it and the prefab
// placeholder does not wire them.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
	[HideInInspector][SerializeField] protected Color mColor = Color.white;
	[HideInInspector][SerializeField] protected int mWidth = 100;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public int width
	{
		get { return mWidth; }
		set { mWidth = value < 2 ? 2 : value; }
	}

	public virtual Texture mainTexture
	{
		get { return null; }
		set { throw new System.NotImplementedException(GetType() + " has no mainTexture setter"); }
	}
}

public class UIBasicSprite : UIWidget
{
	[HideInInspector][SerializeField] protected float mFillAmount = 1.0f;

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}
}

/// <summary>
/// mainTexture stays null for a sprite here; in NGUI it is the atlas material's texture.
/// </summary>
public class UISprite : UIBasicSprite
{
	[HideInInspector][SerializeField] UIAtlas mAtlas;
	[HideInInspector][SerializeField] string mSpriteName;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}
}

public class UITexture : UIBasicSprite
{
	[HideInInspector][SerializeField] Texture mTexture;

	public override Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}
}

public class UILabel : UIWidget
{
	[HideInInspector][SerializeField] string mText = "";

	public string text
	{
		get { return mText; }
		set { mText = string.IsNullOrEmpty(value) ? "" : value; }
	}
}
