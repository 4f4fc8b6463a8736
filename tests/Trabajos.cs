/*
 * Each test builds the loading scene through Programa.ConstruirEscena and runs frames. It then
 * checks AdManager's fields, PlayerPrefs and the console text that the stubs print. The
 * constructor resets the scene, clears PlayerPrefs and the platform, and captures the console, so
 * no test sees another's state. One helper serves the sheet over HTTP and starts failing after
 * three reads, which lets a test cut off a download partway.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's state is static: the tests of this one class run one at a time, each on a clean scene.
public class Trabajos
{
    /// <summary>
    /// Resolved against the working folder, so publicidad.tsv must be there when the tests run.
    /// </summary>
    static readonly string hoja = "file://" + Path.GetFullPath("publicidad.tsv");
    readonly StringWriter salida = new StringWriter();

    public Trabajos()
    {
        Engine.Reset();
        PlayerPrefs.DeleteAll();
        Application.platform = RuntimePlatform.Android;
        // Debug.Log in the stub writes to Console, so every log line lands in salida for Veces to
        // count.
        Console.SetOut(salida);
    }

    // Serves the sheet for the first three reads and fails every later one, as a connection lost
    // in the middle of the download.
    static HttpListener HojaQueFallaTrasTresLecturas(out string url)
    {
        // Port 0 makes the system pick a free port. The listener is stopped before HttpListener
        // binds to that port.
        TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
        libre.Start();
        url = "http://localhost:" + ((IPEndPoint)libre.LocalEndpoint).Port + "/";
        libre.Stop();
        HttpListener servidor = new HttpListener();
        servidor.Prefixes.Add(url);
        servidor.Start();
        byte[] tsv = File.ReadAllBytes("publicidad.tsv");
        Task.Run(() =>
        {
            for (int lectura = 1; ; lectura++)
            {
                HttpListenerContext peticion = servidor.GetContext();
                // Reads 1 to 3 get the sheet, and every later read gets status 500 with no body.
                peticion.Response.StatusCode = lectura <= 3 ? 200 : 500;
                if (lectura <= 3)
                    peticion.Response.OutputStream.Write(tsv);
                peticion.Response.Close();
            }
        });
        return servidor;
    }

    static GameObject Arrancar(string url, bool pro = false)
    {
        GameObject boton = Programa.ConstruirEscena(url, "Menu", pro);
        // Half a second is 8 frames at the engine's step of 1/16 s.
        Engine.Frames(0.5f);
        return boton;
    }

    /// <summary>
    /// Counts occurrences: splitting "a x a" on "a" gives three parts, so the count is 2.
    /// </summary>
    int Veces(string texto) => salida.ToString().Split(texto).Length - 1;

    [Fact]
    public void Arranque_con_hoja_nueva_guarda_version_y_ajustes_y_carga_la_escena()
    {
        // Disposing the listener stops the server before the next start. The assertion requires
        // that a download failing partway saves no VERSION.
        using (HojaQueFallaTrasTresLecturas(out string url))
            Arrancar(url);
        Assert.Equal(0, PlayerPrefs.GetInt("VERSION"));
        Engine.Reset();

        Arrancar(hoja);
        // Only int and string fields, the ones AdManager persists.
        var ajustes = typeof(AdManager).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
            .Where(c => c.FieldType == typeof(int) || c.FieldType == typeof(string));
        string Valores() => string.Join("|", ajustes.Select(c => c.GetValue(AdManager.instance)));
        // The values follow the order GetFields returns: VERSION 3, Tiempo_Interstitial 30, then
        // the six percentages and the five codes.
        Assert.Equal("3|30|0|20|100|50|10|20|ca-app-pub-0000000000000001/1000000001|ca-app-pub-0000000000000001/1000000002|100000001|200000001|1000001", Valores());
        // Every setting must also be saved as text under its field name.
        Assert.All(ajustes, c => Assert.Equal(c.GetValue(AdManager.instance).ToString(), PlayerPrefs.GetString(c.Name)));
        Assert.Equal("Starting the game...", AssetLoader.instance.GetComponent<Text>().text);
        Assert.Equal("Menu", Application.loadedLevelName);

        Engine.Reset();
        PlayerPrefs.DeleteAll();
        Application.platform = RuntimePlatform.IPhonePlayer;
        Arrancar(hoja);
        // On iPhone the same sheet gives a different interval and different codes, so the sheet
        // holds values per platform.
        Assert.Equal("3|45|0|20|100|50|10|20|ca-app-pub-0000000000000001/2000000001|ca-app-pub-0000000000000001/2000000002|100000001|200000002|1000002", Valores());
    }

    [Fact]
    public void Segundo_arranque_con_la_misma_hoja_no_descarga_y_usa_lo_guardado()
    {
        Arrancar(hoja);
        Engine.Reset();
        Arrancar(hoja);
        // Across both starts each message appears once, so only one start downloads. The values on
        // the second start come back through Awake from PlayerPrefs.
        Assert.Equal(1, Veces("Actualizamos la publicidad"));
        Assert.Equal(1, Veces("The ads in the game are up to date"));
        Assert.Equal(100, AdManager.instance.Porcentaje_StartApp_Banner);
        Assert.Equal("1000001", AdManager.instance.Codigo_UnityAds_GameID);
        Assert.Equal("Menu", Application.loadedLevelName);
    }

    [Fact]
    public void Version_PRO_no_lee_la_hoja_y_destruye_la_publicidad()
    {
        Arrancar(hoja, pro: true);
        Assert.Equal(0, AdManager.instance.VERSION);
        // The destroyed GameObject converts to false.
        Assert.False(AdManager.instance.GO_ads);
        // No StartApp line at all: in a PRO build no banner is added.
        Assert.Equal(0, Veces("StartApp:"));
        Assert.Equal("Menu", Application.loadedLevelName);
    }

    [Fact]
    public void StartApp_pone_el_banner_muestra_y_recarga_a_los_2_segundos()
    {
        Arrancar(hoja);
        Assert.Equal(1, Veces("StartApp: STANDARD banner added at the BOTTOM"));
        StartAppManager.instance.mostrarAD();
        Assert.Equal(1, Veces("StartApp: ad shown"));
        Engine.Frames(1.5f);
        Assert.False(AdManager.instance.startapp_is_ready);
        // Not ready at 1.5 s but ready by 2.5 s, which brackets the two-second reload.
        Engine.Frames(1);
        Assert.True(AdManager.instance.startapp_is_ready);
    }

    [Fact]
    public void El_boton_muestra_un_interstitial_y_el_video_llega_a_showtest()
    {
        GameObject boton = Arrancar(hoja);
        // With Unity Ads at weight 0, every draw picks StartApp. The first press passes the
        // cooldown because none has run yet.
        AdManager.instance.set_por_unityads_interstitial("0");
        boton.SendMessage("OnPress", true);
        Assert.Equal(1, Veces("StartApp: ad shown"));

        // Cooldown 0 lets the second press follow at once. The weights now force Unity Ads, whose
        // stub reports the video finished, so OnVideoEnd reaches showtest and it prints its line.
        AdManager.instance.set_tiempo_interstitial("0");
        AdManager.instance.set_por_startapp_interstitial("0");
        AdManager.instance.set_por_unityads_interstitial("100");
        boton.SendMessage("OnPress", true);
        Assert.Equal(1, Veces("yooooooooooooooooooooooooooooooo"));
    }

    [Fact]
    public void SALevelLoader_carga_con_la_escala_de_tiempo_a_1_y_reinicia()
    {
        Time.timeScale = 0;
        // No SALevelLoader is in the scene, so instance creates one.
        SALevelLoader.instance.LoadLevel("Nivel 2");
        Assert.Equal(1, Time.timeScale);
        Time.timeScale = 0;
        SALevelLoader.instance.Restart();
        Assert.Equal(1, Time.timeScale);
        // Restart loads the last level again, hence two load lines.
        Assert.Equal(2, Veces("Loading level Nivel 2"));
    }

    [Fact]
    public void GoSheets_lee_una_celda_y_una_descarga_fallida_no_llama()
    {
        GoSheets goSheets = new GameObject("Hoja").AddComponent<GoSheets>();
        var leidas = new System.Collections.Generic.List<string>();
        Action<string, int, int, string> llamada = (url, c, f, valor) => leidas.Add(c + "," + f + "=" + valor);
        // Posicion takes the column first: column 2 of row 10.
        goSheets.GetCell(hoja, new AssetLoader.Posicion(2, 10), llamada);
        goSheets.GetCell(hoja, new AssetLoader.Posicion(9, 10), llamada);
        goSheets.GetCell(hoja, new AssetLoader.Posicion(1, 99), llamada);
        goSheets.GetCell("file:///no/existe.tsv", new AssetLoader.Posicion(1, 2), llamada);
        // The column beyond its row and the row beyond the sheet give empty values. The missing
        // file gives no entry and one logged error.
        Assert.Equal(new[] { "2,10=100", "9,10=", "1,99=" }, leidas);
        Assert.Equal(1, Veces("Error: GoSheets"));
    }

    [Fact]
    public void Una_version_que_no_se_lee_cuenta_como_0_y_termina_sin_descargar()
    {
        string tsv = Path.Combine(Path.GetTempPath(), "version-ilegible.tsv");
        // The version cell "uno" does not parse, so the version counts as 0 and nothing is
        // downloaded.
        File.WriteAllText(tsv, "Version\nuno\n");
        Arrancar("file://" + tsv);
        Assert.Equal(0, AdManager.instance.VERSION);
        Assert.Equal(0, Veces("Actualizamos la publicidad"));
        Assert.Equal("Menu", Application.loadedLevelName);
    }

    [Fact]
    public void Un_segundo_toque_dentro_del_tiempo_de_espera_no_muestra_nada()
    {
        GameObject boton = Arrancar(hoja);
        AdManager.instance.set_por_unityads_interstitial("0");
        boton.SendMessage("OnPress", true);
        // Three seconds is well inside the 30-second interval the sheet sets.
        Engine.Frames(3);
        boton.SendMessage("OnPress", true);
        Assert.Equal(1, Veces("StartApp: ad shown"));
    }

    [Fact]
    public void Una_URL_vacia_deja_el_cargador_comprobando()
    {
        // With no URL the loader never gets past checking, and no scene is loaded.
        Arrancar("");
        Assert.Equal("Checking for updates...", AssetLoader.instance.GetComponent<Text>().text);
        Assert.Null(Application.loadedLevelName);
    }
}
