/*
 * Shows a full-screen logo, starts the Swarm service and registers a login listener that loads the
 * main menu after a successful login. Separately, a coroutine loads the main menu after 3 seconds
 * whatever the login state, so the splash never waits on login.
 */
using UnityEngine;
using System.Collections;

public class Splash : MonoBehaviour {
	/// <summary>
	/// These status codes are compared against the value passed to the login listener.
	/// </summary>
	private const int LoginResultRequest = 1;
	private const int LoginResultUserCanceled = 2;
	private const int LoginResultSucceeded = 3;
	private const int LoginResultUserLoggedOut = 4;

	public GUITexture logo;

	// Use this for initialization
	void Start () {
		// Centres a screen-sized rectangle on the texture; for example, an 800x480 screen gives
		// (-400, -240, 800, 480).
		logo.pixelInset = new Rect(-Screen.width / 2, -Screen.height / 2, Screen.width, Screen.height);
		if(Swarm.isEnabled()){
			Debug.Log ("Is enabled");
		}else
		{			
			Debug.Log ("Is not enabled");			
		}
		SwarmLoginManager.addLoginListener((status) => {
			if(status == LoginResultSucceeded){	
				Application.LoadLevel((int)Level.MainMenu);							
			}else if(status == LoginResultRequest){
				Debug.Log("login started!");
			}else if(status == LoginResultUserCanceled){
				Debug.Log("login canceled!");
			}else if(status == LoginResultUserLoggedOut){
				Debug.Log("user logged out!");				
			}
		});
		Swarm.init(0, "YOUR_SWARM_APP_KEY");
		StartCoroutine(LoadMenu());
	}
	
	IEnumerator LoadMenu(){
		yield return new WaitForSeconds(3);
		Application.LoadLevel((int)Level.MainMenu);
	}
}
