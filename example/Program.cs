// The start: plays the engine's part. It builds the loading scene as the editor sets it up, runs its
// frames, then taps the menu's button once for each line of standard input.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Programa
{
    /// <summary>
    /// The loading scene: AdManager, the inactive ad objects, the loader with its label and the
    /// menu's button. Returns the button.
    /// </summary>
    public static GameObject ConstruirEscena(string url, string escena, bool pro)
    {
        AdManager adManager = new GameObject("AdManager").AddComponent<AdManager>();
        adManager.PRO_VERSION = pro;
        adManager.GO_ads = new GameObject("Publicidad");
        adManager.GO_ads.SetActive(false);
        adManager.GO_ads.AddComponent<StartAppManager>().banner = new StartAppManager.Banner
        {
            Type = StartApp.StartAppWrapper.BannerType.STANDARD,
            Position = StartApp.StartAppWrapper.BannerPosition.BOTTOM
        };

        GameObject cargador = new GameObject("AssetLoader");
        Text estado = cargador.AddComponent<Text>();
        cargador.AddComponent<GoSheets>();
        AssetLoader loader = cargador.AddComponent<AssetLoader>();
        loader.URL_publicidad = url;
        loader.Scene_name = escena;
        typeof(AssetLoader).GetField("labelEstado", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(loader, estado);

        GameObject boton = new GameObject("Boton");
        boton.AddComponent<showtest>();
        return boton;
    }

    public static void Main(string[] args)
    {
        string[] valores = args.Where(a => a != "--pro").ToArray();
        GameObject boton = ConstruirEscena(valores.ElementAtOrDefault(0) ?? "", valores.ElementAtOrDefault(1) ?? "", args.Contains("--pro"));
        Engine.Frames(5);

        Console.WriteLine("Estado: " + AssetLoader.instance.GetComponent<Text>().text);
        Console.WriteLine("Escena cargada: " + Application.loadedLevelName);
        foreach (FieldInfo campo in typeof(AdManager).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(c => c.FieldType != typeof(GameObject)))
            Console.WriteLine(campo.Name + ": " + campo.GetValue(AdManager.instance));

        while (Console.ReadLine() != null)
        {
            boton.SendMessage("OnPress", true);
            Engine.Frames(3);
        }
    }
}
