/*
 * Reorders this transform's children in the hierarchy by name, compared with string.CompareTo.
 */
using System.Collections.Generic;
using UnityEngine;

public class SortChildren : MonoBehaviour
{
    void SortChildrenAlphabetically()
    {
        List<Transform> sortedTransform = new List<Transform>();
        // get all childs
        for(int i = 0; i < transform.childCount; i++)
        {
            sortedTransform.Add(transform.GetChild(i));
        }
        sortedTransform.Sort((t1, t2) => t1.name.CompareTo(t2.name));
        
        // Children are copied into a list before any sibling index changes, so moving them cannot
        // disturb the GetChild loop.
        for(int i = 0; i < sortedTransform.Count; i++)
        {
            sortedTransform[i].SetSiblingIndex(i);
        }
    }
}
