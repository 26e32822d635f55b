/*
 * Drives a legacy Animation component from a ToonState. Callers set a state through SetState, set
 * toonState directly, or trigger RandomMeleeAttack. Each frame, Update plays any state that
 * changed from outside; for movement states it estimates speed from how far the transform moved
 * and picks walk, run or sprint. When nothing plays it falls back to an idle clip. Clips left
 * unassigned are found at Start by searching the model's state names.
 */
using UnityEngine;
using System.Collections.Generic;

public class SetAniState : MonoBehaviour {
	public Animation myAnimation;
	public ToonState toonState;
	/// <summary>
	/// The state whose clip was last crossfaded; a difference from toonState marks a state set from
	/// outside and not yet played.
	/// </summary>
	private ToonState lastState;
	public Transform meleeWeapon;
	public Transform rangedWeapon;
	
	//Movement clips
	public AnimationClip idle;
	public AnimationClip walk;
	public AnimationClip sprint;
	public AnimationClip run;
	public AnimationClip jump;
	
	//attack cips
	public AnimationClip[] melee_attack;
	public AnimationClip melee_idle;
	public AnimationClip[] ranged_attack;
	public AnimationClip ranged_idle;
	
	//other clips
	public AnimationClip[] die;
	public AnimationClip[] hit;
	
	//speed modifiers
	public float runSpeed = 3;
	public float sprintSpeed = 5;
	public float rangedAttackSpeed = 2.0f;
	public float meleeAttackSpeed = 1.0f;
	
	
	
	private Transform myTransform;
	
	private Vector3 lastPosition;
	private float lastSpeed;
	
	private bool isUsingMelee = false;
	
	
	private bool isInitalized = false;
	
	
	public bool IsUsingMelee(){
		return isUsingMelee;
	}
	
	void Start () {
		toonState = ToonState.idle;
		if(myAnimation == null){
			myAnimation = (Animation)GetComponent(typeof(Animation));
		}
		myTransform = transform;
		lastPosition = transform.position;
		
		InitClips();
		
		SetAttackSpeeds(meleeAttackSpeed, rangedAttackSpeed);
		
		// isUsingMelee starts false, so this passes true and the character starts with the melee
		// weapon shown and the ranged one hidden.
		ToggleWeapon((isUsingMelee)? false: true);
	}
	
	public void SetAttackSpeeds(float meleeSpeed, float rangedSpeed){
		// A model without attack states leaves melee_attack holding one null.
		if(melee_attack.Length > 0 && melee_attack[0] != null){
			meleeAttackSpeed = meleeSpeed;
			foreach(AnimationClip clip in melee_attack){
				// Speed is set on each clip's AnimationState, looked up by clip name, so the clip
				// must exist as a state on myAnimation.
				myAnimation[clip.name].speed = meleeAttackSpeed;
			}
		}
		if(ranged_attack.Length >0 ){
			rangedAttackSpeed = rangedSpeed;
			foreach(AnimationClip clip in ranged_attack){
				myAnimation[clip.name].speed = rangedAttackSpeed;
			}
		}
	}
	
	public void SetState(ToonState newState ){
		AnimationClip newClip = null;
		
		// Asking for the state whose clip is playing does nothing, so a playing clip is not
		// restarted every frame. A state set on toonState from outside is played by Update.
		if(newState == lastState)
			return;
		
		switch (newState){

			case ToonState.idle:
			case ToonState.build:
				newClip = idle;
				break;
			
			case ToonState.walk:
				newClip = walk;
				break;
			
			case ToonState.sprint:
				newClip = sprint;
				break;
			
			case ToonState.run:
				newClip = run;
				break;
			
			case ToonState.jump:
				newClip = jump;
				break;
			
			case ToonState.attack:
			// Both attack states play a random melee clip after showing the melee weapon.
			case ToonState.attack_melee:
				ToggleWeapon(true);
				newClip = melee_attack[Random.Range(0,melee_attack.Length)];
				break;
			
			case ToonState.attack_ranged:
				ToggleWeapon(false);
				newClip = ranged_attack[Random.Range(0,ranged_attack.Length)];
				break;
			
			case ToonState.hit:
				newClip = hit[Random.Range(0,hit.Length)];
				break;
			
			case ToonState.die:
				newClip = die[Random.Range(0,die.Length)];
				break;

		}
		
		// When no clip is found, toonState and lastState stay as they were, so a state set from
		// outside is retried on every Update.
		if(newClip != null){
			myAnimation.CrossFade(newClip.name);
			toonState = newState;
			lastState = newState;
		}
	}
	
	public void ToggleWeapon(bool isMelee){
		if(isMelee == isUsingMelee){
			return;
		}
		
		isUsingMelee = isMelee;
		if(meleeWeapon != null){
			meleeWeapon.gameObject.SetActive(isUsingMelee);
		}
		if(rangedWeapon != null){
			rangedWeapon.gameObject.SetActive((isUsingMelee)? false: true);
		}
	}
	
