/*
 * Shuffles a list in place: it copies the items, clears the list, then re-adds them by removing a
 * random element from the copy until it is empty.
 */
using System.Collections.Generic;
public static class MyExtension {
 
 public static void ShuffleList<T>(this List<T> list) {
   List<T> remaining = new List<T>(list);
   list.Clear();
   int rndIndex = 0;
   while (remaining.Count > 0) {
     rndIndex = UnityEngine.Random.Range(0, remaining.Count);
     list.Add(remaining[rndIndex]);
     remaining.RemoveAt(rndIndex);
   }
 }
}
