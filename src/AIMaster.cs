/*
 * Drives a character's Animator from keyboard input each frame, covering death, work, hit, attack,
 * weapon choice, turning and moving forward or back. Update handles the keys in a fixed order and
 * returns early while the character is dead, right after a hit, or while an attack state plays, so
 * movement, turning and weapon changes wait for those to end. Hit is called only from Update.
 */
using UnityEngine;


public class AIMaster : MonoBehaviour {

	Animator myAnimator;
	public WeaponType weapon;
	public  bool addRotation = true;
	
	static int swordAttackHash = Animator.StringToHash("movement.attackSword");
	static int bowAttackHash = Animator.StringToHash("movement.attackBow");
	static int unarmedAttackHash = Animator.StringToHash("movement.attackUnarmed");
	float lastRandomValue = -1.0f;

	void Start() {
		myAnimator = GetComponentInChildren<Animator>();
		if (myAnimator == null)
		{
			Debug.LogError("myAnimator is null on " + name);
		}
		Debug.Log("is Human: " + myAnimator.isHuman);
		Debug.Log("is valid: " + myAnimator.avatar.isValid);
	}

		void Update () {
		
		if(Input.GetKeyUp(KeyCode.Insert)) 
		{myAnimator.SetBool("isDead",false);}
		//Die
		if(myAnimator.GetBool("isDead")){
			return;
		}

		if(Input.GetKeyUp(KeyCode.H))
		{
			if(myAnimator.GetBool("isWorking"))
			{myAnimator.SetBool("isWorking",false);}
			else
			{myAnimator.SetBool("isWorking",true);}
		}

		if(Input.GetKeyDown(KeyCode.Backspace)){
			Hit();
			return;
		}
		if(Input.GetKeyUp(KeyCode.Backspace)){
			myAnimator.SetBool("hit", false);
		}

		//Attack Hit
		int currentState = myAnimator.GetCurrentAnimatorStateInfo(0).nameHash;
		//singleAttack
		if(Input.GetKeyDown(KeyCode.Space)){
			// The same random value goes to the Animator and into lastRandomValue.
			lastRandomValue = UnityEngine.Random.value;
			myAnimator.SetFloat("randomValue", lastRandomValue);
			myAnimator.SetBool("attack", true);
		}
		// While Space is held, attack flips off once an attack-tagged state is reached and back on
		// once it leaves, so holding the key chains attacks.
		if(Input.GetKey(KeyCode.Space)){
			if(myAnimator.GetBool("attack")){//while standing
				if(myAnimator.GetCurrentAnimatorStateInfo(0).IsTag("attack")){//and attack
					myAnimator.SetFloat("randomValue", UnityEngine.Random.value);
					myAnimator.SetBool("attack", false);
				}
			}else{//while not standing
				if(!myAnimator.GetCurrentAnimatorStateInfo(0).IsTag("attack")){//and not attack
					myAnimator.SetBool("attack", true);
				}
			}
		}
		if(Input.GetKeyUp(KeyCode.Space)){
			myAnimator.SetBool("attack", false);
		}
		
		//Die
		if(Input.GetKeyUp(KeyCode.Delete)){
			myAnimator.SetBool("isDead",true);
		}
		//Attack
		//Skip
		if(currentState == swordAttackHash ||
			currentState == bowAttackHash ||
			currentState == unarmedAttackHash){
			return;
		}
		
		//Move Left and Right
		Vector3 pos = this.transform.position;
		float direction = Input.GetAxis("Horizontal");
		myAnimator.SetFloat("direction", direction);
	
		bool walkState = Input.GetKey(KeyCode.LeftShift);
		//ForceWalk
		//Walk
		float ver = Input.GetAxis("Vertical");
		
		// Without Left Shift, forward input is capped at 0.5.
		if(!walkState){
			ver = Mathf.Min(ver, 0.5f);
		}
		
		//MoveFront and Back
		float speed = myAnimator.GetFloat("speed");
		// Clamping the stored speed to [-0.5, 1] keeps the blend from starting out of range.
		if(speed < -0.5f){
			speed = -0.5f;
		}else if(speed > 1.0f){
			speed = 1.0f;
		}
		// Speed eases toward the input. With speed 0, ver 0.5 and a 0.02 s frame, t is 0.1 and
		// speed becomes 0.05.
		ver = Mathf.Lerp(speed, ver, Time.deltaTime * 5);
		myAnimator.SetFloat("speed", ver);
		
		//TurnRight and Left
		if(addRotation){
			if(Mathf.Abs(direction) > 0.1){
				// The turn rate drops as speed rises: 150 degrees per second at ver 0, 75 at ver
				// 1.
				transform.Rotate(Vector3.up, direction * Time.deltaTime * (150.0f - 75.0f * ver));
			}
		}
		
		//ChangeWeapon
		if(Input.GetKeyDown(KeyCode.Alpha1)){
			// Keys 1 to 6 set weapon values 0 to 5.
			myAnimator.SetInteger("weapon", 0);
		}
		if(Input.GetKeyDown(KeyCode.Alpha2)){
			myAnimator.SetInteger("weapon", 1);
		}
		if(Input.GetKeyDown(KeyCode.Alpha3)){
			myAnimator.SetInteger("weapon", 2);
		}
		if(Input.GetKeyDown(KeyCode.Alpha4)){
			myAnimator.SetInteger("weapon", 3);
		}
		if(Input.GetKeyDown(KeyCode.Alpha5)){
			myAnimator.SetInteger("weapon", 4);
		}
		if(Input.GetKeyDown(KeyCode.Alpha6)){
			myAnimator.SetInteger("weapon", 5);
		}
			
		//MoveDirection
		if(ver > 0.1){
			pos = this.transform.position + this.transform.forward * (ver * 5.0f * Time.deltaTime);
		}else if(ver < -0.1){//back
			pos = this.transform.position - this.transform.forward * (-ver * 2.5f * Time.deltaTime);
		}
		
		this.transform.position = pos;
		}
	
	void Hit(){
		myAnimator.SetFloat("randomValue", UnityEngine.Random.value);
		if(!myAnimator.GetBool("hit"))
			myAnimator.SetBool("hit", true);
		
		// Zeroing speed stops the blend at once on a hit.
		myAnimator.SetFloat("speed", 0);
	}
}
