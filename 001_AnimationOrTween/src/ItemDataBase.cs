/*
 * Asset holding the item template list that ItemMgr.LoadItemDatabase indexes.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemDataBase : ScriptableObject
{
    public List<TemplateData> m_Items;
}
