using UnityEngine;
using UnityEngine.UI;

public class showtest : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnPress(bool isPressed){
		if(isPressed){
			AdManager.instance.mostrar_interstitial();
		}	
	}

	void OnEnable(){
		AdManager.OnVideoEnd += imprimir;
	}

	void imprimir(){
		print ("yooooooooooooooooooooooooooooooo");
	}

	/// <summary>
	/// Remove the handler so the static event stops calling this object once disabled.
	/// </summary>
	void OnDisable(){
		AdManager.OnVideoEnd -= imprimir;
	}
}
