using UnityEngine;
using System.Collections.Generic;

public static class ListExtention
{
    /// <summary>
    /// Puts the list's items in a random order (Fisher-Yates, on Unity's Random).
    /// </summary>
    public static void Shuffle<T>(this List<T> list)
    {
        for (int i = list.Count - 1; i > 0; --i)
        {
            int j = Random.Range(0, i + 1);
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }
}
