/*
 * Keeps one persistent object that restores normal time scale, then loads a named scene or reloads
 * the current one.
 */
using UnityEngine;

public class SALevelLoader : SA_Singleton<SALevelLoader> {

	Texture2D bg;

	void Awake() {
		DontDestroyOnLoad(gameObject);
	}
	
	public void LoadLevel(string name) {
		// Time scale survives scene loads, so any pause must be cleared first.
		Time.timeScale = 1;
		Application.LoadLevel(name);
	}
	public void Restart() {
		Time.timeScale = 1;
		Application.LoadLevel(Application.loadedLevelName);
	}
}
