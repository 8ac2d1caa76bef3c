// Stand-in for the NGUI reusable scroll list (UIReuseGrid, UIReuseScrollViewCell, IReuseCellData): keeps the data list and binds one cell a data item.
using System.Collections.Generic;
using UnityEngine;

public interface IReuseCellData
{
    int Index { get; set; }
}

public class UIReuseScrollViewCell : MonoBehaviour
{
    public virtual void UpdateData(IReuseCellData CellData) { }
}

// Cells are instances of m_pCellPrefab under the grid, made as the data list grows and switched off (with null data)
// when it shrinks. A prefab kept as the grid's own child is a template: switched off and taken off the grid, as a
// prefab asset is no child of it (the game walks the grid's children as cells). A prefab without a cell
// component gets the cell class that its data class is declared in.
public class UIReuseGrid : MonoBehaviour
{
    public GameObject m_pCellPrefab;

    readonly List<IReuseCellData> m_lDataList = new List<IReuseCellData>();
    readonly List<UIReuseScrollViewCell> m_lCells = new List<UIReuseScrollViewCell>();

    public List<IReuseCellData> DataList { get { return m_lDataList; } }

    public IReuseCellData GetCellData(int index)
    {
        return index >= 0 && index < m_lDataList.Count ? m_lDataList[index] : null;
    }

    public void AddItem(IReuseCellData data, bool update)
    {
        data.Index = m_lDataList.Count;
        m_lDataList.Add(data);
        if (update) UpdateAllCellData();
    }

    public void RemoveItem(IReuseCellData data, bool update)
    {
        if (!m_lDataList.Remove(data)) return;
        for (int i = 0; i < m_lDataList.Count; ++i) m_lDataList[i].Index = i;
        if (update) UpdateAllCellData();
    }

    public void ClearItem(bool update)
    {
        m_lDataList.Clear();
        if (update) UpdateAllCellData();
    }

    public void UpdateAllCellData()
    {
        m_lCells.RemoveAll(c => c == null);
        for (int i = 0; i < m_lDataList.Count; ++i)
        {
            if (i == m_lCells.Count)
            {
                UIReuseScrollViewCell made = MakeCell(m_lDataList[i]);
                if (made == null) return;
                m_lCells.Add(made);
            }
            m_lCells[i].gameObject.SetActive(true);
            m_lCells[i].UpdateData(m_lDataList[i]);
        }
        for (int i = m_lDataList.Count; i < m_lCells.Count; ++i)
        {
            m_lCells[i].UpdateData(null);
            m_lCells[i].gameObject.SetActive(false);
        }
    }

    UIReuseScrollViewCell MakeCell(IReuseCellData data)
    {
        if (m_pCellPrefab == null) return null;
        if (m_pCellPrefab.transform.parent == transform) { m_pCellPrefab.SetActive(false); m_pCellPrefab.transform.SetParent(null, false); }
        GameObject go = NGUITools.AddChild(gameObject, m_pCellPrefab);
        UIReuseScrollViewCell[] cells = go.GetComponents<UIReuseScrollViewCell>();
        if (cells.Length > 0) return cells[0];
        System.Type t = data.GetType().DeclaringType;
        return t != null && typeof(UIReuseScrollViewCell).IsAssignableFrom(t) ? (UIReuseScrollViewCell)go.AddComponent(t) : null;
    }
}
