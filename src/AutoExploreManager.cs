/*
 * Declares an auto-explore manager and a nested data class, neither holding state.
 */
using UnityEngine;
using System.Net.Json;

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
