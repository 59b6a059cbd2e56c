using System.Collections.Generic;

// Weighted random choice: each item is picked with a chance proportional to its weight.
public static class Probability {
  // null (default) when no item has a weight above zero
  public static T itemWithProbabilityAndClass<T>(Dictionary<T, int> items) {
    int total = 0;
    foreach (var pair in items) {
      if (pair.Value > 0) {
        total += pair.Value;
      }
    }
    if (total <= 0) {
      return default(T);
    }
    int roll = UnityEngine.Random.Range(0, total);
    foreach (var pair in items) {
      if (pair.Value > 0) {
        if (roll < pair.Value) {
          return pair.Key;
        }
        roll -= pair.Value;
      }
    }
    return default(T);
  }
}
