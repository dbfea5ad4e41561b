// Stand-in for the NGUI plug-in: the widgets (UIRect, UIWidget, UILabel, UISprite, UITexture, UIBasicSprite), UIAtlas, UIFont, UIDrawCall and UILocalize. They hold their values; nothing is drawn. Written from the project's callers.
using UnityEngine;

/// <summary>Base of widgets and panels: holds an alpha.</summary>
public abstract class UIRect : MonoBehaviour
{
	private float mAlpha = 1f;

	public virtual float alpha { get { return mAlpha; } set { mAlpha = value; } }

	public Transform cachedTransform { get { return transform; } }
}

/// <summary>
/// A rectangle of width x height placed around its transform by its pivot; colour and depth
/// are held. alpha is the colour's alpha.
/// </summary>
public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth;

	public Color color { get { return mColor; } set { mColor = value; } }

	public override float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; mColor = c; }
	}

	public int depth { get { return mDepth; } set { mDepth = value; } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }

	public virtual int minWidth { get { return 2; } }
	public virtual int minHeight { get { return 2; } }

	public int width { get { return mWidth; } set { mWidth = Mathf.Max(value, minWidth); } }
	public int height { get { return mHeight; } set { mHeight = Mathf.Max(value, minHeight); } }

	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

	/// <summary>Where the transform sits inside the rectangle: (0,0) bottom-left, (1,1) top-right.</summary>
	public Vector2 pivotOffset
	{
		get {
			int p = (int)mPivot;
			return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
		}
	}

	/// <summary>Bottom-left, top-left, top-right, bottom-right, in the widget's own space.</summary>
	public Vector3[] localCorners
	{
		get {
			Vector2 po = pivotOffset;
			float x0 = -po.x * mWidth, y0 = -po.y * mHeight;
			float x1 = x0 + mWidth, y1 = y0 + mHeight;
			return new[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
		}
	}

	public Vector3[] worldCorners
	{
		get {
			Vector3[] c = localCorners;
			for (int i = 0; i < 4; ++i) c[i] = transform.TransformPoint(c[i]);
			return c;
		}
	}

	/// <summary>Nothing is drawn, so no widget belongs to a draw call.</summary>
	public UIDrawCall drawCall { get { return null; } }

	public virtual void MakePixelPerfect() { }

	public void Invalidate(bool includeChildren) { }
}

/// <summary>Text holder. Sizes are not measured.</summary>
public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline, Outline8 }

	[SerializeField] private string mText = string.Empty;

	public int fontSize = 16;
	public UIFont bitmapFont;
	public Effect effectStyle = Effect.None;
	public Color effectColor = Color.black;
	public Vector2 effectDistance = Vector2.one;
	public bool applyGradient;
	public Color gradientTop = Color.white;
	public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);

	public string text { get { return mText; } set { mText = value ?? string.Empty; } }

	/// <summary>A label under an input is the input's label and shows its value from the start.</summary>
	private void Awake()
	{
		var parent = transform.parent;
		if (parent == null) return;
		foreach (var input in parent.GetComponents<UIInput>()) mText = input.value;
	}
}

/// <summary>Shared part of sprites and textures: flip, fill and border.</summary>
public abstract class UIBasicSprite : UIWidget
{
	public enum Flip { Nothing, Horizontally, Vertically, Both }

	[SerializeField] protected float mFillAmount = 1f;
	[SerializeField] protected Vector4 mBorder = Vector4.zero;

	public Flip flip = Flip.Nothing;

	/// <summary>Left, bottom, right, top.</summary>
	public Vector4 border { get { return mBorder; } set { mBorder = value; } }

	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }

	public override int minWidth { get { return Mathf.Max(2, Mathf.RoundToInt(border.x + border.z)); } }
	public override int minHeight { get { return Mathf.Max(2, Mathf.RoundToInt(border.y + border.w)); } }
}

/// <summary>A sprite of an atlas, named.</summary>
public class UISprite : UIBasicSprite
{
	[SerializeField] private string mSpriteName = string.Empty;

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
}

/// <summary>Shows a texture; MakePixelPerfect takes the texture's size.</summary>
public class UITexture : UIBasicSprite
{
	[SerializeField] private Texture mTexture;

	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }

	public override void MakePixelPerfect()
	{
		if (mTexture == null) return;
		width = mTexture.width;
		height = mTexture.height;
	}
}

/// <summary>A sprite atlas; a reference atlas may point at its replacement.</summary>
public class UIAtlas : MonoBehaviour
{
	public UIAtlas replacement;
}

/// <summary>A bitmap font; a reference font may point at its replacement.</summary>
public class UIFont : MonoBehaviour
{
	public UIFont replacement;
}

/// <summary>A batch of drawn widgets. Nothing is drawn here, so none is ever created.</summary>
public class UIDrawCall : MonoBehaviour
{
	public int renderQueue;
	public int sortingOrder;
	public Material dynamicMaterial;
}

/// <summary>Puts the localized text of its key into the UILabel on the same object.</summary>
public class UILocalize : MonoBehaviour
{
	[SerializeField] private string mKey;

	public string key
	{
		get { return mKey; }
		set {
			mKey = value;
			if (isActiveAndEnabled) OnLocalize();
		}
	}

	protected void OnEnable()
	{
		OnLocalize();
	}

	protected void OnLocalize()
	{
		if (string.IsNullOrEmpty(mKey)) return;
		var label = GetComponent<UILabel>();
		if (label != null) label.text = Localization.Get(mKey);
	}
}
