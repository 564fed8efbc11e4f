/*
 * Manages a fixed row of hero slots built from this object's children. Awake creates one entry per
 * child and looks up HeroItem01, HeroItem02 and so on, caching each slot's pick rate label and its
 * face and grade sprites. SetData fills and shows one slot and SetHide hides one, both indexing
 * straight into that array.
 */
using UnityEngine;

public class UIHeroItemList : MonoBehaviour
{
    class SHeroInfo
    {
        public GameObject   GmRoot;
        public UILabel      LbPickPer;
        public UISprite     SpHeroFace;
        public UISprite     SpHeroGrade; 
    }

    SHeroInfo[] HeroInfoList;
    /// <summary>
    /// Equals the child count at Awake, so valid indexes for SetData and SetHide run from 0 to
    /// ElemCount minus 1.
    /// </summary>
    public int ElemCount
    {
        get { return HeroInfoList.Length; }
    }


    private void Awake()
    {
        HeroInfoList = new SHeroInfo[transform.childCount];

        for( int nHeroIndex = 0; nHeroIndex < HeroInfoList.Length; ++nHeroIndex )
        {
            HeroInfoList[nHeroIndex] = new SHeroInfo();
            // Names are 1-based with two digits: index 0 looks up HeroItem01 and index 9 looks up
            // HeroItem10, so every child must follow this naming.
            HeroInfoList[nHeroIndex].GmRoot = transform.FindChild(string.Format("HeroItem{0:D2}", nHeroIndex+1)).gameObject;

            if( null != HeroInfoList[nHeroIndex].GmRoot )
            {
                HeroInfoList[nHeroIndex].LbPickPer      = HeroInfoList[nHeroIndex].GmRoot.transform.FindChild("LB_PickPer").GetComponent<UILabel>();
                HeroInfoList[nHeroIndex].SpHeroFace     = HeroInfoList[nHeroIndex].GmRoot.transform.FindChild("SP_HeroItem").GetComponent<UISprite>();
                HeroInfoList[nHeroIndex].SpHeroGrade    = HeroInfoList[nHeroIndex].GmRoot.transform.FindChild("SP_HeroItemGrade").GetComponent<UISprite>();
            }
        }
    }

    public void SetData(int InIndex, ResCreature rcInfo, int InPickPer)
    {
        // The slot is reactivated here because SetHide may have hidden it earlier.
        HeroInfoList[InIndex].GmRoot.SetActive(true);

        HeroInfoList[InIndex].SpHeroGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby(rcInfo.Grade);
        HeroInfoList[InIndex].SpHeroFace.spriteName = rcInfo.IconName;

        Utility.Game.stringBuilder.Length = 0;
        // The pick rate is written as a whole number followed by a percent sign, so 37 becomes
        // 37%.
        Utility.Game.stringBuilder.AppendFormat("{0}%", InPickPer);
        HeroInfoList[InIndex].LbPickPer.text = Utility.Game.stringBuilder.ToString();

        Utility.Game.stringBuilder.Length = 0;
    }

    public void SetHide(int InIndex)
    {
        HeroInfoList[InIndex].GmRoot.SetActive(false);
    }
}
