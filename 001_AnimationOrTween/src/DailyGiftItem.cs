/*
 * Drives one entry in a daily gift list. Awake finds the child sprites and labels by name and
 * takes the alpha and scale tweens from the icon. SetDailyGiftItem shows the received mark, the
 * current-day mark, and either the pet's name or the item's count and icon. SetAlreadyGet only
 * plays the icon tweens.
 */
using UnityEngine;

public class DailyGiftItem : MonoBehaviour 
{
    UISprite alreadyGetUISprite;
    UISprite iconUISprite;
    GameObject currentIcon;
    UILabel numTextLable;
    UILabel petNameTextLable;
    TweenAlpha tweenAlpha;
	TweenScale tweenScale;
    void Awake() {    
        Utility.InitComponent<UISprite>("AlreadyGet", transform, ref alreadyGetUISprite);
        Utility.InitComponent<UISprite>("Icon", transform, ref iconUISprite);
        Utility.InitGameObject("Current", transform, ref currentIcon);
        Utility.InitComponent<UILabel>("NumText", transform, ref numTextLable);
        Utility.InitComponent<UILabel>("NameText", transform, ref petNameTextLable);
        // A missing control is only logged, and Awake carries on.
        if (alreadyGetUISprite == null || iconUISprite == null || currentIcon == null || numTextLable == null) 
        {
            Debug.Log("DailyGiftItem 包含有未识别的控件!");
        }
        tweenAlpha = iconUISprite.gameObject.GetComponent<TweenAlpha>();
		tweenScale = iconUISprite.gameObject.GetComponent<TweenScale>();
	}
	/// <summary>
	/// 設置當前數據的動畫效果
	/// </summary>
	public void SetAlreadyGet(bool geted, bool isCurrentDay)
	{
		if (tweenAlpha != null)
		{
			tweenAlpha.PlayForward();
		}
		if (tweenScale != null)
		{
			tweenScale.PlayForward();
		}
	}
    /// <summary>
    /// 設置當前物體的數據
    /// </summary>
	public void SetDailyGiftItem(GiftData giftData, bool geted, bool isCurrentDay)
    {
        alreadyGetUISprite.gameObject.SetActive(geted);
        currentIcon.SetActive(isCurrentDay);
        // Pet gifts show the name and take the sprite from PetAtlasName. Item gifts show a count,
        // so 3 becomes "X3".
        if (giftData.IsPetData)
        {
            numTextLable.gameObject.SetActive(false);
            petNameTextLable.gameObject.SetActive(true);
            iconUISprite.spriteName = giftData.PetAtlasName;
            petNameTextLable.text = giftData.PetName;
        }
        else
        {
            numTextLable.gameObject.SetActive(true);
            petNameTextLable.gameObject.SetActive(false);
            TemplateData tempData = ItemMgr.Instance().GetItemTemplateData(giftData.DataBaseID);
            numTextLable.text = string.Format("X{0}", giftData.Count);
            if (tempData != null)
            {
                iconUISprite.spriteName = tempData.m_strImgID;
            }
            else
            {
                // If no template is found, the icon keeps its previous sprite and the gift index
                // and database ID are logged.
                Debug.Log(string.Format("索引为：【{0}】的配置错误，不存在数据类型为：【{1}】的数据！", giftData.Index, giftData.DataBaseID));
            }
        }
    }
}
