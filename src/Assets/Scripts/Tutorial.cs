/*
 * Shows tutorial tip images when OnTutorial is raised and slows the game almost to a stop while a
 * tip is on screen. Tapping the tip resumes the game. A "don't show" toggle, shown over the
 * current tip, turns tips off, and that choice is saved in PlayerPrefs under "ShouldShowTips".
 * Start must build the buttons before any ShowTip call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Tutorial : MonoBehaviour {
	public UIToolkit textToolkit;
	public UIToolkit tipsToolkit;
	public UIToolkit controlsToolkit;
	
	public List<GameObject> tipObjects;
	private List<UIButton> tips;
	private UIToggleButton dontShow;
	
	private bool shouldShowTips;
	
	void OnEnable(){
		EventManager.OnTutorial += ShowTip;
	}
	
	void OnDisable(){
		EventManager.OnTutorial -= ShowTip;
	}
	
	void Start () {
		// A missing key reads as an empty string, so tips show unless "false" was saved.
		shouldShowTips = PlayerPrefs.GetString("ShouldShowTips") != "false";
		tips = new List<UIButton>();
		for(int i = 0; i < tipObjects.Count; i++){
			GameObject currentTip = tipObjects[i];
			// The tip at list index i uses the image Tip{i+1}.png.
			string theBox = string.Format("Tip{0}.png", tipObjects.IndexOf(currentTip) + 1);
			UIButton box = UIButton.create(tipsToolkit, theBox, theBox, 0, 0);
			box.centerize();
			box.positionCenter();
			box.onTouchDown += 	OnTipDown;
			box.hidden = true;
			box.zIndex = 2;	
			tips.Add(box);
		}
		dontShow = UIToggleButton.create(tipsToolkit, "uncheck.png", "check.png", "check.png", 0, 0);
		dontShow.centerize();
		dontShow.positionCenter();
		dontShow.selected = false;
		dontShow.onToggle += OnDontShowDown;
		dontShow.hidden = true;
		dontShow.zIndex = 1;
	}
	
	void ShowTip(int tipNumber){
		if(shouldShowTips){
			AudioListener.pause = true;
			dontShow.hidden = false;
			// Parenting the toggle to the shown tip places it at a fixed offset inside that tip.
			dontShow.parentUIObject = tips[tipNumber];
			dontShow.pixelsFromTopLeft(16, 270);
			tips[tipNumber].hidden = false;
			// WaitForSeconds counts scaled time, so at a time scale of 0.0001 the 0.00005 s wait
			// in PauseGame takes about 0.5 real seconds before the scale drops to 0.000001.
			Time.timeScale = 0.0001f;
			tips[tipNumber].scaleFromTo(0.00005f, new Vector3(0,0,1), new Vector3(1,1,1), Easing.Quartic.easeIn);
			StartCoroutine(PauseGame(tips[tipNumber]));
		}
	}
	
	/// <summary>
	/// Only updates the flag; OnTipDown writes it to storage.
	/// </summary>
	void OnDontShowDown(UIToggleButton sender, bool selected){
		shouldShowTips = !selected;
		
	}
	
	void OnTipDown(UIButton sender){
		StartCoroutine(StartGame(sender));
		dontShow.hidden = true;
		
		Debug.Log(shouldShowTips);
		if(!shouldShowTips){
			// Only "false" is ever written, so once saved the tips stay off.
			PlayerPrefs.SetString("ShouldShowTips", "false");
		}
	}
	
	IEnumerator StartGame(UIButton sender){
		Time.timeScale = 0.0001f;
		sender.scaleFromTo(0.00005f, new Vector3(1,1,1),  new Vector3(0,0,1), Easing.Quartic.easeIn);
		// At a time scale of 0.0001, 0.00015 scaled seconds is about 1.5 real seconds. After that
		// the tip is hidden and normal time and audio resume.
		yield return new WaitForSeconds(0.00015f);
		sender.hidden = true;
		AudioListener.pause = false;
		Time.timeScale = 1f;
	}
	
	IEnumerator PauseGame(UIButton button){
		yield return new WaitForSeconds(0.00005f);
		Time.timeScale = 0.000001f;
	}
}
