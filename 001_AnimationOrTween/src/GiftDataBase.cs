using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Class to hold up all Gift Data
/// </summary>
public class GiftDataBase : ScriptableObject
{
    // Day 1
    public List<GiftData> Daily1GiftList;
    // Day 2
    public List<GiftData> Daily2GiftList;
    // Day 3
    public List<GiftData> Daily3GiftList;
    // Day 4
    public List<GiftData> Daily4GiftList;
    // Day 5
    public List<GiftData> Daily5GiftList;
    // Day 6
    public List<GiftData> Daily6GiftList;
    // Day 7
    public List<GiftData> Daily7GiftList;
}
