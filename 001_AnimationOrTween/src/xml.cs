/*
 * Holds two independent MonoBehaviours. DLogView is an on-screen log panel that puts each new
 * message above the older ones and is shown, hidden or cleared by buttons. HardXML is a key/value
 * store kept as a two-level XML tree under a RECORDS root in StreamingAssets. Until its Load
 * coroutine finishes, GetValue returns the default and SetValue changes nothing.
 */
using System.Collections;
using UnityEngine;

using System;
using System.Xml;
using System.IO;

/// <summary>
/// Debug log View
/// </summary>
///

public class  DLogView: MonoBehaviour {
    private static readonly bool s_IsDebugOn = true;

    private static object s_LockObj = new object();    
    private static string windowText = string.Empty;
    private static GameObject s_gameObj = null;

    /// <summary>
    /// On first use, creates a persistent "DLogView" object carrying this component, then puts the
    /// new message above older ones; the prepend runs under s_LockObj.
    /// </summary>
    public static void Log(string newString)
    {
        if (s_IsDebugOn)
        {
            if (s_gameObj == null)
            {
                s_gameObj = new GameObject("DLogView");
                s_gameObj.AddComponent<DLogView>();
                DontDestroyOnLoad(s_gameObj);
            }

            lock (s_LockObj)
            {
                windowText = newString + "\n" + windowText;
            }
        }
    }
    
    private GUIStyle debugBoxStyle;
    private float windowPosition;
    /// <summary>
    /// 1 when the panel is shown at leftSide, 2 when it is parked off-screen at -debugWidth.
    /// </summary>
    private int positionCheck = 2;
    private Vector2 scrollViewVector = Vector2.zero;
    private readonly float debugWidth = 550;
    private readonly float leftSide = 80;
	
	void  Start()
	{
        debugBoxStyle = new GUIStyle();
		debugBoxStyle.alignment = TextAnchor.UpperLeft;
		debugBoxStyle.normal.textColor = Color.red;
		// Starts hidden: the panel's x is -550, fully left of the screen.
		windowPosition = -this.debugWidth;
	}
	
	void  OnGUI()
	{
        GUI.depth = 100;

		GUI.BeginGroup (new Rect (this.windowPosition, 60f, this.debugWidth, 300f));
		// The content area is a fixed 2000 units high, scrolled inside a 300-high window.
		this.scrollViewVector = GUI.BeginScrollView (new Rect (0f, 0f, this.debugWidth, 300f), this.scrollViewVector, new Rect (0f, 0f, this.debugWidth-20f, 2000f));
		GUI.Box (new Rect (0f, 0f, this.debugWidth-20f, 2000f), windowText,this.debugBoxStyle);
		GUI.EndScrollView ();
		GUI.EndGroup ();

		if (GUI.Button (new Rect (leftSide, 0, 100f, 60f), "View"))
        {
			if (this.positionCheck == 1)
            {
				this.windowPosition =  -this.debugWidth;
				this.positionCheck = 2;
			}
            else
            {
				this.windowPosition = this.leftSide;
				this.positionCheck = 1;
			}
		}
		
        if (GUI.Button(new Rect(leftSide + 110f, 0, 100f, 60f), "Clear"))
        {
            windowText = string.Empty;
		}
	}
}

public class HardXML : MonoBehaviour {

    public string m_strXmlFileName = string.Empty;
    public string m_strFullPathName = string.Empty;

    public XmlDocument m_xmlDoc = new XmlDocument();
    public XmlNode m_xmlRoot;
    /// <summary>
    /// Looks up root/app/key and returns its text, or def when the root, the app element or the key
    /// element is missing.
    /// </summary>
    public string GetValue(string app, string key, string def)
    {
        if (m_xmlRoot == null)
        {
            return def;
        }

        XmlNode appChild = m_xmlRoot.SelectSingleNode(app);
        if (appChild == null) return def;

        appChild = appChild.SelectSingleNode(key);
        if (appChild == null) return def;

        return appChild.InnerText;
    }

    /// <summary>
    /// Typed overloads format the default as text and parse the result with Convert, which uses the
    /// current culture; text that cannot be parsed throws, e.g. "abc" for an int.
    /// </summary>
    public int GetValue(string app, string key, int def)
    {
        return Convert.ToInt32(GetValue(app, key,Convert.ToString(def)));
    }

    public float GetValue(string app, string key, float def)
    {
        return Convert.ToSingle(GetValue(app, key, Convert.ToString(def)));
    }

    public bool GetValue(string app, string key, bool def)
    {
        return Convert.ToBoolean(GetValue(app, key, Convert.ToString(def)));
    }

    /// <summary>
    /// Creates the app and key elements when absent and sets the key's text; changes stay in memory
    /// until SaveXML.
    /// </summary>
    public void SetValue(string app, string key, string def)
    {
        if (m_xmlRoot == null)
        {
            return;
        }

        XmlNode appChild = m_xmlRoot.SelectSingleNode(app);
        if (appChild == null)
        {
            appChild = m_xmlDoc.CreateElement(app);
            appChild.InnerText = string.Empty;
            m_xmlRoot.AppendChild(appChild);
        }

        XmlNode keyChild = appChild.SelectSingleNode(key);
        if (keyChild == null)
        {
            keyChild = m_xmlDoc.CreateElement(key);
            keyChild.InnerText = def;
            appChild.AppendChild(keyChild);
        }
        else
        {
            keyChild.InnerText = def;
        }
    }

    public void SetValue(string app, string key, int def)
    {
        SetValue(app, key, Convert.ToString(def));
    }

    public void SetValue(string app, string key, float def)
    {
        SetValue(app, key, Convert.ToString(def));
    }

    public void SetValue(string app, string key, bool def)
    {
        SetValue(app, key, Convert.ToString(def));
    }

    // 载入XML
    public void LoadXML(string strXmlFileName)
    {
        m_strXmlFileName = strXmlFileName;
        StartCoroutine(Load());
    }

    // 保存XML
    public void SaveXML()
    {
        // Writes to the path set by Load; before Load has run the path is empty.
        m_xmlDoc.Save(m_strFullPathName);
    }

    IEnumerator Load()
    {
        // http://unity3d.com/support/documentation/Manual/StreamingAssets.html
        m_strFullPathName = Path.Combine(Application.streamingAssetsPath, m_strXmlFileName);

        bool bIsFileExist = m_strFullPathName.Contains("://") || File.Exists(m_strFullPathName);

        // 存在则读入目录
        if (bIsFileExist)
        {
            string strResult = string.Empty;

            if (m_strFullPathName.Contains("://"))
            {
                WWW www = new WWW(m_strFullPathName);

                yield return www;

                strResult = www.text;
            }
            else
            {
                strResult = File.ReadAllText(m_strFullPathName);
            }

            // With no resolver, external resources referenced by the document are not fetched
            // during parsing.
            m_xmlDoc.XmlResolver = null;
            m_xmlDoc.LoadXml(strResult);

            // Null if the file has no RECORDS element, which leaves reads returning defaults and
            // writes ignored.
            m_xmlRoot = m_xmlDoc.SelectSingleNode("RECORDS");
        }
        else  // 无则初始化
        {
            // With no file, starts an empty RECORDS document that SaveXML can later write out.
            m_xmlRoot = m_xmlDoc.CreateElement("RECORDS");
            m_xmlRoot.InnerText = string.Empty;
            m_xmlDoc.AppendChild(m_xmlRoot);
        }
    }
}
