/*
 * Plays an ordered list of cutscene clips, then loads the next level. For each clip, BeginCutScene
 * toggles objects, switches camera and audio listener, starts the message and crossfades the
 * music. It then waits until currentID changes, which happens only through NextScene, called by
 * the clip's own Timeout when its time runs out. After that it hides the clip, applies the end
 * toggles and moves on. Skip goes straight to the level load.
 */
using UnityEngine;
using System.Collections;

public class CutsceneManager : MonoBehaviour
{
	[System.Serializable]
	public class ObjectToggle
	{
		public GameObject 	go;
		public bool 		isEnable = true;
	}
	
	[System.Serializable]
	public class Clip
	{
		public GameObject 		message;
		public AudioSource		audio;
		public float			audioStart;
		public Transform 		camera;
		public bool				fadeCameraIn;
		public bool				fadeCameraOut;
		public GameObject		toggleObject;
		public ObjectToggle[] 	toggleOnStart;
		public ObjectToggle[] 	toggleOnEnd;

		public float 			audioVolume = 0.2f;
		public float 			timeout = 5;
	}
	
	
	private GameObject skipButton;
	private GameObject nextButton;

	public GameObject loadingScreen;	
	public Clip[] clips;	
	public string nextLevel = "Bromville";


	/// <summary>
	/// Counts NextScene calls; BeginCutScene leaves a clip once this differs from the clip's
	/// starting ID, and Timeout compares it too.
	/// </summary>
	private int currentID;
	private AudioSource currentAudio;
	private GameObject currentCamera;
	/// <summary>
	/// Found by name in Start and reparented under each clip camera, so sound is heard from that
	/// view.
	/// </summary>
	private GameObject audioListener;
	
	void Start ()
	{
		skipButton = transform.FindChild("Skip").gameObject;
		nextButton = transform.FindChild("Next").gameObject;
		audioListener = GameObject.Find("AudioListener");

		// With an empty clip list the sequence never starts, so LoadLevel is not reached from
		// here.
		if (clips.Length >= 1)
		{
			StartCoroutine(BeginCutScene());
		}
		
		// prepare the fade effect
		NGUICameraFade.SetFade(1.0f);
		NGUICameraFade.fadeSpeed = 1.0f;
		
		WindowManager.Instance.Open(new GameObject("WindowManagerTemp"));
		WindowManager.Instance.Open(new GameObject("WindowManagerTemp"));
	}
	
	void OnDestroy()
	{
		WindowManager.Instance.UnRegisterAll();
	}

	void NextScene()
	{
		currentID++;
	}
	
	public int GetCurrentID()
	{
		return currentID;
	}

	void LoadLevel ()
	{
		if (loadingScreen != null)
		{
			loadingScreen.SetActive(true);
		}
		
		WindowManager.Instance.UnRegisterAll();
		
		// start the level loading
		Application.LoadLevelAsync(nextLevel);
	}

	void Skip()
	{
		LoadLevel();
	}
	
	IEnumerator BeginCutScene()
	{
		NGUICameraFade.SetFade(1.0f);
		yield return new WaitForSeconds(1.0f);

		int checkID = 0;
			
		// show each message in the cut scene
		foreach(Clip clip in clips)
		{
			if (checkID == 1) // hackish for level 2, wakeup, makes for slower fade down
			{
				NGUICameraFade.fadeSpeed = 2.0f;
			}
				
			Show(clip);
			
			// A clip whose timeout is zero or less never advances by itself and holds here until
			// NextScene is called.
			while(currentID == checkID)
			{
				yield return null;
			}
			
			Hide(clip);
			
			yield return new WaitForSeconds(1.25f);
			
			if(clip.toggleObject != null)
			{
				clip.toggleObject.SetActive(false);
			}
			
			if(clip.toggleOnEnd.Length > 0)
			{
				foreach(ObjectToggle objTog in clip.toggleOnEnd)
				{
					if(objTog.go != null)
					{
						objTog.go.SetActive(objTog.isEnable);
					}
				}
			}

			// Takes currentID as it is rather than adding one, so extra NextScene calls during a
			// clip shift IDs instead of skipping clips.
			checkID = currentID;
		}
		
		// the end!
		
		GetComponent<TweenAlpha>().Reset();
		// Plays the manager's own alpha tween backwards for the closing fade and gives it a second
		// before loading.
		GetComponent<TweenAlpha>().Play(false);
		
		yield return new WaitForSeconds(1.0f);
		
		LoadLevel();
	}
	
