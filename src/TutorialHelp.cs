/*
 * Runs a paged help overlay that pauses the game. StartTutorial saves Time.timeScale, sets it to
 * zero, registers with WindowManager, plays the object's UITweeners forward and shows the first
 * entry of screensArray. Key presses then page forward until the last screen, where StopTutorial
 * plays the tweens in reverse and restores the time scale. After half a second of real time it
 * hides the screen and help text and unregisters. isRunning is set at the very start of opening
 * and cleared only at the end of closing.
 */
using UnityEngine;
using System.Collections;

public class TutorialHelp : MonoBehaviour {

	public GameObject[] screensArray;
	public GameObject helpText;
	
	/// <summary>
	/// Holds the time scale from before the tutorial, so closing resumes at the game's earlier
	/// speed.
	/// </summary>
	private float timeScale;
	private bool isRunning;
	private int screenID;
	private UITweener[] tweens;
	
	void Start()
	{
		tweens = GetComponents<UITweener>();
	}
	
	void OnEnable()
	{
	}
	
	void OnDisable()
	{
		// Close deactivates the object only while it is still registered; once StopTutorialLoop
		// has unregistered it, this call returns false and does nothing.
		WindowManager.Instance.Close (gameObject);
	}
	
	void Update()
	{
		// Help opens the tutorial only when no window is registered. While it runs, Cancel stops
		// it on its release and any other key advances.
		if ( RBInput.GetButtonDown("Game Help") && ( ! isRunning) && ( WindowManager.count == 0f) )
		{
			StartTutorial();
		}
		else if ( isRunning )
		{
			if ( RBInput.GetButtonUp("Cancel") )
			{
				StopTutorial ();
			}
			else if ( Input.anyKeyDown && ( ! RBInput.GetButtonDown("Cancel") ) )
			{
				// Cancel presses are excluded so that the press which ends the tutorial on its
				// release does not also page forward.
				NextScreen ();
			}
		}
	}
	
	void NextScreen()
	{
		// On the last screen, e.g. screenID 2 in a three-screen array, 2 + 1 >= 3 stops the
		// tutorial instead of advancing.
		if ( screenID + 1 >= screensArray.Length )
		{
			StopTutorial ();
			return;
		}
		
		NGUITools.SetActive (screensArray[screenID], false);
		screenID++;
		NGUITools.SetActive (screensArray[screenID], true);
	}
	
	IEnumerator StopTutorialLoop()
	{
		foreach( UITweener t in tweens ) {
			t.Play (false);      
		}
		Time.timeScale = timeScale;
		// The half-second wait runs on real time and gives the reverse tweens that long before the
		// screens are hidden.
		float start = Time.realtimeSinceStartup;
		while( Time.realtimeSinceStartup < start + 0.5f )
		{
			yield return null;
		}				
		
		NGUITools.SetActive (screensArray[screenID], false);
		NGUITools.SetActive (helpText, false);
		screenID = 0;
		WindowManager.Instance.UnRegister (gameObject);		
		isRunning = false;
	}
	
	public void StopTutorial()
	{
		if ( ! isRunning ) return;
		StartCoroutine( StopTutorialLoop() ); 
	}
	
	public void StartTutorial()
	{
		if ( isRunning ) return;
		StartCoroutine( StartTutorialLoop() );
	}
	
	IEnumerator StartTutorialLoop()
	{
		isRunning = true;
		timeScale = Time.timeScale;
		Time.timeScale = 0f;
		
		WindowManager.Instance.Open (gameObject);
		
		screenID = 0;
		foreach(UITweener t in tweens) {
			t.Reset ();
			t.Play (true);
		}
		NGUITools.SetActive (helpText, true);
		NGUITools.SetActive (screensArray[screenID], true);
		
		// Uses realtimeSinceStartup because Time.timeScale is zero here, so scaled time would not
		// advance.
		float start = Time.realtimeSinceStartup;
		while( Time.realtimeSinceStartup < start + 0.5f )
		{
			yield return null;
		}						
	}
}
