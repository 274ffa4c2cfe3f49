/*
 * Moves the banner ad object to the bottom frame's BannerAdPosition child and displays it. This
 * happens only when the loaded scene index is 3 or more and both objects are found by name.
 */
using UnityEngine;

public class ShowBannerAd : Action
{
    protected override void BeginAction()
    {
        Debug.Log("TRYING TO DISPLAY BANNER");
        if (Application.loadedLevel >= 3)
        {
            GameObject frameBottom = GameObject.Find("FrameBottom");
            GameObject bannerObj = GameObject.Find("BannerAd(Clone)");
            if (frameBottom && bannerObj)
            {
                Debug.Log("DISPLAYING BANNER");
                bannerObj.transform.position = frameBottom.transform.FindChild("BannerAdPosition").position;
                bannerObj.GetComponent<BannerAd>().DisplayAd();
            }
        }
    }
}
