/*
 * Holds the ad settings as public int and string fields, each kept in PlayerPrefs under its own
 * field name: Awake reads them back, and every set_ method assigns a field and saves it, so what
 * one start writes the next start loads. activar_publi turns on the ad objects and starts Unity
 * Ads unless PRO_VERSION is set. mostrar_interstitial then picks StartApp or Unity Ads by a
 * weighted draw and keeps a cooldown between shows. A Unity Ads video that finishes raises the
 * static OnVideoEnd event.
 */
using Model.Resources;
using System.Reflection;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Ad settings that AssetLoader downloads, kept in PlayerPrefs for the next start, and the
/// interstitials shown through StartApp and Unity Ads. A PRO build shows no ads.
/// </summary>
public class AdManager : Singletone<AdManager>
{
    #region campos
    /// <summary>
    /// Not loaded from PlayerPrefs, since Awake restores only int and string fields, so it keeps
    /// the value set on the object.
    /// </summary>
    public bool PRO_VERSION;
    public int VERSION;

    [Header("Segundos entre dos interstitials")]
    public int Tiempo_Interstitial;

    [Header("Porcentajes, de 0 a 100")]
    public int Porcentaje_Admob_Banner;
    public int Porcentaje_Admob_Interstitial;
    public int Porcentaje_StartApp_Banner;
    public int Porcentaje_StartApp_Interstitial;
    public int Porcentaje_NextApp_Interstitial;
    public int Porcentaje_UnityAds_Interstitial;

    [Header("Codigos")]
    public string Codigo_Admob_Banner;
    public string Codigo_Admob_Interstitial;
    public string Codigo_StartApp_Developer;
    public string Codigo_StartApp_ApplicationID;
    public string Codigo_UnityAds_GameID;

    /// <summary>
    /// When false, a draw that picks StartApp shows nothing and does not fall back to Unity Ads.
    /// </summary>
    public bool startapp_is_ready;

    [Header("Objetos de publicidad, inactivos hasta activar_publi")]
    public GameObject GO_ads;

    /// <summary>
    /// Starting at negative infinity lets the first interstitial pass the cooldown check whatever
    /// Tiempo_Interstitial is.
    /// </summary>
    float ultimo_interstitial = float.NegativeInfinity;

    public enum default_ad
    {
        Admob,
        StartApp
    }

    /// <summary>
    /// Static, so subscribers stay attached across AdManager instances.
    /// </summary>
    public static event System.Action OnVideoEnd;
    #endregion

