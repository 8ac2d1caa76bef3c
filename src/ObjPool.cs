/*
 * A reuse pool of GameObjects. Inactive objects wait on m_pObjStack, and handed-out ones are
 * tracked in m_pObjList. Objects move between the two as they are popped and pushed, and their
 * active flag is toggled on each move. New objects are created in batches of m_iAllocateCount by
 * the supplied Initializer.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class ObjPool
{
    public delegate GameObject Initializer();

    private int m_iAllocateCount = 0;
    private Initializer initializer;

    public Stack<GameObject> m_pObjStack;
    public List<GameObject> m_pObjList;

    /// <summary>
    /// Leaves both collections null, so only Dispose tolerates this instance.
    /// </summary>
    public ObjPool()
    {

    }

    public ObjPool(int ac, Initializer fn)
    {
        m_iAllocateCount = ac;
        m_pObjStack = new Stack<GameObject>();
        m_pObjList = new List<GameObject>();
        initializer = fn;
    }
    public void Allocate()
    {
        for (int i = 0; i < m_iAllocateCount; ++i)
        {
            m_pObjStack.Push(this.initializer());
        }
    }
    public GameObject PopObject()
    {
        // Refills only when empty. With a count of zero nothing is created, and Stack.Pop then
        // throws.
        if (m_pObjStack.Count <= 0)
        {
            Allocate();
        }
        GameObject obj = m_pObjStack.Pop();
        m_pObjList.Add(obj);
        obj.gameObject.SetActive(true);
        return obj;
    }
    public void PushObject(GameObject obj)
    {
        obj.gameObject.SetActive(false);
        // Removes the first matching entry; the object is pushed even if it was not listed.
        m_pObjList.Remove(obj);
        m_pObjStack.Push(obj);
    }

    public void AllPushObject()
    {
        for(int i = 0; i < m_pObjList.Count; i++)
        {
            m_pObjList[i].SetActive(false);
            m_pObjStack.Push(m_pObjList[i]);
        }
        m_pObjList.Clear();
    }

    public void Dispose()
    {
        if (m_pObjStack == null || m_pObjList == null)
            return;

        // Folds the handed-out objects back in so that all of them are destroyed below.
        m_pObjList.ForEach(obj => { m_pObjStack.Push(obj); });


        while (m_pObjStack.Count > 0)
        {
            GameObject.Destroy(m_pObjStack.Pop());
        }
        m_pObjList.Clear();
        m_pObjStack.Clear();            
    }
}
