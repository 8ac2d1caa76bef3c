/*
 * Makes the child TextMeshes act as an outline around this object's TextMesh. Init copies the
 * parent's text down to each child, and the text colour and the outline colour are set separately.
 */
using UnityEngine;

public class TextMeshOutLine : MonoBehaviour
{
    private Color m_pTextColor;
    private Color m_pOutTextColor;

    public void Init()
    {
        // Every child needs a TextMesh, or the assignment fails; call Init again after any text
        // change.
        for (int i = 0; i < this.transform.childCount; i++)
        {
            this.transform.GetChild(i).GetComponent<TextMesh>().text = this.transform.GetComponent<TextMesh>().text;
        }
    }

    public void SetTextColor(Color color)
    {
        m_pTextColor = color;
        this.transform.GetComponent<TextMesh>().color = m_pTextColor;
    }

    public void SetOutLineColor(Color color)
    {
        m_pOutTextColor = color;
        for (int i = 0; i < this.transform.childCount; i++)
        {
            this.transform.GetChild(i).GetComponent<TextMesh>().color = m_pOutTextColor;
        }
    }

    public Color GetTextColor()
    {
        return m_pTextColor;
    }

    public Color GetOutTextColor()
    {
        return m_pOutTextColor;
    }
}
