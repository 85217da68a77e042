/// <summary>
/// Plain item record: ID, type and location sit in ordinary fields, while Count goes through a
/// SafeInt made with 0 in the constructor, so its reads and writes pass via that object's Value.
/// </summary>
public class Item
{
    public Item()
    {
        m_nCount = new SafeInt(0);
    }
    public int UID 
    { 
        set { m_nUniqueID = value; } 
        get { return m_nUniqueID; } 
    }
    public EItemType EType 
    { 
        get { return m_EType; } 
        set { m_EType = value; } 
    }
    public int Location 
    { 
        get { return m_nLocation; } 
        set { m_nLocation  = value; } 
    }
    public int Count
    {
        get { return m_nCount.Value; } 
        set { m_nCount.Value = value; } 
    }

    int m_nUniqueID;
    EItemType m_EType;
    SafeInt m_nCount;
    int m_nLocation;
}
