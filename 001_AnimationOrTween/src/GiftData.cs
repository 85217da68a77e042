using UnityEngine;
/// <summary>
/// Gift Data
/// Data to be used during the gift generation
/// </summary>
[System.Serializable]
public class GiftData
{
    // Data Base Id
    [SerializeField]
    public int DataBaseID = 0;
    // Item Count
    [SerializeField]
    public int Count = 0;
    // Flag to recognize if gift is a pet or not
    [SerializeField]
    public bool IsPetData = false;
    // Index
    [SerializeField]
    public int Index = 1;
    // Atlas
    [SerializeField]
    public string PetAtlasName = string.Empty;
    // Pet Name
    [SerializeField]
    public string PetName = string.Empty;
}
