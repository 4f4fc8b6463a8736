/*
 * Drives the startup screen: it reads an ad configuration from a published sheet through GoSheets,
 * passes each value to AdManager, then loads the scene named in Scene_name. Start calls init,
 * which runs faseInicial and then faseChecking. If the sheet's version cell is higher than
 * AdManager.instance.VERSION, control goes on to faseDownloading; otherwise it goes straight to
 * faseFinished. GoSheets answers each cell request through a callback that carries the cell's
 * column and row, and the callbacks tell replies apart by comparing those numbers with the
 * Posicion fields. A PRO version never reads the sheet: it deletes the ad objects and loads the
 * scene at once.
 */
using Model.Resources;
using UnityEngine;
using UnityEngine.UI;

public class AssetLoader : Singletone<AssetLoader>
{

    #region campos
    /// <summary>
    /// Each Posicion names a sheet cell as (column, row). This cell holds the ads version number
    /// that decides whether a download is needed.
    /// </summary>
    Posicion Publicidad_version = new Posicion(1, 2);
    Posicion Tiempo_espera_ANDROID = new Posicion(2, 5);
    Posicion Tiempo_espera_IOS = new Posicion(3, 5);
    
    /// <summary>
    /// Percentage cells use one row per network: row 9 for AdMob, 10 for StartApp, 11 for NextApp
    /// and 12 for Unity Ads. Column 2 is the Android banner, 3 the iOS banner, 6 the Android
    /// interstitial and 7 the iOS interstitial.
    /// </summary>
    Posicion Porcentaje_ANDROID_ADMOB_BANNER = new Posicion(2, 9);
    Posicion Porcentaje_ANDROID_ADMOB_INTERSTITIAL = new Posicion(6, 9);
    Posicion Porcentaje_IOS_ADMOB_BANNER = new Posicion(3, 9);
    Posicion Porcentaje_IOS_ADMOB_INTERSTITIAL = new Posicion(7, 9);
    
    Posicion Porcentaje_ANDROID_STARTAPP_BANNER = new Posicion(2, 10);
    Posicion Porcentaje_ANDROID_STARTAPP_INTERSTITIAL = new Posicion(6, 10);
    Posicion Porcentaje_IOS_STARTAPP_BANNER = new Posicion(3, 10);
    Posicion Porcentaje_IOS_STARTAPP_INTERSTITIAL = new Posicion(7, 10);

    Posicion Porcentaje_ANDROID_NEXTAPP_INTERSTITIAL = new Posicion(6, 11);
    Posicion Porcentaje_IOS_NEXTAPP_INTERSTITIAL = new Posicion(7, 11);

    Posicion Porcentaje_ANDROID_UNITYADS_INTERSTITIAL = new Posicion(6, 12);
    Posicion Porcentaje_IOS_UNITYADS_INTERSTITIAL = new Posicion(7, 12);

    /// <summary>
    /// AdMob unit codes are in column 2 for Android and column 5 for iOS, with banners in row 32
    /// and interstitials in row 33.
    /// </summary>
    Posicion Codigos_ANDROID_ADMOB_BANNER = new Posicion(2, 32);
    Posicion Codigos_ANDROID_ADMOB_INTERSTITIAL = new Posicion(2, 33);
    Posicion Codigos_IOS_ADMOB_BANNER = new Posicion(5, 32);
    Posicion Codigos_IOS_ADMOB_INTERSTITIAL = new Posicion(5, 33);
    
    /// <summary>
    /// StartApp codes share column 2, with the developer, Android and iOS codes in rows 37 to 39.
    /// Unity Ads game IDs sit in column 5, rows 37 and 38.
    /// </summary>
    Posicion Codigos_STARTAPP_DEVELOPER = new Posicion(2, 37);
    Posicion Codigos_STARTAPP_ANDROID = new Posicion(2, 38);
    Posicion Codigos_STARTAPP_IOS = new Posicion(2, 39);

    Posicion Codigos_UNITYADS_ANDROID = new Posicion(5, 37);
    Posicion Codigos_UNITYADS_IOS = new Posicion(5, 38);

    public bool Debug_messages = true;

    /// <summary>
    /// cod_ADMOB keeps the default 0, so the six partner codes run from 0 to 5, matching
    /// num_partners.
    /// </summary>
    internal const int num_partners = 6;
    internal int cod_ADMOB;
    internal int cod_STARTAPP = 1;
    internal int cod_NEXTAPP = 2;
    internal int cod_UNITYADS = 3;
    internal int cod_CHARTBOOST = 4;
    internal int cod_ADCOLONY = 5;

