/*
 * Sets up StartApp ads for builds that are not PRO. Awake adds a banner and preloads an ad, and
 * Update copies the wrapper's ready flag into AdManager every frame. mostrarAD shows the ad and
 * schedules the next preload.
 */
using Model.Resources;
using UnityEngine;
using System.Collections;

public class StartAppManager : Singletone<StartAppManager>
{
    [System.Serializable]
    public class Banner
    {
        public StartApp.StartAppWrapper.BannerPosition Position;
        public StartApp.StartAppWrapper.BannerType Type;
    }

    [System.Serializable]
    public class Interstitial
    {

    }

    public Banner banner;
    public Interstitial interstitial;

    void Awake()
    {
        if (!AdManager.instance.PRO_VERSION)
        {
            // Only a StartApp banner percentage of exactly 100 creates the banner at startup; a
            // value such as 50 does not.
            if (AdManager.instance.Porcentaje_StartApp_Banner == 100)
                createBanner();   

            precargarAd();
        }
    }
    void Update()
    {
        AdManager.instance.startapp_is_ready = StartApp.StartAppWrapper.is_ready;
    }

    void createBanner()
    {
        StartApp.StartAppWrapper.addBanner(banner.Type, banner.Position);
    }
    void didDisplayBannerAd()
    {

    }
    void failedLoadBannerAd(string Error)
    {

    }
    void didClickBannerAd()
    {

    }
    void precargarAd()
    {
        StartApp.StartAppWrapper.loadAd();     
    }

    //COMENTARIO: cuando la carga es manual no se puede mostrar inmediatamente porque hay que esperar a cargar la publicidad
    public void mostrarAD()
    {
        StartApp.StartAppWrapper.showAd();
        // Clearing the flag makes the next Update report "not ready" to AdManager until the
        // wrapper sets it again.
        StartApp.StartAppWrapper.is_ready = false;
        // Invoke finds precargarAd by its name as a string, so renaming that method stops the
        // reload without any compile error.
        Invoke("precargarAd", 2f);
    }
    IEnumerator _mostrarAD()
    {
        yield return null;
    }
}
