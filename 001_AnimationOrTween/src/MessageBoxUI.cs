/*
 * Drives a dialog with OK, Cancel and Close buttons. Each click raises ButtonOnClickEvent and then
 * HandleMethod with OK or CANCEL, and Close and Cancel report the same result. SetMessageBox sets
 * the text, the one- or two-button layout and an optional auto-close timer that Update counts
 * down.
 */
using UnityEngine;
public class MessageBoxUI : MonoBehaviour
{
    public event DialogButtonOnClickEventHandler ButtonOnClickEvent;   //Dialog按钮点击事件

    //只是为新手引导做一个特殊的处理
    public event DialogButtonOnClickEventHandler HandleMethod;   //Dialog按钮点击事件

    UILabel messageText;                //Dialog信息文字
    UIButton m_Ok;                  //OK按钮
    UIButton m_No;                  //No按钮
    UIButton m_Close;                   //Close按钮

    UISprite m_okSprite;

    float m_closeTime;                //关闭的时间
    float m_timePass;                 //已经存在的时间

    void Awake()
    {
        Utility.InitComponent<UILabel>("Camera/Panel/Label", transform, ref messageText);
        Utility.InitComponent<UIButton>("Camera/Panel/OkButton", transform, ref m_Ok);
        Utility.InitComponent<UIButton>("Camera/Panel/CloseButton", transform, ref m_Close);
        Utility.InitComponent<UIButton>("Camera/Panel/CancelButton", transform, ref m_No);

        Utility.InitComponent<UISprite>("Camera/Panel/OkButton", transform, ref m_okSprite);

        // Listeners are attached once here, so every later click on this dialog is reported
        // through the two events.
        UIEventListener.Get(m_Ok.gameObject).onClick += OnButtonOk;
        UIEventListener.Get(m_No.gameObject).onClick += OnButtonCancel;
        UIEventListener.Get(m_Close.gameObject).onClick += OnButtonClose;
    }

    //设置关闭的时间
    public void SetMessageBox(MessageBoxType type, string mes, float time)
    {
        // A time of 0 turns off the auto-close countdown in Update.
        m_closeTime = time;

        if (messageText)
        {
            messageText.text = mes;
        }

        switch (type)
        {
            // One-button mode hides Cancel and moves OK; two-button mode keeps the layout as
            // built.
            case MessageBoxType.MESSAGE_BOX_ONE:
                SetOneButton();
                break;
            case MessageBoxType.MESSAGE_BOX_TWO:
                break;
            default:
                break;
        }

    }

    void SetOneButton()
    {
        if (m_okSprite != null)
        {
            // Shifts the OK button's left and right anchor offsets for the single-button layout.
            m_okSprite.leftAnchor.absolute = 180;
            m_okSprite.rightAnchor.absolute = 90;
        }

        if (m_No != null)
        {
            m_No.gameObject.SetActive(false);
        }
    }

    void OnButtonOk(GameObject obj)
    {
        if (ButtonOnClickEvent != null)
        {
            ButtonOnClickEvent(DialogResult.OK, this.gameObject);
        }

        if (HandleMethod != null)
        {
            HandleMethod(DialogResult.OK, this.gameObject);
        }
    }

    void OnButtonClose(GameObject obj)
    {
        if (ButtonOnClickEvent != null)
        {
            ButtonOnClickEvent(DialogResult.CANCEL, this.gameObject);
        }

        if (HandleMethod != null)
        {
            HandleMethod(DialogResult.CANCEL, this.gameObject);
        }
    }

    void OnButtonCancel(GameObject obj)
    {
        if (ButtonOnClickEvent != null)
        {
            ButtonOnClickEvent(DialogResult.CANCEL, this.gameObject);
        }

        if (HandleMethod != null)
        {
            HandleMethod(DialogResult.CANCEL, this.gameObject);
        }
    }

    void Update()
    {
        //如果时间不是0。开始一段倒计时
        if (m_closeTime != 0)
        {
            // deltaTime is scaled, so the countdown does not advance while timeScale is 0.
            m_timePass += Time.deltaTime;
            if (m_timePass >= m_closeTime)
            {
                // A timeout reports CANCEL only through ButtonOnClickEvent, not through
                // HandleMethod.
                if (ButtonOnClickEvent != null)
                {
                    ButtonOnClickEvent(DialogResult.CANCEL, this.gameObject);
                }
                //归零过程
                m_timePass = 0;
                // Zeroing m_closeTime makes the timeout fire once: with a time of 3 it fires after
                // 3 seconds of scaled time and then stops.
                m_closeTime = 0;
            }
        }
    }
}
