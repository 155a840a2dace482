/*
 * Acts as a static event hub through which game objects talk without holding references to each
 * other, one delegate type and static event per kind of message. A publisher calls the matching
 * internal Fire method, which invokes every subscribed handler in the order they were added.
 * Components subscribe in OnEnable and unsubscribe in OnDisable, as Points and Tutorial do.
 * Because the events are static they outlive scenes, so a handler that is never removed keeps
 * being called. C# only lets the declaring class invoke an event, so other classes must raise
 * these through the Fire methods.
 */
using UnityEngine;

public static class EventManager {
	
	#region Delegates
	
	/// <summary>
	/// Carries a points delta to add, while OnPoints below carries the running total after the
	/// addition.
	/// </summary>
	public delegate void AddPointsHandler(int points);
	public static event AddPointsHandler OnAddPoints;
	
	public delegate void SetRPMHandler(EngineStatus status);
	public static event SetRPMHandler OnSetRPM;
	
	public delegate void FinishedHandler();
	public static event FinishedHandler OnFinished;
	
	public delegate void ClearedGateHandler(int gateCleared);
	public static event ClearedGateHandler OnClearedGate;
	
	public delegate void SetSpawnHandler(Vector3 position);
	public static event SetSpawnHandler OnSetSpawn;
	
	public delegate void BrakingHandler();
	public static event BrakingHandler OnBraking;
	
	public delegate void ThrottleHandler(float value);
	public static event ThrottleHandler OnThrottle;
	
	public delegate void ReverseHandler();
	public static event ReverseHandler OnReverse;
	
	public delegate void RolloverHandler();
	public static event RolloverHandler OnRollover;
	
	public delegate void WheelsInContactHandler(int wheelsInContact);
	public static event WheelsInContactHandler OnWheelsInContact;

	public delegate void PausedHandler(bool pause);
	public static event PausedHandler OnPaused;
	
	public delegate void StartedHandler();
	public static event StartedHandler OnStarted;
	
	public delegate void WinchHandler(bool attached);
	public static event WinchHandler OnWinch;
	
	public delegate void WinchReelHandler(bool reelIn);
	public static event WinchReelHandler OnWinchReel;
	
	/// <summary>
	/// Raised by Points.AddPoints with the new total, so listeners can show the score without
	/// keeping their own sum.
	/// </summary>
	public delegate void PointsHandler(int points);
	public static event PointsHandler OnPoints;
	
	public delegate void ResetHandler();
	public static event ResetHandler OnReset;
	
	public delegate void NextTrackHandler();
	public static event NextTrackHandler OnNextTrack;
	
	/// <summary>
	/// Raised by FireHideTurnAround; the argument says whether the turn-around prompt should be
	/// hidden.
	/// </summary>
	public delegate void TurnAroundShowHandler(bool shouldHide);
	public static event TurnAroundShowHandler OnTurnAround;
	
	public delegate void ResetPressedHandler();
	public static event ResetPressedHandler OnResetPressed;
	
	public delegate void TimeHandler(float time);
	public static event TimeHandler OnTime;

	/// <summary>
	/// The tip number is used by Tutorial.ShowTip as a zero-based index into its list of tips.
	/// </summary>
	public delegate void TutorialHandler(int tipNumber);
	public static event TutorialHandler OnTutorial;
	
	public delegate void DamageHandler(int damage);
	public static event DamageHandler OnDamage;
	
	#endregion
	
	#region Handlers
	
	#region Level Based
	/// <summary>
	/// Each Fire method checks for null first, because invoking an event with no subscribers throws
	/// a NullReferenceException; with no listeners the call does nothing.
	/// </summary>
	internal static void FireAddPoints(int points){
		if(OnAddPoints != null){
			OnAddPoints(points);
		}
	}
	
	internal static void FireSetRPM(EngineStatus status){
		if(OnSetRPM != null){
			OnSetRPM(status);
		}
	}
	
	internal static void FireFinished(){
		if(OnFinished != null){
			OnFinished();
		}
	}
	
	internal static void FireClearedGate(int gateCleared){
		if(OnClearedGate != null){
			OnClearedGate(gateCleared);
		}
	}
	
	internal static void FireSetSpawn(Vector3 position){
		if(OnSetSpawn != null){
			OnSetSpawn(position);
		}
	}
	
	internal static void FireBraking(){
		if(OnBraking != null){
			OnBraking();
		}
	}
	
	internal static void FireThrottle(float value){
		if(OnThrottle != null){
			OnThrottle(value);
		}
	}
	
	internal static void FireReverse(){
		if(OnReverse != null){
			OnReverse();
		}
	}
	
	internal static void FireRollover(){
		if(OnRollover != null){
			OnRollover();
		}
	}
	
	internal static void FireWheelsInContact(int wheelInContact){
		if(OnWheelsInContact != null){
			OnWheelsInContact(wheelInContact);
		}
	}
	
	internal static void FirePaused(bool pause){
		if(OnPaused != null){
			OnPaused(pause);
		}
	}
	
	internal static void FireStarted(){
		if(OnStarted != null){
			OnStarted();
		}
	}
	
	internal static void FireWinch(bool attached){
		if(OnWinch != null){
			OnWinch(attached);
		}
	}
	
	internal static void FireWinchReel(bool reelIn){
		if(OnWinchReel != null){
			OnWinchReel(reelIn);
		}
	}
	
	internal static void FirePoints(int points){
		if(OnPoints != null){
			OnPoints(points);
		}
	}
	
	internal static void FireReset(){
		if(OnReset != null){
			OnReset();
		}
	}
	
	internal static void FireNextTrack(){
		if(OnNextTrack != null){
			OnNextTrack();
		}
	}
	
	/// <summary>
	/// Raises OnTurnAround even though the method and event names differ.
	/// </summary>
	internal static void FireHideTurnAround(bool shouldHide){
		if(OnTurnAround != null){
			OnTurnAround(shouldHide);
		}
	}
	
	internal static void FireResetPressed(){
		if(OnResetPressed != null){
			OnResetPressed();
		}
	}
	
	internal static void FireTime(float time){
		if(OnTime != null){
			OnTime(time);
		}
	}
	
	internal static void FireTutorial(int tipNumber){
		if(OnTutorial != null){
			OnTutorial(tipNumber);
		}
	}
	
	/// <summary>
	/// The damage value is passed on unchanged, and no range is checked here.
	/// </summary>
	internal static void FireDamage(int damage){
		if(OnDamage != null){
			OnDamage(damage);
		}
	}
	#endregion
	
	#endregion
}
