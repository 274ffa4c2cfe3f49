using UnityEngine;

public class ShowBannerAd : Action
{
    protected override void BeginAction()
    {
        Debug.Log("TRYING TO DISPLAY BANNER");
        // Only scenes from build index 3 up have a banner slot; both the frame and a banner
        // instance must exist.
        if (Application.loadedLevel >= 3)
        {
            GameObject waitObject = GameObject.Find("FrameBottom");
            GameObject bannerObj = GameObject.Find("BannerAd(Clone)");
            if (waitObject && bannerObj)
            {
                Debug.Log("DISPLAYING BANNER");
                // The banner is moved onto the anchor in the bottom frame before it is displayed.
                bannerObj.transform.position = waitObject.transform.FindChild("BannerAdPosition").position;
                bannerObj.GetComponent<BannerAd>().DisplayAd();
            }
        }
    }
}
