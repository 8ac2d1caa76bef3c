// Stand-in for 2D Toolkit (tk2dSprite, tk2dUIProgressBar): keeps sprite name, scale and bar value; draws nothing.
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
    [SerializeField] string m_SpriteName = "";
    public Vector3 scale = Vector3.one;

    public void SetSprite(string spriteName) { m_SpriteName = spriteName; }
}

public class tk2dUIProgressBar : MonoBehaviour
{
    [SerializeField] float m_Value = 0f;

    public float Value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
}