	void Show(Clip clip)
	{
		if (clip.toggleObject != null)
		{
			clip.toggleObject.SetActive(true);
		}
		
		if (clip.toggleOnStart.Length > 0)
		{
			foreach(ObjectToggle objTog in clip.toggleOnStart)
			{
				if (objTog.go != null)
				{
					objTog.go.SetActive(objTog.isEnable);
				}
			}
		}
		
		// show the associated camera
		if (clip.camera != null)
		{
			// set the transform of the parent
			audioListener.transform.parent = clip.camera.transform;
			audioListener.transform.localRotation = Quaternion.identity;
			audioListener.transform.localPosition = Vector3.zero;
							
			
			// Only one clip camera stays active; a clip without a camera leaves the previous
			// camera and the listener in place.
			if (currentCamera != null)
			{
				currentCamera.SetActive(false);
			}
			
			currentCamera = clip.camera.gameObject;
			currentCamera.SetActive(true);
		}
		
		if (clip.fadeCameraIn)
		{
			NGUICameraFade.FadeIn();
		}


		StartCoroutine(ShowMessage(clip.message));
		
		// fade out the current audio and fade in the new one
		if (clip.audio != null)
		{
			if (currentAudio != null)
			{
				StartCoroutine(FadeOut(currentAudio));
			}
			
			// FadeIn runs up to its first yield inside StartCoroutine, so volume is already 0 when
			// Play starts at audioStart.
			clip.audio.time = clip.audioStart;
			StartCoroutine(FadeIn(clip));
			clip.audio.Play();
			currentAudio = clip.audio;
		}
		
		// Each clip starts its own timeout; it records currentID first, so one that outlives its
		// clip cannot advance a later clip.
		StartCoroutine(Timeout(clip.timeout));
	}
	
	void Hide(Clip clip)
	{
		
		if (clip.fadeCameraOut)
		{
			NGUICameraFade.FadeOut();
		}
		
		StartCoroutine(HideMessage(clip.message));
	}

	IEnumerator ShowMessage(GameObject message)
	{
		if (message == null)
		{
			Debug.Log("Warning: no message found for cutscene clip");
			yield break;
		}
		
		message.SetActive(true);
		
		TweenAlpha ta = message.GetComponent<TweenAlpha>();
		
		if (ta != null)
		{
			ta.Play(true);
		}

	}

	IEnumerator HideMessage(GameObject message)
	{
		if (message == null)
		{
			yield break;
		}

 		TweenAlpha ta = message.GetComponent<TweenAlpha>();
		
		if (ta != null)
		{
			ta.Play(false);
		}

		yield return new WaitForSeconds(1.0f);
		
		message.SetActive(false);
	}
	
	IEnumerator FadeOut(AudioSource source)
	{
		while(source.volume > 0)
		{
			// Each frame Lerp closes 1.2 × deltaTime of the gap, about 2% at 60 fps, so volume
			// only nears 0; the snap below 0.05 ends the loop.
			source.volume = Mathf.Lerp(source.volume, 0, 1.2f * Time.deltaTime);
			
			if (source.volume < 0.05f)
			{
				source.volume = 0.0f;
			}
			
			yield return null;
		}
	}

	IEnumerator FadeIn(Clip clip)
	{
		clip.audio.volume = 0;

		while(clip.audio.volume < clip.audioVolume)
		{
			clip.audio.volume = Mathf.Lerp(clip.audio.volume, clip.audioVolume, 1.2f * Time.deltaTime);
			
			// Snapping at 95% ends the climb, e.g. a 0.2 target snaps once volume reaches 0.19.
			if (clip.audio.volume >= clip.audioVolume * 0.95f)
			{
				clip.audio.volume = clip.audioVolume;
			}
			
			yield return null;
		}
	}

	IEnumerator Timeout(float seconds)
	{
		int startID = currentID;
		
		if (seconds <= 0)
		{
			yield break;
		}
		
		yield return new WaitForSeconds(seconds);

		if (currentID == startID)
		{
			NextScene();
		}
	}
	
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.F10))
		{
			if (skipButton.activeSelf)
			{
				skipButton.SetActive(false);
				nextButton.SetActive(false);
			}
			else
			{
				skipButton.SetActive(true);
				nextButton.SetActive(true);
			}
		}
	}
}
