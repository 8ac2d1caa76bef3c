using UnityEngine;
using ChemiJson;

/// <summary>
/// Holds no state or behaviour.
/// </summary>
public class AutoExploreManager
{
    public AutoExploreManager()
    {
        
    }

    public class AutoExploreData
    {
        

        public AutoExploreData()
        {

        }
    }
}
