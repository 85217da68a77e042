/*
 * Presents a newly obtained pet egg. Init takes the pending egg data from PetManager, puts the pet
 * name into a localized template and loads the egg model. The model is parented to a start anchor
 * that iTween moves to the target anchor. The check button stays hidden until that move completes
 * or the load fails; pressing it raises CheckPetBtnPressed with OK, destroys the panel and reports
 * leaving the page that Start reported entering.
 */
using UnityEngine;
using System.Collections;

public class PetCollectionReportUI : MonoBehaviour {
    public UILabel m_name;
    public UIButton m_checkPetBtn;
    public Transform m_PetPos;
    public Transform m_PetStartPos;

    public event DialogButtonOnClickEventHandler CheckPetBtnPressed = null;
    StatisticManager m_StatisticManager;

    void Start () 
    {
        if (m_name == null || m_checkPetBtn == null || m_PetPos == null || m_PetStartPos == null)
        {
            Debug.LogError("PetCollectionReportUI item null");
            return;
        }
        UIEventListener.Get(m_checkPetBtn.gameObject).onClick += OnCheckPetBtn;
        m_StatisticManager = StatisticManager.Instance();
        if (m_StatisticManager != null)
        {
            m_StatisticManager.ReportEvent_EnterPage(EStatPage.PetEggGet);
        }

    }

    /// <summary>
    /// Consumes PetManager.mGetEggData and clears it afterwards, so the data must be set again
    /// before each call. String id 10 takes the pet name as {0}.
    /// </summary>
    public void Init()
    {
        if (m_name == null || m_checkPetBtn == null || m_PetPos == null || m_PetStartPos == null)
        {
            Debug.LogError("PetCollectionReportUI item null");
            return;
        }

        PetData pet = PetManager.Instance().mGetEggData;
        string stringv = StringManager.Instance().GetStringData(10);      
        m_name.text = string.Format(stringv, pet.m_strName);

        StartCoroutine(CreatePetMode(pet.m_strEggModel, m_PetStartPos, m_PetPos));
        m_checkPetBtn.gameObject.SetActive(false);

        PetManager.Instance().mGetEggData = null;
    }

    /// <summary>
    /// Listeners run before the destroy and receive this panel's object. The exit statistic is sent
    /// only through this button.
    /// </summary>
    void OnCheckPetBtn(GameObject obj)
    {
        if(CheckPetBtnPressed != null)
        {
            CheckPetBtnPressed(DialogResult.OK, this.gameObject);
        }
        Destroy(this.gameObject);

        if (m_StatisticManager != null)
        {
            m_StatisticManager.ReportEvent_ExitPage(EStatPage.PetEggGet);
        }
    }

    IEnumerator CreatePetMode(string model, Transform petStartPos, Transform petPos)
    {
        // The asynchronous load is awaited before GetGameObj fetches the instance by the same
        // model key.
        yield return StartCoroutine(LoadAssetManager.Instance().LoadAssetAync(model));
        GameObject egg = LoadAssetManager.Instance().GetGameObj(model);
        if (egg != null && petPos != null && petStartPos != null)
        {
            egg.transform.parent = petStartPos;
            egg.transform.localPosition = Vector3.zero;
            egg.transform.localRotation = Quaternion.identity;

            // The anchor itself is tweened, so the egg, at zero local offset, moves with it over
            // one second. onMoveComplete on this object then shows the button.
            iTween.MoveTo(petStartPos.gameObject, iTween.Hash("position", petPos.position, "time", 1.0,
                    "easetype", iTween.EaseType.easeOutElastic, "oncompletetarget", this.gameObject, "oncomplete", "onMoveComplete"));
        }
        else
        {
            Debug.LogError("egg" + model + " or petPos null!");
            m_checkPetBtn.gameObject.SetActive(true);
        }
    }

    void onMoveComplete()
    {
        m_checkPetBtn.gameObject.SetActive(true);
    }
}
