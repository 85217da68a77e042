/*
 * ScriptableObject asset whose only data is a serialized list of PetData.
 */
using UnityEngine;
using System.Collections.Generic;

public class PetDataBase : ScriptableObject 
{
    public List<PetData> m_PetDataList;
  
}