	/// <summary>
	/// After an attack, this plays the idle clip for that weapon, falling back to the plain idle
	/// clip when none is set. It always records idle, so the next SetState call for idle is
	/// ignored.
	/// </summary>
	public void SetIdle(){
		AnimationClip newClip = null;
		if(toonState == ToonState.idle)
			return;

		switch(toonState){
			case ToonState.attack_melee:
				newClip = melee_idle;
				break;
			case ToonState.attack_ranged:
				newClip = ranged_idle;
				break;
			default:
				newClip = idle;
				break;
		}
		
		if(newClip == null){
			newClip = idle;
		}
		
		if(newClip != null){
			myAnimation.CrossFade(newClip.name);
		}
		
		toonState = ToonState.idle;
		lastState = ToonState.idle;
	}
	
	void Update () {
		// Once dying, the state is frozen and the death clip is not interrupted.
		if(toonState == ToonState.die)
			return;
		
		
		if(lastState != toonState){
			SetState(toonState);	
		}else if (toonState <= ToonState.run){
			float distance =  Vector3.Distance(lastPosition, myTransform.position);
			// Blends towards the raw speed by deltaTime × 7 per frame. At 60 fps the factor is
			// about 0.117, so moving 0.1 in one frame (raw speed 6) from rest gives about 0.7.
			float speed = Mathf.Lerp(lastSpeed, distance/Time.deltaTime, Time.deltaTime * 7);
			// A falling speed under 0.2 snaps to zero, so the blend does not leave a long tail
			// that keeps the walk clip playing.
			if(speed < lastSpeed && speed <0.2){
				speed = 0;
			}
		
			lastSpeed = speed;
			lastPosition = myTransform.position;
		
			// With the defaults, 5 or more sprints, 3 or more runs, and above 0.1 walks.
			if(speed >= sprintSpeed){
				SetState(ToonState.sprint);
			}else if (speed >= runSpeed){
				SetState(ToonState.run);
			}else if(speed > 0.1f){
				SetState(ToonState.walk);
			}else{
				SetState(ToonState.idle);
			}
		}
		
		// Non-looping clips such as attacks and hits stop on their own; this returns the character
		// to idle afterwards.
		if( !myAnimation.isPlaying ){
			SetIdle();
		}
			
	}
	
	public string GetPlayingClip(){
		foreach( AnimationState state in myAnimation){
			if(myAnimation.IsPlaying(state.name)){
				return state.name;
			}
		}
		
		return string.Empty;
	}

	private void InitClips(){
		if(isInitalized)
			return;
		
		if(idle == null){
			// FindClipsNamed never returns an empty array, so [0] yields either a clip or null.
			idle = FindClipsNamed("idle")[0];
		}
		if(walk == null){
			walk = FindClipsNamed("walk")[0];
		}
		if(run == null ){
			run = FindClipsNamed("run")[0];
		}
		if(sprint == null){
			sprint = FindClipsNamed("sprint")[0];
			if(sprint == null){
				sprint = FindClipsNamed("run fast")[0];
			}
			if(sprint == null){
				sprint = run;
			}
		}
		if(jump == null){
			jump = FindClipsNamed("jump")[0];
		}
		if(die.Length == 0 ){
			die = FindClipsNamed("die");
		}
		if(melee_attack.Length == 0 ){
			melee_attack = FindClipsNamed("attack");
		}
		if(hit.Length == 0){
			hit = FindClipsNamed("hit");
		}
		// When no state contains "hit", the array holds a single null and "hurt" is tried instead.
		if(hit[0] == null){
			hit = FindClipsNamed("hurt");
		}
		
		SetLooping(melee_attack, false);
		SetLooping(ranged_attack, false);
		SetLooping(idle, true);
		SetLooping(run, true);
		SetLooping(sprint, true);
		
		isInitalized = true;
		
	}
	
	private void SetLooping(AnimationClip[] clipArray, bool isLooped){
		foreach(AnimationClip clip in clipArray ){
			SetLooping(clip, isLooped);
		}
	}
	
	private void SetLooping(AnimationClip clip, bool isLooped){
		// A state the model lacks leaves its clip null.
		if(clip == null)
			return;
		if(isLooped){
			clip.wrapMode = WrapMode.Loop;
		}else{
			clip.wrapMode = WrapMode.Once;
			
		}
	}
		
	
	/// <summary>
	/// Lists the state named exactly match first, then every other state whose name contains it.
	/// For example, "attack" with states attack, attack2 and heavy attack gives those three, exact
	/// match first.
	/// </summary>
	private AnimationClip[] FindClipsNamed( string match ){
		List<AnimationClip> clipList = new List<AnimationClip>();
		AnimationClip exactClip = null;
		foreach( AnimationState state in myAnimation){
			if(state.name == match){
				exactClip = state.clip;
				clipList.Add(state.clip);
			}
		}
		foreach( AnimationState state in myAnimation){
			if(state.name.Contains(match) && state.clip != exactClip){
				clipList.Add(state.clip);
			}
		}
		
		if(clipList.Count == 0){
			// A one-element array holding null, so callers can index [0] safely.
			return new AnimationClip[1];
		}
		
		return clipList.ToArray() ;
	}
	
	/// <summary>
	/// Returns the chosen clip's length in seconds so the caller can time the attack, or 0 if a
	/// melee attack is already the current state.
	/// </summary>
	public float RandomMeleeAttack(){
		if(toonState == ToonState.attack_melee)
			return 0;
		
		int i = Random.Range(0,melee_attack.Length);
		toonState = ToonState.attack_melee;
		lastState = ToonState.attack_melee;
		myAnimation.CrossFade(melee_attack[i].name);
		return melee_attack[i].length;
	}
}
