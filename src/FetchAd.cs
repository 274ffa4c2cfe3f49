/*
 * Asks the Flurry ad manager to fetch the success-screen full ad under that name.
 */
using UnityEngine;

public class FetchAd : Action
{
    private string FLURRYAD_SUCCESS_SCREEN_FULL = "SuccessScreenFullAd";

    protected override void BeginAction()
    {
        AdManager.Flurry.FetchAd(FLURRYAD_SUCCESS_SCREEN_FULL, false, true);
    }
}
