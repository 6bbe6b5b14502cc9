// Stand-in for NGUI 2's widgets (UIWidget, UILabel, UISprite, UITexture) and the assets they name
// (UIAtlas, UIFont): each keeps what it is set to; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    [SerializeField] Color mColor = Color.white;
    [SerializeField] int mDepth;

    public Color color { get { return mColor; } set { mColor = value; } }
    public float alpha { get { return mColor.a; } set { mColor.a = value; } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public Transform cachedTransform { get { return transform; } }
    /// <summary>The widget's size in units of its scale (NGUI's widgets are scaled to pixels).</summary>
    public virtual Vector2 relativeSize { get { return Vector2.one; } }

    public virtual void MakePixelPerfect()
    {
        var t = cachedTransform;
        t.localPosition = new Vector3(Mathf.Round(t.localPosition.x), Mathf.Round(t.localPosition.y), t.localPosition.z);
    }

    void OnEnable()
    {
        var panel = NGUITools.FindInParents<UIPanel>(gameObject);
        if (panel != null) panel.AddWidget(this);
    }

    void OnDisable()
    {
        var panel = NGUITools.FindInParents<UIPanel>(gameObject);
        if (panel != null) panel.RemoveWidget(this);
    }
}

public class UILabel : UIWidget
{
    [SerializeField] string mText = "";
    [SerializeField] UIFont mFont;
    [SerializeField] int mLineWidth;

    /// <summary>A null text is ignored, as NGUI does.</summary>
    public string text { get { return mText; } set { if (value != null) mText = value; } }
    public UIFont font { get { return mFont; } set { mFont = value; } }
    public int lineWidth { get { return mLineWidth; } set { mLineWidth = value; } }

    /// <summary>No font metrics here: a character is taken as half the font's height wide.</summary>
    public override Vector2 relativeSize
    {
        get
        {
            var lines = mText.Split('\n');
            int longest = 0;
            foreach (var line in lines) longest = Mathf.Max(longest, line.Length);
            return new Vector2(Mathf.Max(1, longest) * 0.5f, lines.Length);
        }
    }
}

public class UISprite : UIWidget
{
    [SerializeField] UIAtlas mAtlas;
    [SerializeField] string mSpriteName = "";

    public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
    public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
}

public class UITexture : UIWidget
{
    [SerializeField] Texture mTexture;

    public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }

    /// <summary>Scales the widget to the texture's size in pixels.</summary>
    public override void MakePixelPerfect()
    {
        if (mTexture != null) cachedTransform.localScale = new Vector3(mTexture.width, mTexture.height, 1f);
        base.MakePixelPerfect();
    }
}

/// <summary>An atlas: here only the names of its sprites.</summary>
public class UIAtlas : MonoBehaviour
{
    [SerializeField] List<string> mSprites = new List<string>();

    public List<string> GetListOfSprites() { return mSprites; }
}

public class UIFont : MonoBehaviour { }
