// Stand-in for NGUI widgets (UIWidget, UILabel, UISprite, UIAtlas): keep text, colour, size, depth and sprite; draw nothing.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public enum Pivot { Left, Center, Right }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth = 0;

    public Color color { get { return mColor; } set { mColor = value; } }
    public float alpha { get { return mColor.a; } set { mColor.a = value; } }
    public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public virtual int width { get { return mWidth; } set { mWidth = value; } }
    public virtual int height { get { return mHeight; } set { mHeight = value; } }
    public Vector2 localSize { get { return new Vector2(width, height); } }
}

// Text is measured, not drawn: a character below U+0080 is half the font size wide, any other a full font size;
// lines are one font size high. Width and height follow the text (NGUI's "resize freely" labels).
public class UILabel : UIWidget
{
    [SerializeField] string mText = "";
    public int fontSize = 16;
    public Color effectColor = Color.black;

    public string text { get { return mText; } set { mText = value ?? ""; } }

    public override int width
    {
        get
        {
            int best = 0;
            foreach (string line in mText.Split('\n'))
            {
                float w = 0f;
                foreach (char c in line) w += c < 0x80 ? fontSize * 0.5f : fontSize;
                best = Mathf.Max(best, Mathf.CeilToInt(w));
            }
            return best;
        }
        set { mWidth = value; }
    }

    public override int height { get { return mText.Split('\n').Length * fontSize; } set { mHeight = value; } }
}

public class UISprite : UIWidget
{
    [HideInInspector][SerializeField] UIAtlas mAtlas;
    [SerializeField] string mSpriteName = "";

    public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
    public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }

    public void MakePixelPerfect() { }
}

public class UIAtlas : MonoBehaviour
{
}
