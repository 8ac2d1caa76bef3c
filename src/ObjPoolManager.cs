/*
 * Keeps one shared set of object pools: a single pollution-liquid pool, missile pools keyed by
 * resource name and explosion pools keyed by numeric id. Each Load method gives ObjPool a factory
 * that instantiates a prefab from ResourcesManager and deactivates it before it is pooled. Callers
 * reach the pools through GetInst. UnLoadObj disposes every pool and empties both dictionaries so
 * the same keys can be loaded again.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjPoolManager{

    private static ObjPoolManager m_pInst;

    public ObjPool m_pPollutionLiquidPool;
    public Dictionary<string, ObjPool> m_pMissilePool;
    public Dictionary<int, ObjPool> m_pExplosionPool;

    public ObjPoolManager()
    {
        m_pPollutionLiquidPool = new ObjPool();
        m_pMissilePool = new Dictionary<string, ObjPool>();
        m_pExplosionPool = new Dictionary<int, ObjPool>();
    }

    public static ObjPoolManager GetInst()
    {
        if (m_pInst == null)
        {
            m_pInst = new ObjPoolManager();
        }
        return m_pInst;
    }

    // 메모리 해제
    public void Destroy()
    {
        // Only the static reference is cleared, so the next GetInst call builds a new manager with
        // empty pools; pools held by this instance are not disposed here.
        m_pInst = null;
    }

    /// <summary>
    /// Replaces the caller's ObjPool variable through ref, using obj as the prefab for every object
    /// the pool creates.
    /// </summary>
    public void LoadPool(ref ObjPool pool, int count, UnityEngine.Object obj)
    {
        pool = new ObjPool(
           count,
           () =>
           {
               var go = Object.Instantiate(obj) as GameObject;
               go.SetActive(false);
               return go;
           }
        );
    }

    public void LoadPollutionLiquidPool(int count)
    {
        m_pPollutionLiquidPool = new ObjPool(
           count,
           () =>
           {
               var go = Object.Instantiate(ResourcesManager.GetInst().GetEtcResources("Pollution_liquid")) as GameObject;
               go.SetActive(false);
               return go;
           }
        );
    }

    public void LoadMissilePool(string key, int count)
    {
        var pool = new ObjPool(
           count,
           () =>
           {
               var go = Object.Instantiate(ResourcesManager.GetInst().GetMissileResources(key)) as GameObject;
               go.SetActive(false);
               return go;
           }
        );
        // Dictionary.Add throws ArgumentException if this key was already loaded without an
        // UnLoadObj in between.
        m_pMissilePool.Add(key, pool);
    }

    public void LoadExplosionPool(int id, int count)
    {
        var pool = new ObjPool(
           count,
           () =>
           {
               // The numeric id is looked up as its decimal string, so id 12 loads the explosion
               // resource named "12".
               var go = Object.Instantiate(ResourcesManager.GetInst().GetExplosionResources(id.ToString())) as GameObject;
               go.SetActive(false);
               return go;
           }
        );
        m_pExplosionPool.Add(id, pool);
    }

    public ObjPool GetMissilePool(string key)
    {
        foreach (KeyValuePair<string, ObjPool> pair in m_pMissilePool)
        {
            if (pair.Key.Equals(key))
            {
                return pair.Value;
            }
        }
        // Returns null for a key that was never loaded, whereas MissilePoolAllPush indexes the
        // dictionary and throws KeyNotFoundException.
        return null;
    }

    public ObjPool GetExplosionPool(int id)
    {
        foreach (KeyValuePair<int, ObjPool> pair in m_pExplosionPool)
        {
            if (pair.Key == id)
            {
                return pair.Value;
            }
        }
        return null;
    }

    public void MissilePoolAllPush(string key)
    {
        m_pMissilePool[key].AllPushObject();
    }

    public void UnLoadObj()
    {
        m_pPollutionLiquidPool.Dispose();
        foreach (KeyValuePair<string, ObjPool> pair in m_pMissilePool)
        {
            pair.Value.Dispose();
        }
        // Clearing after disposal lets later LoadMissilePool and LoadExplosionPool calls reuse the
        // same keys.
        m_pMissilePool.Clear();

        foreach (KeyValuePair<int, ObjPool> pair in m_pExplosionPool)
        {
            pair.Value.Dispose();
        }
        m_pExplosionPool.Clear();
    }
}
