/*
 * Shows a full-screen interstitial ad under a fixed placement name, only when AdManager.CanShowAd
 * allows it.
 */
using UnityEngine;

public class ShowAd : Action
{
    protected override void BeginAction() 
    {
        if (AdManager.CanShowAd()) 
        { 
        AdManager.Flurry.DisplayInterstitialAd(FLURRYAD_SUCCESS_SCREEN_FULL);
        }
    }

    private string FLURRYAD_SUCCESS_SCREEN_FULL = "SuccessScreenFullAd";
}
