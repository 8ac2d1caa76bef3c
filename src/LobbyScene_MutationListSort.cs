/*
 * Holds an inspector-set sort key: Name, Pollution or Job.
 */
using UnityEngine;

public class LobbyScene_MutationListSort : MonoBehaviour
{
    public SortType m_eSortType;

    public enum SortType
    {
        Name,
        Pollution,
        Job,
    }
}