    private const bool allowCarrierDataNetwork = false;
    private const string pingAddress = "8.8.8.8"; // Google Public DNS server	
    private const float waitingTime = 2.0f;

    [SerializeField]
    Text labelEstado;
    GoSheets goSheets;

    //Update info
    bool update_publicidad = false;

    /// <summary>
    /// -1 means no newer version has been found. OnCheckPublicidad stores the sheet value here, and
    /// faseDownloading does nothing while it is still -1.
    /// </summary>
    int update_version = -1;

    [Header("Escena a cargar")]
    public string Scene_name;

    /// <summary>
    /// Written only by set_estado, which also updates the label to match.
    /// </summary>
    internal Estado estado;

    [Header("URL de la hoja de Google Docs en .tsv")]
    public string URL_publicidad;

    private Ping ping;
    private float pingStartTime;
    private bool isConnected;

    public enum Estado
    {
        Inicial,
        Checking,
        Downloading,
        Finished
    }

    /// <summary>
    /// Cells are compared by value through esIgualA rather than by reference, so a Posicion built
    /// from a callback's column and row can be matched against the fields. The argument must not be
    /// null, because its fields are read directly.
    /// </summary>
    public class Posicion
    {
        public int columna;
        public int fila;

        public Posicion(int c, int f)
        {
            columna = c;
            fila = f;
        }

        public bool esIgualA(Posicion p)
        {
            if (p.fila == this.fila && p.columna == this.columna)
                return true;
            else
                return false;
        }
    }
    #endregion

    /// <summary>
    /// toUI writes to labelEstado, so that label must be assigned in the inspector whenever toUI is
    /// true.
    /// </summary>
    public void mensajes(string s, bool toUI = false)
    {
        if (Debug_messages)
            print(s);
        if (toUI)
            labelEstado.text = s;
    }

    #region Monobehaviour
    // Use this for initialization
    void Awake()
    {
        DontDestroyOnLoad(this.gameObject); //por si cambio de escena y quiero esto siga cargando
    }
    void Start()
    {
        init();
        AdManager.default_ad ad_default = AdManager.instance.get_default_ads();
        switch (ad_default)
        {
            case AdManager.default_ad.Admob:
                break;
            case AdManager.default_ad.StartApp:
                break;
            default:
                break;
        }
    }
    #endregion

    #region Init
    // Inicialización de conexión.
    private void init()
    {
        isConnected = InternetStatus();
        init_with_connection(isConnected);
    }
    /// <summary>
    /// Returns true without any check, so init always continues into the phases.
    /// </summary>
    public static bool InternetStatus()
    {
        return true;
    }
    /// <summary>
    /// When not connected, this only shows the message and reads the status again. No phase is
    /// started, and nothing here calls init again.
    /// </summary>
    void init_with_connection(bool isConnectedToInternet)
    {
        if (isConnectedToInternet)
        {
            mensajes("Internet connection is OK");
            comprobar_nombre_de_escena_a_cargar();
            recuento_de_fases();
        }
        else
        {
            mensajes("Internet connection required", true);
            isConnected = InternetStatus();
        }
    }
    void comprobar_nombre_de_escena_a_cargar()
    {
        // Only a warning is logged; load_game still passes this name to Application.LoadLevel.
        if (Scene_name == null || Scene_name == string.Empty)
        {
            Debug.LogWarning("No se ha asignado ninguna escena a cargar cuando se complete el AssetLoader. \nAsignar en inspector.");
        }
    }
    void recuento_de_fases()
    {
        faseInicial();
    }
    #endregion

    #region Cambios_de_estado
    /// <summary>
    /// Inicial has no case, so entering it leaves the label's text unchanged.
    /// </summary>
    void set_estado(Estado e)
    {
        if(Debug_messages)
            print("AssetLoader: Entramos en la fase: " + e.ToString());
        estado = e;

        switch (e)
        {
            case Estado.Checking:
                labelEstado.text = "Checking for updates...";
                break;

            case Estado.Downloading:
                labelEstado.text = "Downloading lastest update...";
                break;

            case Estado.Finished:
                labelEstado.text = "Starting the game...";
                break;
        }
    }
    #endregion

