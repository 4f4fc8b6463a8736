using System;
using System.Net;
using UnityEngine;

/// <summary>
/// Reads one cell of a sheet published as .tsv (http:// or file://) and hands it back with its
/// position, so that one callback can serve every cell.
/// </summary>
public class GoSheets : MonoBehaviour
{
    /// <summary>
    /// Column and row count from 1. A cell beyond its row or beyond the sheet comes back empty. A
    /// download that fails is logged and calls nothing back.
    /// </summary>
    public void GetCell(string url, AssetLoader.Posicion posicion, Action<string, int, int, string> callback)
    {
        string hoja;
        try
        {
            using (WebClient web = new WebClient())
                hoja = web.DownloadString(url);
        }
        catch (Exception e)
        {
            Debug.LogError("GoSheets: no se pudo descargar " + url + ": " + e.Message);
            return;
        }
        string[] filas = hoja.Split('\n');
        string[] celdas = posicion.fila <= filas.Length ? filas[posicion.fila - 1].TrimEnd('\r').Split('\t') : new string[0];
        callback(url, posicion.columna, posicion.fila, posicion.columna <= celdas.Length ? celdas[posicion.columna - 1] : "");
    }
}
