/*
 * Asset that holds a list of bundle metadata entries of any subtype.
 */
using UnityEngine;
using System.Collections.Generic;
public class BundleMetaDatabase : ScriptableObject
{
    public List<BundleMetaData> m_BundleList;
}
