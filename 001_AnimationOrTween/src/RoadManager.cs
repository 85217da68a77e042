/*
 * Builds a road out of segments whose IDs come from XML configs. Awake loads the shared road
 * templates, and StartAGame then loads and caches the mission's generate config before it begins
 * with the Enter sequence. GenerateNewRoadInfo walks the current sequence, switching between Base,
 * Loop, Route and End states, and appends one RoadInfo per call. LoadNewRoad asks RoadCreater for
 * that segment's object and places it at the previous segment's next anchor. OnRoadLoaded,
 * subscribed to RoadCreater's completion event, marks the newest segment loaded, appends its path
 * nodes to the shared spline and drops the oldest segment once more than three exist. The Skip
 * methods move the generator from Loop, End or Route back to a Base sequence.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class RoadManager : MonoBehaviour
{
    #region TEST_CODE
    public event OnRoadPrepared RoadPreparedEvent;
    #endregion
    
    /// <summary>
    /// Created on the first Instance call through KernelManager and reused afterwards.
    /// </summary>
    static private RoadManager  s_Instance                  = null;

    private Transform           m_TransRoadRoot             = null;

    /// <summary>
    /// Set only at the end of a fully successful LoadRoadTemplateConfig; StartAGame refuses to run
    /// until then.
    /// </summary>
    private bool                m_bIsRoadTemplateConfigLoaded = false;
    
    /// <summary>
    /// Consumed by the next GenerateNewRoadInfo call made while the state is Base, which switches
    /// to the End sequence.
    /// </summary>
    private bool m_bIsNeedInsertEnd = false;

    /// <summary>
    /// Turned on when the End sequence begins; while on, each Base generation compares the
    /// travelled distance with the mission record.
    /// </summary>
    private bool m_bIsCheckMaxDistance = false;

    /// <summary>
    /// When set, the next Base generation appends a diamond segment instead of reading the
    /// sequence, without advancing the index.
    /// </summary>
    private bool m_bIsNeedInsertDiamond = false;
    
    // memory avoid alloc
    private Dictionary<string, List<string>>    m_RoadTemplates             = new Dictionary<string, List<string>>();
    private int m_iMissionID = 0;
    /// <summary>
    /// Keyed by mission ID and never cleared, so a later game of the same mission skips the file
    /// load.
    /// </summary>
    private Dictionary<int, GenerateConfig> m_RoadGenerateConfig = new Dictionary<int,GenerateConfig>();

    private RoadState m_eCurState = RoadState.Base;
    /// <summary>
    /// Key into the Loop and Route dictionaries, read by the Skip methods and by the Loop
    /// wrap-around.
    /// </summary>
    private string m_strCurRoadConfigName = string.Empty;
    /// <summary>
    /// Points into the cached config lists until a template expands, which GenerateNewRoadInfo
    /// does in a copy; a Loop goes back to its cached list when it wraps.
    /// </summary>
    private List<string>        m_CurRoadConfig         = null;
    /// <summary>
    /// Position of the next entry to read in m_CurRoadConfig; reset to 0 whenever the sequence
    /// changes.
    /// </summary>
    private int                 m_iNewRoadIndex         = 0;
    /// <summary>
    /// Accumulates each segment's middle-channel path nodes in load order; nodes are only removed
    /// by EndAGame.
    /// </summary>
    private Spline              m_spline                = new Spline();
    /// <summary>
    /// Segments in placement order, oldest at index 0. The last entry is the newest and may not
    /// have its object yet or may not be loaded.
    /// </summary>
    private List<RoadInfo>      m_Roads                 = new List<RoadInfo>();

    // temp alloc avoid
    List<string>                m_TempRoads             = new List<string>();

    /// <summary>
    /// Takes effect only when a segment is next generated in the Base state.
    /// </summary>
    public void InsertEndRoad()
    {
        m_bIsNeedInsertEnd = true;
    }
    public bool IsRoadTemplateConfigLoaded()
    {
        return m_bIsRoadTemplateConfigLoaded;
    }
    /// <summary>
    /// Returns false without starting anything if templates are not loaded. True means the game
    /// start has begun, not that the mission config is ready.
    /// </summary>
    public bool StartAGame(int iMissionID)
    {
        if (!m_bIsRoadTemplateConfigLoaded) 
        {
            Debug.LogError("Error - RoadManager::StartAGame");
            return false;
        }
        m_iMissionID = iMissionID;
        StartCoroutine(StartAGameCoroutine());
        return true;
    }

    public void EndAGame()
    {
        // Unsubscribed first so that a completion arriving after the reset is not applied to the
        // cleared list.
        RoadCreater.Instance().RoadLoadCompletedEvent -= OnRoadLoaded;
        // LoadNewRoads starts the coroutine by name, so this stops the loads still waiting.
        StopCoroutine ("LoadNewRoadsCoroutine");
        m_eCurState = RoadState.Base;
        m_strCurRoadConfigName = string.Empty;
        m_iNewRoadIndex = 0;
        m_CurRoadConfig = null;
        m_iMissionID = 0;
        // The cached generate configs and templates are kept, so only per-game state is reset
        // here.
        m_Roads.Clear();
        m_spline.Clear();

        m_bIsNeedInsertEnd = false;
        m_bIsCheckMaxDistance = false;
        m_bIsNeedInsertDiamond = false;
        if(m_TransRoadRoot != null)
        {
            // Destroying the root also destroys every segment object parented to it by
            // LoadNewRoad.
            UnityEngine.Object.Destroy(m_TransRoadRoot.gameObject);
            m_TransRoadRoot = null;
        }

        if (Road.s_DynamicRootNode != null)
        {
            UnityEngine.Object.Destroy(Road.s_DynamicRootNode);
        }
    }
    
    /// <summary>
    /// Leaves the current Loop for the Base sequence named in its Skip element, starting at that
    /// sequence's first entry. A target whose name does not contain "Base" is only logged.
    /// </summary>
    public void SkipLoopRoad()
    {
        if(m_eCurState != RoadState.Loop)
        {
            Debug.LogError("Error - SkipLoopRoad - m_eCurState = !" + m_eCurState);
            return;
        }

        GenerateConfig.LoopConfig curConfig = null;
        m_RoadGenerateConfig[m_iMissionID].LoopConfigs.TryGetValue(m_strCurRoadConfigName, out curConfig);
        if(curConfig.strSkip.Contains("Base"))
        {
            List<string> baseConfig = null;
            m_RoadGenerateConfig[m_iMissionID].BaseConfigs.TryGetValue(curConfig.strSkip, out baseConfig);
            if(baseConfig == null)
            {
                Debug.LogError("SkipLoopRoad - RoadGenerate.xml has not " + curConfig.strSkip + " node!");
                return;
            }

            m_eCurState = RoadState.Base;
            m_strCurRoadConfigName = curConfig.strSkip;
            m_CurRoadConfig = baseConfig;
            m_iNewRoadIndex = 0;
        }
        else
        {
            Debug.LogError("Loop road only can skip to base road!");
        }
    }
    
    /// <summary>
    /// Uses the End element's Continue value as the Base sequence to resume with.
    /// </summary>
    public void SkipEndRoad()
    {
        if(m_eCurState != RoadState.End)
        {
            Debug.LogError("Error - SkipEndRoad - m_eCurState = " + m_eCurState);
            return;
        }

        GenerateConfig.EndConfig curConfig = m_RoadGenerateConfig[m_iMissionID].End;
        string strKey = curConfig.strSkipContinue;
        if (strKey.Contains("Base"))
        {
            List<string> baseConfig = null;
            m_RoadGenerateConfig[m_iMissionID].BaseConfigs.TryGetValue(strKey, out baseConfig);
            if(baseConfig == null)
            {
                Debug.LogError("SkipEndRoad - RoadGenerate.xml has not " + strKey + " node!");
                return ;
            }
            m_eCurState = RoadState.Base;
            m_strCurRoadConfigName = strKey;
            m_CurRoadConfig = baseConfig;
            m_iNewRoadIndex = 0;
        }
        else
        {
            Debug.LogError("Continue road only can skip to base road!");
        }
    }

    /// <summary>
    /// The chosen channel selects which of the route's Left, Middle or Right targets to follow;
    /// that target must name a Base sequence.
    /// </summary>
    public void SkipRouteRoad(RoadChannel eChannel)
    {
        if(m_eCurState != RoadState.Route)
        {
            Debug.LogError("Error - SkipRouteRoad - m_eCurState = " + m_eCurState);
            return;
        }

        GenerateConfig.RouteConfig curConfig = null;
        m_RoadGenerateConfig[m_iMissionID].RouteConfigs.TryGetValue(m_strCurRoadConfigName, out curConfig);
        string strSkipChannel = string.Empty;
        switch(eChannel)
        {
            case RoadChannel.Left:   strSkipChannel = curConfig.strSkipLeft;   break;
            case RoadChannel.Middle: strSkipChannel = curConfig.strSkipMiddle; break;
            case RoadChannel.Right:  strSkipChannel = curConfig.strSkipRight;  break;
            default: 
                Debug.LogError("Error - SkipRouteRoad - eChannel = " + eChannel);
                return;
        }
        if(strSkipChannel.Contains("Base"))
        {
            List<string> baseConfig = null;
            m_RoadGenerateConfig[m_iMissionID].BaseConfigs.TryGetValue(strSkipChannel, out baseConfig);
            if(baseConfig == null)
            {
                Debug.LogError("SkipRouteRoad - RoadGenerate.xml has not " + strSkipChannel + " node!");
                return ;
            }
            m_eCurState = RoadState.Base;
            m_strCurRoadConfigName = strSkipChannel;
            m_CurRoadConfig = baseConfig;
            m_iNewRoadIndex = 0;
        }
        else
        {
            Debug.LogError("Route road only can skip to base road!");
        }
    }

    /// <summary>
    /// Each call starts its own coroutine, so several calls can be waiting at the same time.
    /// </summary>
    public void LoadNewRoads(uint nNewRoadsNumber)
    {
        StartCoroutine("LoadNewRoadsCoroutine", nNewRoadsNumber);
    }

    /// <summary>
    /// Only the oldest segment's object and entry are removed; its nodes stay in the spline.
    /// </summary>
    public void UnloadOldRoad()
    {
        if(m_Roads.Count <= 0)
        {
            Debug.LogError("Error occured when unload a old road!");
            return;
        }

        RoadCreater.Instance().DestroyRoad(m_Roads[0].RoadObj);
        m_Roads.RemoveAt(0);
    }

    public int GetRoadIDByIndex(int iRoadIndex)
    {
        if(iRoadIndex < 0 || iRoadIndex >= m_Roads.Count)
        {
            Debug.LogError("Error - GetRoadIDByIndex!");
            // Returns 0 for an index outside the list.
            return 0;
        }
        return m_Roads[iRoadIndex].RoadID;
    }

    public static RoadManager Instance()
    {
        if(s_Instance == null)
        {
            s_Instance = KernelManager.Instance().AddKernel<RoadManager>();
        }

        return s_Instance;
    }

    /// <summary>
    /// Reads the second-oldest segment; an entry "12*50" would give 0.5 here. Returns 0 when fewer
    /// than two segments exist.
    /// </summary>
    public float GetRoadSpeedupPercentageOfMasterStand()
    {
        if(m_Roads.Count < 2)
        {
            Debug.LogError("Error - GetRoadSpeedupPercentage!");
            return 0.0f;
        }
        return m_Roads[1].fSpeedupPercentage;
    }
    
    public Spline GetPathSpline()
    {
        return m_spline;
    }

    IEnumerator StartAGameCoroutine()
    {
        // Waits for the mission config, which is loaded from file only on the first game of that
        // mission.
        yield return StartCoroutine(LoadRoadGenerateConfig());

        m_strCurRoadConfigName = "Enter";
        m_CurRoadConfig = m_RoadGenerateConfig[m_iMissionID].EnterConfig;
        m_iNewRoadIndex = 0;
        m_eCurState = RoadState.Base;

        // A single root for every segment, so EndAGame can remove them all with one Destroy.
        GameObject roadRoot = new GameObject("Road");
        roadRoot.transform.localPosition = Vector3.zero;
        roadRoot.transform.localRotation = Quaternion.identity;
        roadRoot.transform.localScale    = Vector3.one;
        m_TransRoadRoot = roadRoot.transform;
        // Subscribed before any load is started, so the first segment's completion is received.
        RoadCreater.Instance().RoadLoadCompletedEvent += new OnRoadLoaded(OnRoadLoaded);
        // Starts with three segments; after that, OnRoadLoaded removes the oldest segment each
        // time the count goes above three.
        LoadNewRoads(3);
    }

    SplineNode[] GetRoadPathNodes(int iRoadIndex)
    {
        return GetRoadPathNodes(iRoadIndex, RoadChannel.Middle);
    }
    
    /// <summary>
    /// Returns null if the index is out of range, the segment has no object yet, or it lacks a Road
    /// component. Any channel other than Left or Right uses the middle nodes.
    /// </summary>
    SplineNode[] GetRoadPathNodes(int iRoadIndex, RoadChannel eChannel)
    {
        if(iRoadIndex < 0 || iRoadIndex >= m_Roads.Count)
        {
            Debug.LogError("Error - iRoadIndex is overflow - GetRoadPathNodes!");
            return null;
        }

        GameObject roadObj = m_Roads[iRoadIndex].RoadObj;
        if(roadObj == null)
        {
            Debug.LogError("Error - road of index[" + iRoadIndex + "] is not loaded - GetRoadPathNodes!");
            return null;
        }

        Road roadScript = roadObj.GetComponent<Road>();
        if(roadScript == null)
        {
            Debug.LogError("Error - road game object has not 'Road' script - GetRoadPathNodes!");
            return null;
        }

        switch(eChannel)
        {
            case RoadChannel.Left:  return roadScript.GetSplineNodesLeft();
            case RoadChannel.Right: return roadScript.GetSplineNodesRight();
            default:                return roadScript.GetSplineNodes();
        }
    }
    
    /// <summary>
    /// Before each new segment, polls every half second until the newest segment is loaded.
    /// LoadNewRoad needs the previous segment loaded to read its next anchor.
    /// </summary>
    IEnumerator LoadNewRoadsCoroutine(uint nNewRoadsNumber)
    {
        for(uint i = 0; i < nNewRoadsNumber; ++i)
        {
            while(m_Roads.Count > 0 && !m_Roads[m_Roads.Count - 1].IsRoadLoaded)
            {
                yield return new WaitForSeconds(0.5f);
            }
            LoadNewRoad();
        }
    }

    /// <summary>
    /// Generates the next RoadInfo, then creates its object. The list index is passed as the user
    /// parameter.
    /// </summary>
    void LoadNewRoad()
    {
        GenerateNewRoadInfo();

        // The list is unchanged when GenerateNewRoadInfo returns early, so its last segment has
        // its object already.
        if(m_Roads.Count <= 0 || m_Roads[m_Roads.Count - 1].RoadObj != null)
        {
            Debug.LogError("Error occured when load a new road!");
            return;
        }

        GameObject newRoadObj = RoadCreater.Instance().CreateRoad(m_Roads[m_Roads.Count - 1].RoadID, 
                                                                 Convert.ToString(m_Roads.Count - 1));
        newRoadObj.transform.parent = m_TransRoadRoot;
        // The first segment of a game sits at the world origin with no rotation.
        if(m_Roads.Count == 1)
        {
            newRoadObj.transform.position = Vector3.zero;
            newRoadObj.transform.rotation = Quaternion.identity;
        }
        else
        {
            // The object is discarded when the previous segment is not loaded, because its anchor
            // cannot be read yet.
            if(!m_Roads[m_Roads.Count - 2].IsRoadLoaded)
            {
                Debug.LogError("Error - The loaded roads count is zero!");
                UnityEngine.Object.Destroy(newRoadObj);
                return ; 
            }
            Road rd = m_Roads[m_Roads.Count - 2].RoadObj.GetComponent<Road>();
            if(rd == null)
            {
                Debug.LogError("Can't find 'Road' script on road game object!");
                UnityEngine.Object.Destroy(newRoadObj);
                return ;
            }

            // The state set here is the one in effect after GenerateNewRoadInfo, that is, the
            // state for the new segment.
            rd.RoadState = m_eCurState;
            newRoadObj.transform.position = rd.GetNextAnchorTransform().position;
            newRoadObj.transform.rotation = rd.GetNextAnchorTransform().rotation;
        }
        // OnRoadLoaded rejects any completion while this is still null.
        m_Roads[m_Roads.Count - 1].RoadObj = newRoadObj;
    }

    void OnRoadLoaded(int iRoadID, string strUserParam)
    {
        // Only the newest segment can complete. A completion for any other ID, or before its
        // object is assigned, is logged and ignored.
        if(m_Roads[m_Roads.Count - 1].RoadID != iRoadID || m_Roads[m_Roads.Count - 1].RoadObj == null)
        {
            Debug.LogError("User param occur a error when road loaded!");
            return;
        }
        m_Roads[m_Roads.Count - 1].IsRoadLoaded = true;
        // Nodes are appended in segment order, so the spline follows the road from the oldest
        // loaded segment onward.
        m_spline.AddNodes(GetRoadPathNodes(m_Roads.Count - 1));

        if(m_Roads.Count == 1)
        {
            #region TEST_CODE
            if (RoadPreparedEvent != null)
                RoadPreparedEvent(m_Roads[0].RoadObj.transform);
            #endregion
        }
        else if(m_Roads.Count > 3)
        {
            UnloadOldRoad();
        }
    }


    /// <summary>
    /// Reads RoadTemplate.xml from streaming assets. Each child of RECORDS/Template becomes a list:
    /// text "1,,2," gives ["1","2"]. A repeated element name makes Dictionary.Add throw, which ends
    /// the coroutine before the loaded flag is set.
    /// </summary>
    IEnumerator LoadRoadTemplateConfig()
    {
        String strFullPathName = Utility.GetStreamingAssetPath("RoadTemplate.xml");
        string strResult = string.Empty;
        WWW www = null;

        www = new WWW(strFullPathName);
        yield return www;
        if (www.error != null)
        {
            Debug.LogError("Load 'RoadTemplate.xml' failed!");
            yield break;
        }

        strResult = www.text;
        if (string.IsNullOrEmpty(strResult)) yield break;

        XmlDocument xmlDoc = new XmlDocument();
        // With no resolver, external DTDs and entities referenced by the file are not fetched.
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(strResult);

        XmlNode xmlRoot = xmlDoc.SelectSingleNode("RECORDS");
        if (xmlRoot == null)
        {
            Debug.LogError("RoadTemplate.xml has not 'RECORDS'!");
            yield break;
        }


        XmlNode xmlTemplate = xmlRoot.SelectSingleNode("Template");
        if (xmlTemplate == null)
        {
            Debug.LogError("RoadTemplate.xml has not 'Template'!");
            yield break;
        }


        XmlNodeList xmlTemplateChildNodes = xmlTemplate.ChildNodes;
        List<string> Roads = null;

        foreach (XmlNode node in xmlTemplateChildNodes)
        {
            Roads = new List<string>();

            String strRoads = node.InnerText;
            int nIndex = strRoads.IndexOf(",");
            while (nIndex != -1)
            { 
                String strTemp = strRoads.Substring(0, nIndex);
                if (!String.IsNullOrEmpty(strTemp)) Roads.Add(strTemp);

                strRoads = strRoads.Remove(0, nIndex + 1);
                nIndex = strRoads.IndexOf(",");
            }
            if (!String.IsNullOrEmpty(strRoads)) Roads.Add(strRoads);

            m_RoadTemplates.Add(node.Name, Roads);
        }

        m_bIsRoadTemplateConfigLoaded = true;
    }
    
    /// <summary>
    /// Returns at once if this mission is already cached; otherwise reads RoadGenerate followed by
    /// the mission ID, e.g. mission 3 reads RoadGenerate3.xml. The config is stored only after the
    /// whole parse succeeds, so an early exit caches nothing and the next game tries again.
    /// </summary>
    IEnumerator LoadRoadGenerateConfig()
    {
        if (m_RoadGenerateConfig.ContainsKey(m_iMissionID))
        {
            yield break;
        }
        String strFullPathName = Utility.GetStreamingAssetPath("RoadGenerate" + m_iMissionID + ".xml");
        string strResult = string.Empty;
        WWW www = null;

        www = new WWW(strFullPathName);
        yield return www;
        if (www.error != null)
        {
            Debug.LogError("Load 'RoadGenerate" + m_iMissionID + ".xml' failed!");
            yield break;
        }

        strResult = www.text;
        if (string.IsNullOrEmpty(strResult)) yield break;

        GenerateConfig config = new GenerateConfig();
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(strResult);

        XmlNode xmlRoot = xmlDoc.SelectSingleNode("RECORDS");
        if (xmlRoot == null)
        {
            Debug.LogError("RoadGenerate" + m_iMissionID + ".xml has not 'RECORDS'!");
            yield break;
        }

        // Enter
        XmlNode xmlEnter = xmlRoot.SelectSingleNode("Enter");
        if (xmlEnter == null)
        {
            Debug.LogError("RoadGenerate" + m_iMissionID + ".xml has not 'Enter'!");
            yield break;
        }
        
        String strRoads = xmlEnter.InnerText;
        int nIndex = strRoads.IndexOf(",");
        while (nIndex != -1)
        { 
            String strTemp = strRoads.Substring(0, nIndex);
            if (!String.IsNullOrEmpty(strTemp)) config.EnterConfig.Add(strTemp);

            strRoads = strRoads.Remove(0, nIndex + 1);
            nIndex = strRoads.IndexOf(",");
        }
        if (!String.IsNullOrEmpty(strRoads)) config.EnterConfig.Add(strRoads);

        // End
        XmlNode xmlEnd = xmlRoot.SelectSingleNode("End");
        if (xmlEnd == null)
        {
            Debug.LogError("RoadGenerate" + m_iMissionID + ".xml has not 'End'!");
            yield break;
        }
        // End holds three children: Continue names the Base sequence to resume, Diamond is a road
        // ID, and IDs is the End sequence.
        config.End.strSkipContinue = xmlEnd.SelectSingleNode("Continue").InnerText;
        config.End.iDiamondRoadID = Convert.ToInt32(xmlEnd.SelectSingleNode("Diamond").InnerText);
        
        strRoads = xmlEnd.SelectSingleNode("IDs").InnerText;
        nIndex = strRoads.IndexOf(",");
        while (nIndex != -1)
        { 
            String strTemp = strRoads.Substring(0, nIndex);
            if (!String.IsNullOrEmpty(strTemp)) config.End.IDs.Add(strTemp);

            strRoads = strRoads.Remove(0, nIndex + 1);
            nIndex = strRoads.IndexOf(",");
        }
        if (!String.IsNullOrEmpty(strRoads)) config.End.IDs.Add(strRoads);


        // Base
        XmlNode xmlBase = xmlRoot.SelectSingleNode("Base");
        if (xmlBase == null)
        {
            Debug.LogError("RoadGenerate" + m_iMissionID + ".xml has not 'Base'!");
            yield break;
        }

        XmlNodeList xmlBaseChildNodes = xmlBase.ChildNodes;
        // Each child of Base is a named sequence; entries such as "Route1" or "Base2" inside it
        // hand control to another sequence.
        foreach (XmlNode node in xmlBaseChildNodes)
        {
            List<string> Roads = new List<string>();

            strRoads = node.InnerText;
            int nIndexTemp = strRoads.IndexOf(",");
            while (nIndexTemp != -1)
            { 
                String strTemp = strRoads.Substring(0, nIndexTemp);
                if (!String.IsNullOrEmpty(strTemp)) Roads.Add(strTemp);

                strRoads = strRoads.Remove(0, nIndexTemp + 1);
                nIndexTemp = strRoads.IndexOf(",");
            }
            if (!String.IsNullOrEmpty(strRoads)) Roads.Add(strRoads);

            config.BaseConfigs.Add(node.Name, Roads);
        }

        // Loop
        XmlNode xmlLoop = xmlRoot.SelectSingleNode("Loop");
        if (xmlLoop != null)
        {
            XmlNodeList xmlLoopChildNodes = xmlLoop.ChildNodes;
            foreach (XmlNode node in xmlLoopChildNodes)
            {
                GenerateConfig.LoopConfig Loop = new GenerateConfig.LoopConfig();
                // Skip names the Base sequence that SkipLoopRoad moves to.
                Loop.strSkip = node.SelectSingleNode("Skip").InnerText;

                strRoads = node.SelectSingleNode("IDs").InnerText;
                nIndex = strRoads.IndexOf(",");
                while (nIndex != -1)
                { 
                    String strTemp = strRoads.Substring(0, nIndex);
                    if (!String.IsNullOrEmpty(strTemp)) Loop.IDs.Add(strTemp);

                    strRoads = strRoads.Remove(0, nIndex + 1);
                    nIndex = strRoads.IndexOf(",");
                }
                if (!String.IsNullOrEmpty(strRoads)) Loop.IDs.Add(strRoads);

                config.LoopConfigs.Add(node.Name, Loop);
            }
        }


        // Route
        XmlNode xmlRoute = xmlRoot.SelectSingleNode("Route");
        if (xmlRoute != null)
        {
            XmlNodeList xmlRouteChildNodes = xmlRoute.ChildNodes;
            foreach (XmlNode node in xmlRouteChildNodes)
            {
                GenerateConfig.RouteConfig Route = new GenerateConfig.RouteConfig();

                // Left, Middle and Right hold the targets of SkipRouteRoad for each channel.
                Route.strSkipLeft = node.SelectSingleNode("Left").InnerText;
                Route.strSkipMiddle = node.SelectSingleNode("Middle").InnerText;
                Route.strSkipRight = node.SelectSingleNode("Right").InnerText;

                strRoads = node.SelectSingleNode("IDs").InnerText;
                nIndex = strRoads.IndexOf(",");
                while (nIndex != -1)
                { 
                    string strTemp = strRoads.Substring(0, nIndex);
                    if (!String.IsNullOrEmpty(strTemp)) Route.IDs.Add(strTemp);

                    strRoads = strRoads.Remove(0, nIndex + 1);
                    nIndex = strRoads.IndexOf(",");
                }
                if (!String.IsNullOrEmpty(strRoads)) Route.IDs.Add(strRoads);

                config.RouteConfigs.Add(node.Name, Route);
            }
        }


        m_RoadGenerateConfig.Add(m_iMissionID, config);
	}
    
    /// <summary>
    /// Appends at most one RoadInfo per call. Every error path logs and returns without appending,
    /// and LoadNewRoad detects this. A sequence other than Loop does not wrap, so once its index
    /// passes the end, later calls fail here until a Skip or state switch replaces it.
    /// </summary>
    void GenerateNewRoadInfo()
    {
        if(m_CurRoadConfig == null || m_CurRoadConfig.Count <= 0 || m_iNewRoadIndex < 0 || m_iNewRoadIndex >= m_CurRoadConfig.Count)
        {
            Debug.LogError("Error - GenerateNewRoadInfo");
            return ;
        }
        // An entry whose name contains Route, Loop or Base is a control entry. It switches
        // sequence and index, and the new sequence's first entry is then generated in this same
        // call.
        string curString = m_CurRoadConfig[m_iNewRoadIndex];

        // The End request is checked before the diamond request, and both apply only from the Base
        // state.
        if(m_eCurState == RoadState.Base && m_bIsNeedInsertEnd)
        {
            GenerateConfig.EndConfig newConfig = m_RoadGenerateConfig[m_iMissionID].End;
            m_eCurState = RoadState.End;
            m_strCurRoadConfigName = "End";
            m_CurRoadConfig = newConfig.IDs;
            m_iNewRoadIndex = 0;
            m_bIsNeedInsertEnd = false;
            m_bIsCheckMaxDistance = true;
        }
        else if (m_eCurState == RoadState.Base && m_bIsNeedInsertDiamond)
        {
            RoadInfo diamondInfo = new RoadInfo();
            diamondInfo.RoadID = m_RoadGenerateConfig[m_iMissionID].End.iDiamondRoadID;

            m_Roads.Add(diamondInfo);

            m_bIsNeedInsertDiamond = false;
            // Returns without advancing the index, so the next call reads the same entry again.
            return;
        }
        else
        {
            // Matching uses Contains, not equality, and is tried in this order, so a name
            // containing both "Route" and "Loop" is treated as a route. Plain IDs leave the state
            // unchanged.
            if (curString.Contains("Route"))
            {
                if (!m_RoadGenerateConfig[m_iMissionID].RouteConfigs.ContainsKey(curString))
                {
                    Debug.LogError("GenerateNewRoadInfo - RoadGenerate.xml has not " + curString + " node!");
                    return ;
                }
                GenerateConfig.RouteConfig curConfig = m_RoadGenerateConfig[m_iMissionID].RouteConfigs[curString];
                m_eCurState = RoadState.Route;
                m_strCurRoadConfigName = curString;
                m_CurRoadConfig = curConfig.IDs;
                m_iNewRoadIndex = 0;
            }
            else if (curString.Contains("Loop"))
            {
                if (!m_RoadGenerateConfig[m_iMissionID].LoopConfigs.ContainsKey(curString))
                {
                    Debug.LogError("GenerateNewRoadInfo - RoadGenerate.xml has not " + curString + " node!");
                    return ;
                }
                GenerateConfig.LoopConfig curConfig = m_RoadGenerateConfig[m_iMissionID].LoopConfigs[curString];
                m_eCurState = RoadState.Loop;
                m_strCurRoadConfigName = curString;
                m_CurRoadConfig = curConfig.IDs;
                m_iNewRoadIndex = 0;
            }
            else if (curString.Contains("Base"))
            {
                if (!m_RoadGenerateConfig[m_iMissionID].BaseConfigs.ContainsKey(curString))
                {
                    Debug.LogError("GenerateNewRoadInfo - RoadGenerate.xml has not " + curString + " node!");
                    return ;
                }
                List<string> curConfig = m_RoadGenerateConfig[m_iMissionID].BaseConfigs[curString];
                m_eCurState = RoadState.Base;
                m_strCurRoadConfigName = curString;
                m_CurRoadConfig = curConfig;
                m_iNewRoadIndex = 0;
            }
        }

        if (m_bIsCheckMaxDistance && m_eCurState == RoadState.Base)
        {
            // Once the End sequence has started, the first Base generation with the distance
            // beyond 110% of the mission record schedules a diamond. With a record of 1000, the
            // distance must exceed 1100.
            MissionRecords.Record miss = Master.Instance().GetPerpetualQuality().missionRecords.GetMissionRecord(m_iMissionID);
            if (Master.Instance().CurDistance > miss.iDistance * 1.1f)
            {
                m_bIsCheckMaxDistance = false;
                m_bIsNeedInsertDiamond = true;
            }
        }

        // An entry may list alternatives separated by "/", and one is chosen uniformly. "5/7/9"
        // yields one of three. Only a trailing empty piece is dropped, so "5//7" keeps an empty
        // middle choice.
        curString = m_CurRoadConfig[m_iNewRoadIndex];
        m_TempRoads.Clear();
        int nIndex = curString.IndexOf("/");
        while (nIndex != -1)
        {
            m_TempRoads.Add(curString.Substring(0, nIndex));
            curString = curString.Remove(0, nIndex + 1);
            nIndex = curString.IndexOf("/");
        }
        if (!String.IsNullOrEmpty(curString)) m_TempRoads.Add(curString);


        int iRandomIndex = UnityEngine.Random.Range(0, m_TempRoads.Count);
        curString = m_TempRoads[iRandomIndex];
        if (curString.Contains("Temp"))
        {
            if (!m_RoadTemplates.ContainsKey(curString))
            {
                Debug.LogError("RoadTemplate.xml has not '" + curString + "' key!");
                return;
            }
            List<string> templateConfig = m_RoadTemplates[curString];

            // The template entry is replaced by its full list in this game's copy of the sequence,
            // so following calls walk through the template elements in order and the cached
            // entry keeps its alternatives.
            m_CurRoadConfig = new List<string>(m_CurRoadConfig);
            m_CurRoadConfig.RemoveAt(m_iNewRoadIndex);
            m_CurRoadConfig.InsertRange(m_iNewRoadIndex, templateConfig);
            
            // This first expanded element is used as it stands, without "/" splitting or template
            // lookup; later calls do apply both to the following elements.
            curString = m_CurRoadConfig[m_iNewRoadIndex];
        }
        else if (curString.Contains("Rand"))
        {
            // A "Rand" template picks one element for this segment only and leaves the sequence
            // unchanged.
            if (!m_RoadTemplates.ContainsKey(curString))
            {
                Debug.LogError("RoadTemplate.xml has not '" + curString + "' key!");
                return ;
            }
            List<string> templateConfig = m_RoadTemplates[curString];
            iRandomIndex = UnityEngine.Random.Range(0, templateConfig.Count);
            curString = templateConfig[iRandomIndex];
        }

        RoadInfo info = new RoadInfo();
        // An optional suffix "*N" is a speedup percentage. "12%3*25" gives 0.25, leaves "12%3",
        // and the split below then gives RoadID 12 and ItemID 3. The invariant culture makes "7.5"
        // parse the same on every locale.
        int nIndexTemp = curString.LastIndexOf("*");
        if (nIndexTemp != -1)
        {
            info.fSpeedupPercentage = Convert.ToSingle(curString.Substring(nIndexTemp + 1), System.Globalization.CultureInfo.InvariantCulture) / 100.0f;
            curString = curString.Substring(0, nIndexTemp);
        }

        nIndexTemp = curString.IndexOf("%");
        if (nIndexTemp == -1)
        {
            info.RoadID = Convert.ToInt32(curString);
            info.ItemID = 0;
        }
        else if (nIndexTemp > 0)
        {
            info.RoadID = Convert.ToInt32(curString.Substring(0, nIndexTemp));
            info.ItemID = Convert.ToInt32(curString.Substring(nIndexTemp + 1));
        }
        else
        {
            Debug.LogError("Error - '%' in 'RoadGenerate.xml' has a error");
        }

        m_Roads.Add(info);

        m_iNewRoadIndex++;

        if(m_eCurState == RoadState.Loop)
        {
            // A Loop wraps to its start, and reloading the cached list discards any template
            // expansion made during the previous pass.
            if(m_iNewRoadIndex >= m_CurRoadConfig.Count)
            {
                m_iNewRoadIndex = 0;
                m_CurRoadConfig = m_RoadGenerateConfig[m_iMissionID].LoopConfigs[m_strCurRoadConfigName].IDs;
            }
        }
    }
    
    /// <summary>
    /// Templates start loading as soon as the component exists; StartAGame checks the flag this
    /// sets.
    /// </summary>
    private void Awake()
    {
        StartCoroutine(LoadRoadTemplateConfig());
    }
    
    /// <summary>
    /// Parsed contents of one mission's generate file. Sequence lists hold raw entry strings,
    /// resolved one at a time by GenerateNewRoadInfo.
    /// </summary>
    private class GenerateConfig
    {
        public List<string>                             EnterConfig     = new List<string>();
        public Dictionary<string, List<string>>         BaseConfigs     = new Dictionary<string, List<string>>();
        public Dictionary<string, LoopConfig>           LoopConfigs     = new Dictionary<string, LoopConfig>();
        public Dictionary<string, RouteConfig>          RouteConfigs    = new Dictionary<string, RouteConfig>();
        public EndConfig                                End             = new EndConfig();

        /// <summary>
        /// IDs repeat until SkipLoopRoad moves to the Base sequence named by strSkip.
        /// </summary>
        public class LoopConfig
        {
            public List<string> IDs        = new List<string>();
            public string       strSkip    = string.Empty;
        }
        
        public class RouteConfig
        {
            public List<string> IDs            = new List<string>();
            public string       strSkipLeft    = string.Empty;
            public string       strSkipMiddle  = string.Empty;
            public string       strSkipRight   = string.Empty;
        }

        /// <summary>
        /// iDiamondRoadID is the segment inserted after the distance check. IDs is the End
        /// sequence, and strSkipContinue is the Base sequence SkipEndRoad resumes.
        /// </summary>
        public class EndConfig
        {
            public int          iDiamondRoadID;
            public List<string> IDs                 = new List<string>();
            public string       strSkipContinue     = string.Empty;
        }
    }
    /// <summary>
    /// One road segment. RoadObj stays null until LoadNewRoad creates it, IsRoadLoaded becomes true
    /// in OnRoadLoaded, and ItemID is 0 when the entry has no "%".
    /// </summary>
    private class RoadInfo
    {
        public int       RoadID;
        public int       ItemID;
        public GameObject       RoadObj;
        public float            fSpeedupPercentage;
        public bool             IsRoadLoaded;
    }
}