    #region Fases
    void faseInicial()
    {
        set_estado(Estado.Inicial);

        goSheets = GetComponent<GoSheets>();
        // Only logs the error; faseChecking still runs with whatever URL is set.
        if(URL_publicidad == string.Empty && !AdManager.instance.PRO_VERSION)
            Debug.LogError("URL de publicidad vacia. Rellenar en el inspector del AssetLoader.");
        faseChecking();
    }
    void faseChecking()
    {
        //Chequeo de actualizaciones de publicidad
            set_estado(Estado.Checking);
            if (!AdManager.instance.PRO_VERSION)
            {
                goSheets.GetCell(URL_publicidad, Publicidad_version, OnCheckPublicidad);
            }
            else
            {
                AdManager.instance.delete_GO_ads(); //no necesito instanciar nunca mas los objetos de publicidad porque si soy PRO no va a haber actualizaciones
                faseFinished();
            }
    }
    void imprimir(string url = "", int c = 0, int f = 0, string value = "")
    {
        print("Valor: " + value);
    }

    /// <summary>
    /// Replies for any other cell are ignored. If TryParse fails, val stays 0, so an empty or
    /// non-numeric cell acts as version 0. For example, with VERSION 3, a cell of "4" starts the
    /// download, while "3" or "abc" finishes straight away.
    /// </summary>
    void OnCheckPublicidad(string url = "", int c = 0, int f = 0, string value = "")
    {
        Posicion posAux = new Posicion(c, f);
        if (posAux.esIgualA(Publicidad_version))
        {
            //Miramos si hay nueva version
            int val = 0;
            int.TryParse(value, out val);
            if (AdManager.instance.VERSION < val)
            {
                mensajes("There is a new version available of ads.");
                update_publicidad = true;
                update_version = val;
                faseDownloading();
            }
            else
            {
                mensajes("The ads in the game are up to date");
                faseFinished();
            }
        }
    }
    /// <summary>
    /// Both guards are set only by OnCheckPublicidad. update_publicidad is cleared before the
    /// request, so a second call makes no second request. The version cell is requested again, and
    /// its reply in OnDownloadPublicidad sends out the batch of twelve cell requests.
    /// </summary>
    void faseDownloading()
    {
        set_estado(Estado.Downloading);
        if (update_publicidad && update_version != -1)
        {
            mensajes("Actualizamos la publicidad");
            update_publicidad = false;
            goSheets.GetCell(URL_publicidad, Publicidad_version, OnDownloadPublicidad);
        }
    }
    /// <summary>
    /// Counts every reply handled by OnDownloadPublicidad, including the version cell itself. It is
    /// never reset.
    /// </summary>
    int contadorFaseDownload = 0;
    void OnDownloadPublicidad(string url = "", int c = 0, int f = 0, string value = "")
    {
        Posicion posAux = new Posicion(c, f);
        if (posAux.esIgualA(Publicidad_version))
        {
            // An iOS build requests the iOS cells and any other the Android ones. The StartApp
            // developer code is the same for both.
            bool ios = Application.platform == RuntimePlatform.IPhonePlayer;
            goSheets.GetCell(URL_publicidad, ios ? Tiempo_espera_IOS : Tiempo_espera_ANDROID, OnDownloadPublicidad);
            goSheets.GetCell(URL_publicidad, ios ? Porcentaje_IOS_ADMOB_BANNER : Porcentaje_ANDROID_ADMOB_BANNER, OnDownloadPublicidad);
            goSheets.GetCell(URL_publicidad, ios ? Porcentaje_IOS_ADMOB_INTERSTITIAL : Porcentaje_ANDROID_ADMOB_INTERSTITIAL, OnDownloadPublicidad);
            goSheets.GetCell(URL_publicidad, ios ? Porcentaje_IOS_STARTAPP_BANNER : Porcentaje_ANDROID_STARTAPP_BANNER, OnDownloadPublicidad);
            goSheets.GetCell(URL_publicidad, ios ? Porcentaje_IOS_STARTAPP_INTERSTITIAL : Porcentaje_ANDROID_STARTAPP_INTERSTITIAL, OnDownloadPublicidad);
            goSheets.GetCell(URL_publicidad, ios ? Porcentaje_IOS_NEXTAPP_INTERSTITIAL : Porcentaje_ANDROID_NEXTAPP_INTERSTITIAL, OnDownloadPublicidad);
            goSheets.GetCell(URL_publicidad, ios ? Porcentaje_IOS_UNITYADS_INTERSTITIAL : Porcentaje_ANDROID_UNITYADS_INTERSTITIAL, OnDownloadPublicidad);
            goSheets.GetCell(URL_publicidad, ios ? Codigos_IOS_ADMOB_BANNER : Codigos_ANDROID_ADMOB_BANNER, OnDownloadPublicidad);
            goSheets.GetCell(URL_publicidad, ios ? Codigos_IOS_ADMOB_INTERSTITIAL : Codigos_ANDROID_ADMOB_INTERSTITIAL, OnDownloadPublicidad);
            goSheets.GetCell(URL_publicidad, Codigos_STARTAPP_DEVELOPER, OnDownloadPublicidad);
            goSheets.GetCell(URL_publicidad, ios ? Codigos_STARTAPP_IOS : Codigos_STARTAPP_ANDROID, OnDownloadPublicidad);
            goSheets.GetCell(URL_publicidad, ios ? Codigos_UNITYADS_IOS : Codigos_UNITYADS_ANDROID, OnDownloadPublicidad);
        }
        else
        {
            // Values go to AdManager as raw strings; turning them into numbers or codes is left to
            // the AdManager setters.
            if (posAux.esIgualA(Tiempo_espera_ANDROID) || posAux.esIgualA(Tiempo_espera_IOS))
            {
                AdManager.instance.set_tiempo_interstitial(value);
            }
            else if (posAux.esIgualA(Porcentaje_ANDROID_ADMOB_BANNER) || posAux.esIgualA(Porcentaje_IOS_ADMOB_BANNER))
            {
                AdManager.instance.set_por_admob_banner(value);
            }
            else if (posAux.esIgualA(Porcentaje_ANDROID_ADMOB_INTERSTITIAL) || posAux.esIgualA(Porcentaje_IOS_ADMOB_INTERSTITIAL))
            {
                AdManager.instance.set_por_admob_interstitial(value);
            }
            else if (posAux.esIgualA(Porcentaje_ANDROID_STARTAPP_BANNER) || posAux.esIgualA(Porcentaje_IOS_STARTAPP_BANNER))
            {
                AdManager.instance.set_por_startapp_banner(value);
            }
            else if (posAux.esIgualA(Porcentaje_ANDROID_STARTAPP_INTERSTITIAL) || posAux.esIgualA(Porcentaje_IOS_STARTAPP_INTERSTITIAL))
            {
                AdManager.instance.set_por_startapp_interstitial(value);
            }
            else if (posAux.esIgualA(Porcentaje_ANDROID_NEXTAPP_INTERSTITIAL) || posAux.esIgualA(Porcentaje_IOS_NEXTAPP_INTERSTITIAL))
            {
                AdManager.instance.set_por_nextapp_interstitial(value);
            }

            else if (posAux.esIgualA(Porcentaje_ANDROID_UNITYADS_INTERSTITIAL) || posAux.esIgualA(Porcentaje_IOS_UNITYADS_INTERSTITIAL))
            {
                AdManager.instance.set_por_unityads_interstitial(value);
            }

            // These are separate if chains, but no two Posicion fields share a cell, so each reply
            // matches at most one branch in all of them.
            if (posAux.esIgualA(Codigos_ANDROID_ADMOB_BANNER) || posAux.esIgualA(Codigos_IOS_ADMOB_BANNER))
            {
                AdManager.instance.set_admob_banner(value);
            }
            else if (posAux.esIgualA(Codigos_ANDROID_ADMOB_INTERSTITIAL) || posAux.esIgualA(Codigos_IOS_ADMOB_INTERSTITIAL))
            {
                AdManager.instance.set_admob_interstitial(value);
            }
            if (posAux.esIgualA(Codigos_STARTAPP_DEVELOPER))
            {
                AdManager.instance.set_startapp_developer(value);
            }
            else if (posAux.esIgualA(Codigos_STARTAPP_ANDROID) || posAux.esIgualA(Codigos_STARTAPP_IOS))
            {
                AdManager.instance.set_startapp_applicationID(value);
            }
            if (posAux.esIgualA(Codigos_UNITYADS_ANDROID) || posAux.esIgualA(Codigos_UNITYADS_IOS))
            {
                AdManager.instance.set_unityAds_gameID(value);
            }
        }
        contadorFaseDownload++;
        // 13 is the version cell plus the twelve cells requested above. Adding or removing a
        // request means changing this number. A reply that never arrives leaves the game on this
        // screen. Testing for equality makes the finish run once, even if extra replies arrive.
        // The new version is stored only now, so that a batch left unfinished is downloaded again
        // at the next start.
        if (contadorFaseDownload == 13)
        {
            AdManager.instance.set_version(update_version);
            faseFinished();
        }
    }
    #endregion

    #region Destino
    /// <summary>
    /// Reached by three paths: a PRO version, ads already up to date, or a finished download.
    /// </summary>
    private void faseFinished()
    {
        set_estado(Estado.Finished); //Por si acabase en el menú
        load_game();
    }
    private void load_game()
    {
        // Ads are switched on in AdManager before the scene changes.
        AdManager.instance.activar_publi();
        mensajes("Starting the game...", true);
        Application.LoadLevel(Scene_name);
    }
    #endregion

    public string[] scenes;
}