    #region Monobehaviour
    // Lo guardado en PlayerPrefs, bajo el nombre de cada campo, manda sobre los valores del inspector.
    void Awake()
    {
        // Only public fields declared here are read. Any new public int or string field is
        // persisted automatically, and renaming a field loses its saved value because the field
        // name is the key.
        foreach (FieldInfo campo in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
        {
            if (campo.FieldType == typeof(int))
                campo.SetValue(this, PlayerPrefs.GetInt(campo.Name, (int)campo.GetValue(this)));
            else if (campo.FieldType == typeof(string))
                campo.SetValue(this, PlayerPrefs.GetString(campo.Name, (string)campo.GetValue(this)));
        }
    }
    #endregion

    #region Ajustes
    public void set_version(int v)
    {
        VERSION = v;
        // Same key that Awake reads back on the next start.
        PlayerPrefs.SetInt(nameof(VERSION), v);
    }
    // Un numero que no se puede leer cuenta como 0, igual que la version en AssetLoader.
    int guardar_numero(string clave, string valor)
    {
        int n = 0;
        // A failed parse leaves n at 0. For example, "30" stores 30, while "abc" stores 0 and
        // overwrites whatever was saved before.
        int.TryParse(valor, out n);
        PlayerPrefs.SetInt(clave, n);
        return n;
    }
    string guardar_texto(string clave, string valor)
    {
        PlayerPrefs.SetString(clave, valor);
        return valor;
    }
    public void set_tiempo_interstitial(string v) { Tiempo_Interstitial = guardar_numero(nameof(Tiempo_Interstitial), v); }
    public void set_por_admob_banner(string v) { Porcentaje_Admob_Banner = guardar_numero(nameof(Porcentaje_Admob_Banner), v); }
    public void set_por_admob_interstitial(string v) { Porcentaje_Admob_Interstitial = guardar_numero(nameof(Porcentaje_Admob_Interstitial), v); }
    public void set_por_startapp_banner(string v) { Porcentaje_StartApp_Banner = guardar_numero(nameof(Porcentaje_StartApp_Banner), v); }
    public void set_por_startapp_interstitial(string v) { Porcentaje_StartApp_Interstitial = guardar_numero(nameof(Porcentaje_StartApp_Interstitial), v); }
    public void set_por_nextapp_interstitial(string v) { Porcentaje_NextApp_Interstitial = guardar_numero(nameof(Porcentaje_NextApp_Interstitial), v); }
    public void set_por_unityads_interstitial(string v) { Porcentaje_UnityAds_Interstitial = guardar_numero(nameof(Porcentaje_UnityAds_Interstitial), v); }
    public void set_admob_banner(string v) { Codigo_Admob_Banner = guardar_texto(nameof(Codigo_Admob_Banner), v); }
    public void set_admob_interstitial(string v) { Codigo_Admob_Interstitial = guardar_texto(nameof(Codigo_Admob_Interstitial), v); }
    public void set_startapp_developer(string v) { Codigo_StartApp_Developer = guardar_texto(nameof(Codigo_StartApp_Developer), v); }
    public void set_startapp_applicationID(string v) { Codigo_StartApp_ApplicationID = guardar_texto(nameof(Codigo_StartApp_ApplicationID), v); }
    public void set_unityAds_gameID(string v) { Codigo_UnityAds_GameID = guardar_texto(nameof(Codigo_UnityAds_GameID), v); }

    // La red con mayor porcentaje de banner; Admob si empatan.
    public default_ad get_default_ads()
    {
        // StartApp 100 against Admob 0 gives StartApp. 50 against 50 gives Admob.
        return Porcentaje_StartApp_Banner > Porcentaje_Admob_Banner ? default_ad.StartApp : default_ad.Admob;
    }
    #endregion

    #region Publicidad
    // Justo antes de cargar la escena del juego.
    public void activar_publi()
    {
        if (PRO_VERSION)
            return;
        // GO_ads is false after delete_GO_ads has destroyed it, so a later call skips it.
        if (GO_ads)
            GO_ads.SetActive(true);
        // Called even when the game ID is empty.
        Advertisement.Initialize(Codigo_UnityAds_GameID);
    }
    public void delete_GO_ads()
    {
        Destroy(GO_ads);
    }

    // Sortea entre StartApp y Unity Ads segun sus porcentajes de interstitial. Admob y NextApp no
    // tienen componente en este proyecto.
    public void mostrar_interstitial()
    {
        // The two percentages act as weights and need not add up to 100. The check on total keeps
        // the draw from running on an empty range.
        int total = Porcentaje_StartApp_Interstitial + Porcentaje_UnityAds_Interstitial;
        if (PRO_VERSION || total == 0 || Time.time - ultimo_interstitial < Tiempo_Interstitial)
            return;
        // Range returns 0 to total-1. With StartApp 50 and Unity Ads 10, total is 60: draws 0 to
        // 49 show StartApp (50 of 60), and 50 to 59 show Unity Ads.
        if (Random.Range(0, total) < Porcentaje_StartApp_Interstitial)
        {
            // Returning here leaves ultimo_interstitial unchanged, so a network that is not ready
            // does not start the cooldown.
            if (!startapp_is_ready)
                return;
            StartAppManager.instance.mostrarAD();
        }
        else
        {
            if (!Advertisement.IsReady())
                return;
            Advertisement.Show(null, new ShowOptions { resultCallback = fin_video });
        }
        // Reached only when an ad was actually shown.
        ultimo_interstitial = Time.time;
    }
    void fin_video(ShowResult resultado)
    {
        // Skipped and Failed videos raise nothing.
        if (resultado == ShowResult.Finished && OnVideoEnd != null)
            OnVideoEnd();
    }
    #endregion
}
