/*
 * Plays background music by track type, crossfading between randomly chosen tracks, and also
 * handles several view and debug hotkeys. Start applies the saved MusicVolume and starts init,
 * which groups tracks by type, gives each its own AudioSources and, one frame later, starts the
 * serialized playingTrackType. CrossFadeRandomTrack runs FadeOutTrack on the current track and
 * FadeInTrack on the new one as concurrent coroutines. Each fade writes its phase into the track's
 * state and quits at its next check once Stop, StopAll or another fade has changed it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MusicControl : MonoBehaviour
{
	[System.Serializable]
	public class MusicTrack
	{
		public TrackType type;
		public AudioClip preClip;
		public AudioClip clip;
		public AudioClip postClip;
		[HideInInspector] public AudioSource mainAudioSource;
		[HideInInspector] public AudioSource fadeAudioSource;
		public bool fadeVolume = false;
		[HideInInspector]public State state;
		public float targetVolume = 0.2f;
		
		public enum State
		{
			stop,
			fadeIn,
			play,
			fadeOut,
			pause
		}
	}
	
	public enum TrackType
	{
		none,
		ambient,
		tense,
		battle,
		loading
	}
	
	public static MusicControl Instance { get { return instance; } }
	static MusicControl instance;
	
	[SerializeField]
	private MusicTrack[] musicTracksArray;
	[SerializeField]
	TrackType playingTrackType = TrackType.none;
	MusicTrack currentTrack;
	/// <summary>
	/// Maps each type to all tracks of that type; it is filled once by init, so
	/// CrossFadeRandomTrack finds nothing before init runs.
	/// </summary>
	Dictionary<TrackType, List<MusicTrack>> musicCollection = new Dictionary<TrackType, List<MusicTrack>>();
	bool isSetup = false;

	AudioSource heartbeat;
	/// <summary>
	/// Target volume for every fade and the starting volume of new sources; SetVolume replaces it.
	/// </summary>
	float defaultVolume = 0.2f;
	[SerializeField]
	float fadeScale = 5f;
	/// <summary>
	/// Mute flag toggled by F10; while false, CrossFadeRandomTrack does nothing and
	/// GetCurrentTrackType reports none.
	/// </summary>
	bool isEnabled = true;
	
	void Awake(){
		instance = this;
	}
	
	// Use this for initialization
	void Start ()
	{
		// This runs before init creates any source, so with no current track SetVolume only stores
		// the value, and AddAudioSources then uses it as each source's starting volume.
		if(PlayerPrefs.HasKey("MusicVolume"))
			SetVolume(PlayerPrefs.GetFloat("MusicVolume"));
		
		Transform t = transform.FindChild("Heartbeat");
		if(t != null)
			heartbeat = t.GetComponent<AudioSource>();
		
		StartCoroutine(init());
	}
	
	IEnumerator init(){
		if(isSetup)
			yield break;
		
		
		
		foreach(MusicTrack track in musicTracksArray)
		{
			AddAudioSources(track);
			if(musicCollection.ContainsKey(track.type))
			{
				musicCollection[track.type].Add(track);
			}
			else
			{
				musicCollection.Add(track.type, new List<MusicTrack>());
				musicCollection[track.type].Add(track);
			}
		}
		
		yield return null;
		
		if(playingTrackType != TrackType.none)
			CrossFadeRandomTrack(playingTrackType);
		
		isSetup = true;
	}
	
	void AddAudioSources(MusicTrack track)
	{
		GameObject t = new GameObject(track.type.ToString()+"-"+track.clip.name);
		t.transform.parent = transform;
		track.mainAudioSource = t.AddComponent<AudioSource>();
		track.mainAudioSource.volume = defaultVolume;
		track.mainAudioSource.playOnAwake = false;
		track.mainAudioSource.loop = true;
		
		// A second, non-looping source exists only for tracks with an intro or outro clip; the
		// fade coroutines touch it only in those same cases.
		if(track.postClip != null || track.preClip != null)
		{
			t = new GameObject(track.type.ToString()+"-"+track.clip.name+"-fade");
			t.transform.parent = transform;
			track.fadeAudioSource = t.AddComponent<AudioSource>();	
			track.fadeAudioSource.volume = defaultVolume;
			track.fadeAudioSource.playOnAwake = false;
			track.fadeAudioSource.loop = false;
		}
	}
	
	public float currentVolume{
		get{
			// Requires a current track; reports the main source's volume, else a playing intro or
			// outro source's volume, else 0.
			if(currentTrack.mainAudioSource.isPlaying){
				return currentTrack.mainAudioSource.volume;
			}else if(currentTrack.fadeAudioSource != null && currentTrack.fadeAudioSource.isPlaying){
				return currentTrack.fadeAudioSource.volume;
			}else{
				return 0.0f;
			}
		}
	}
	
	public void CrossFadeRandomTrack(TrackType type)
	{
		// Requesting the type already current does nothing, even if another track of that type
		// exists; the int Random.Range excludes its maximum, so any list index can be picked.
		if(!musicCollection.ContainsKey(type) || !isEnabled)
			return;
			
		if(currentTrack != null && currentTrack.type == type)
			return;
			
		
		MusicTrack t = musicCollection[type][Random.Range(0, musicCollection[type].Count)];
		
		if(currentTrack != null)
			StartCoroutine(FadeOutTrack(currentTrack));
		StartCoroutine(FadeInTrack(t));
			
		currentTrack = t;
		playingTrackType = t.type;
	}
	
	IEnumerator FadeOutTrack(MusicTrack track)
	{
		// Skips a track that is already fading out, so repeated crossfades never run two fade-outs
		// on it.
		if(track == null || track.state == MusicTrack.State.fadeOut)
			yield break;
		
		track.state = MusicTrack.State.fadeOut;
		
		if(track.postClip != null)
		{
			track.fadeAudioSource.clip = track.postClip;
			track.fadeAudioSource.time = 0f;
			track.fadeAudioSource.Play();
			track.fadeAudioSource.volume = 0f;
			
			// Main volume falls and the outro rises each step. Example: fadeScale 5 and deltaTime
			// 0.02 give t 0.1, so main goes 0.2, 0.18, 0.162, once every 0.25 s; the snap below
			// 0.01 lets the loop end.
			while(track.mainAudioSource.volume > 0f && track.fadeAudioSource.volume < defaultVolume)
			{
				track.mainAudioSource.volume = Mathf.Lerp(track.mainAudioSource.volume, 0f, fadeScale * Time.deltaTime);
				track.fadeAudioSource.volume = Mathf.Lerp(track.fadeAudioSource.volume, defaultVolume, fadeScale * Time.deltaTime);
				if(track.mainAudioSource.volume < 0.01f)
					track.mainAudioSource.volume = 0f;
				yield return new WaitForSeconds(.25f);
				
				// A state change means Stop, StopAll or a fade-in on this track took over, so this
				// coroutine leaves volumes and state to it.
				if(track.state != MusicTrack.State.fadeOut)
					yield break;
			}			
			track.mainAudioSource.Pause();
		}
		else
		{
			while(track.mainAudioSource.volume > 0f)
			{
				track.mainAudioSource.volume = Mathf.Lerp(track.mainAudioSource.volume, 0f, fadeScale * Time.deltaTime);
				if(track.mainAudioSource.volume < 0.01f)
					track.mainAudioSource.volume = 0f;
				yield return new WaitForSeconds(.25f);
				
				if(track.state != MusicTrack.State.fadeOut)
					yield break;
			}
			track.mainAudioSource.Stop();
		}
		track.state = MusicTrack.State.stop;
	}
	
	IEnumerator FadeInTrack(MusicTrack track)
	{
		if(track == null || track.state == MusicTrack.State.fadeIn)
			yield break;
		
		track.state = MusicTrack.State.fadeIn;
		
		if(track.preClip != null)
		{
			track.fadeAudioSource.clip = track.preClip;
			track.fadeAudioSource.time = 0f;
			track.fadeAudioSource.Play();
			if(track.fadeVolume)
				track.fadeAudioSource.volume = 0f;
			else
				track.fadeAudioSource.volume = defaultVolume;
			
			// Without fadeVolume the intro starts at defaultVolume and this loop is skipped; with
			// it, the loop stops at 95% because Lerp only approaches its target.
			while(track.fadeAudioSource.volume < defaultVolume * 0.95f)
			{
				track.fadeAudioSource.volume = Mathf.Lerp(track.fadeAudioSource.volume, defaultVolume, fadeScale * Time.deltaTime);			
				yield return new WaitForSeconds(.25f);
				
				if(track.state != MusicTrack.State.fadeIn)
					yield break;
			}
			
			// The main clip starts after half the intro's length, then the next loop raises it
			// while lowering the intro.
			yield return new WaitForSeconds(track.fadeAudioSource.clip.length * .5f);
			if(track.state != MusicTrack.State.fadeIn)
				yield break;
			if(track.mainAudioSource.clip == null)
			{
				track.mainAudioSource.clip = track.clip;
				track.mainAudioSource.loop = true;
			}
			track.mainAudioSource.Play();
			if(track.fadeVolume)
				track.mainAudioSource.volume = 0f;
			else
				track.mainAudioSource.volume = defaultVolume;
			
			while(track.mainAudioSource.volume < defaultVolume * 0.95f)
			{
				track.mainAudioSource.volume = Mathf.Lerp(track.mainAudioSource.volume, defaultVolume, fadeScale * Time.deltaTime);
				track.fadeAudioSource.volume = Mathf.Lerp(track.fadeAudioSource.volume, 0f, fadeScale * Time.deltaTime);
				yield return new WaitForSeconds(.25f);
				
				if(track.state != MusicTrack.State.fadeIn)
					yield break;
			}
			
			track.fadeAudioSource.Pause();
		}
		else
		{
			if(track.mainAudioSource.clip == null)
			{
				track.mainAudioSource.clip = track.clip;
				track.mainAudioSource.loop = true;
			}
			// Without an intro, the main clip restarts from its beginning.
			track.mainAudioSource.time = 0f;
			track.mainAudioSource.Play();
			
			if(track.fadeVolume)
				track.mainAudioSource.volume = 0f;
			else
				track.mainAudioSource.volume = defaultVolume;
			
			while(track.mainAudioSource.volume < defaultVolume * 0.95f)
			{
				track.mainAudioSource.volume = Mathf.Lerp(track.mainAudioSource.volume, defaultVolume, fadeScale * Time.deltaTime);
				yield return new WaitForSeconds(.25f);
				
				if(track.state != MusicTrack.State.fadeIn)
					yield break;
			}
		}
		track.state = MusicTrack.State.play;
	}
	
	/// <summary>
	/// Stops the current track at once with no fade; setting state to stop makes any fade coroutine
	/// on it quit at its next check.
	/// </summary>
	public void Stop()
	{
		if(currentTrack == null)
			return;
		
		currentTrack.state = MusicTrack.State.stop;
		
		if(currentTrack.fadeAudioSource != null)
		{
			currentTrack.fadeAudioSource.Stop();
			currentTrack.fadeAudioSource.volume = 0f;
			currentTrack.fadeAudioSource.time = 0f;
		}
		currentTrack.mainAudioSource.Stop();
		currentTrack.mainAudioSource.volume = 0f;
		currentTrack.mainAudioSource.time = 0f;
	}

	/// <summary>
	/// Silences every track and clears currentTrack, so the next CrossFadeRandomTrack plays even
	/// when its type matches the last one.
	/// </summary>
	public void StopAll(){
		foreach(MusicTrack track in musicTracksArray){
			track.state = MusicTrack.State.stop;
		
			if(track.fadeAudioSource != null)
			{
				track.fadeAudioSource.Stop();
				track.fadeAudioSource.volume = 0f;
				track.fadeAudioSource.time = 0f;
			}
			track.mainAudioSource.Stop();
			track.mainAudioSource.volume = 0f;
			track.mainAudioSource.time = 0f;
		}
		
		currentTrack = null;
	}

	/// <summary>
	/// Applies the new volume at once only to sources that are playing; stopped ones pick it up on
	/// their next fade.
	/// </summary>
	public void SetVolume(float volume){
		defaultVolume = volume;
		if(currentTrack == null)
			return;
		
		if(currentTrack.fadeAudioSource && currentTrack.fadeAudioSource.isPlaying)
			currentTrack.fadeAudioSource.volume = volume;
		if(currentTrack.mainAudioSource.isPlaying)
			currentTrack.mainAudioSource.volume = volume;
	}

	public TrackType GetCurrentTrackType(){
		if(currentTrack == null || !isEnabled)
			return TrackType.none;
		return currentTrack.type;
	}
	
	void Update(){
		if(Input.GetKeyDown(KeyCode.F12) || Input.GetKeyDown(KeyCode.SysReq)){
			TakeSceenshot();
		}
		
		if(Input.GetKeyDown(KeyCode.F3)){
			GameObject mapShot = Recursive.FindFirstOfType("MapShotCamera", typeof(GameObject)) as GameObject;
			if(mapShot != null){
				// The map view toggles only when it is already showing or WindowManager.count is
				// 0.
				if(mapShot.activeSelf || WindowManager.count == 0){
					GameObject mainCamera = GameObject.Find("Main Camera");
					
					bool shouldEnable = mainCamera.GetComponent<FollowTrackingCamera>().ToggleMapCamera();
					
					//Disable NGUI;
					Camera nguiCamera = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("NGUI"));
					nguiCamera.enabled = shouldEnable;
					
					TweenPosition mapCamPos = mapShot.GetComponent<TweenPosition>();
					if(mapCamPos != null)
						mapCamPos.Reset();
					if(shouldEnable && Input.GetKey(KeyCode.RightShift) && mapCamPos != null){
						mapCamPos.Play();
					}
					
					iTweenEvent shotFade = mapShot.GetComponent<iTweenEvent>();
					if(shotFade != null){
						if(mapShot.activeSelf){
							shotFade.Play();
						}else{
							shotFade.Stop();
						}
					}
				}
			}
		}
		
		//Mute
		if(Input.GetKeyUp(KeyCode.F10)){
			// Unmuting restarts playingTrackType, which StopAll leaves unchanged, so the last type
			// resumes with a newly picked track.
			isEnabled = isEnabled == true ? false : true;
			if(isEnabled)
				CrossFadeRandomTrack(playingTrackType);
			else
				StopAll();
		}
		
		if(Input.GetKeyUp(KeyCode.F11)){
			Camera nguiCamera = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("NGUI"));
			// Enables the ScreenLogo when the NGUI camera is hidden and disables it when the
			// camera is shown.
			if(nguiCamera.enabled){
				nguiCamera.enabled = false;
				ScreenLogo sl = Camera.main.GetComponent<ScreenLogo>();
				if(sl != null)
					sl.enabled = true;
			}else{
				nguiCamera.enabled = true;
				ScreenLogo sl = Camera.main.GetComponent<ScreenLogo>();
				if(sl != null)
					sl.enabled = false;
			}
		}
		
		if(Input.GetKeyDown(KeyCode.F2)){
			
			FollowTrackingCamera ftc = Camera.main.GetComponent<FollowTrackingCamera>();
			if(ftc != null){
				// While following the player, the listener moves onto the camera before the
				// raycast, so it stays there even if the ray hits nothing; otherwise, F2 returns
				// the camera and listener to Player.
				if(ftc.target.tag == "Player"){
					Transform listener = GameObject.Find("AudioListener").transform;
					listener.parent = Camera.main.transform;
					listener.localPosition = Vector3.zero;
					listener.localRotation = Quaternion.identity;
					
					Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
					RaycastHit hit;
					LayerMask layerMask = ((1 << LayerMask.NameToLayer("Default")) | (1 << LayerMask.NameToLayer("Agents")));
					
					if(Physics.Raycast(ray, out hit, 200, layerMask))
					{
						ftc.target = hit.transform;
										
					}
				}else{
					ftc.target = GameObject.Find("Player").transform;
					Transform listener = GameObject.Find("AudioListener").transform;
					listener.parent = ftc.target;
					listener.localPosition = Vector3.zero;
					listener.localRotation = Quaternion.identity;
				}
			}
		}
	}
	
	public void TakeSceenshot(){
		// The timestamp uses hyphens and an underscore rather than colons so it can form part of a
		// file name under persistentDataPath.
		string screenShotName = Application.persistentDataPath+"/screenshot-"+System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss")+".png";
		print("Took Screenshot: "+screenShotName);
		Application.CaptureScreenshot(screenShotName);
	}
	
	public void Status(){
		foreach(List<MusicTrack> tracks in musicCollection.Values){
			foreach(MusicTrack mt in tracks){
				Debug.Log("Track: "+mt.clip.name+" Status: "+mt.state.ToString()+" isPlaying:"+mt.mainAudioSource.isPlaying);
			}
		}
	}

	/// <summary>
	/// Needs the singleton and its Heartbeat child; a positive percent becomes the volume, which
	/// AudioSource keeps within 0 to 1, and zero or less stops the sound.
	/// </summary>
	public static void Heartbeat(float percent){
		if(percent > 0f){			
			if(!instance.heartbeat.isPlaying)
				instance.heartbeat.Play();
			instance.heartbeat.volume = percent;
		}else{
			instance.heartbeat.Stop();
		}
	}
}
