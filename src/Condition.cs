/*
 * A serializable status effect that holds a type, amount, duration, start delay and source, timed
 * by wall-clock ticks fixed when it is built. Holders ask IsDelayed and IsActive, turn the
 * damaging types into one Damage per call through GetDamageEffects, and read a movement factor
 * from GetMovementSpeed. The static helpers map a condition to colour-tagged label text and to a
 * Color.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Condition {
	public enum ConditionType { none, burning, frozen, poisoned, blinded, crippled, weakened, frightened, paralyzed, silenced, slowed, shocked, hexed }

	public const float MOVEMENT_FROZEN = 0.25f;
	public const float MOVEMENT_PARALYZED = 0.001f;
	public const float MOVEMENT_SLOWED = 0.25f;
	public const float MOVEMENT_CRIPPLED = 0.25f;
	
	public  ConditionType conditionType;
	public float amount;
	public GameObject sourceGO;
	public float duration;
	public float delay;

	
	/// <summary>
	/// Absolute DateTime ticks set only by StartTimer; they track real time, so changes to game
	/// time do not stretch or pause them.
	/// </summary>
	private long expireTime;
	private long startTime;
	
	/// <summary>
	/// Hexed with amount 0 and duration 0, so it has already expired once the constructor returns.
	/// </summary>
	public Condition() {
		this.conditionType = ConditionType.hexed;
		this.amount = 0;
		this.duration = 0;
		StartTimer();
	}

	/// <summary>
	/// The copy restarts its timer, so its window begins now instead of where rhs's began.
	/// </summary>
	public Condition (Condition rhs) {
		this.conditionType = rhs.conditionType;
		this.amount = rhs.amount;
		this.duration = rhs.duration;
		this.sourceGO = rhs.sourceGO;
		this.delay = rhs.delay;
		
		StartTimer();
	}
		
	public Condition( GameObject source, ConditionType type, float amountValue, float durationTime, float delayStart=0.0f) {
		sourceGO = source;
		conditionType = type;
		amount = amountValue;
		duration = durationTime;
		delay = delayStart;
		StartTimer();
	}
	
	public void StartTimer(){
		// With delay 2 and duration 5, start is now + 2 s and expiry now + 7 s; IsActive is true
		// for the whole 7 s, delay included.
		startTime =  System.DateTime.Now.AddSeconds(delay).Ticks;
		expireTime = System.DateTime.Now.AddSeconds(duration + delay).Ticks;
	}
	
	public bool IsActive(){
		return System.DateTime.Now.Ticks < expireTime;
	}
	
	public bool IsDelayed(){
		return System.DateTime.Now.Ticks < startTime;
	}

	/// <summary>
	/// An expired condition gives an empty array; a still-delayed one is not filtered here, so
	/// callers check IsDelayed themselves.
	/// </summary>
	public Damage[] GetDamageEffects(){
		if(!IsActive()){
			return new Damage[0];
		}
		
		
		return FindDamageEffects();
	}

	/// <summary>
	/// Only burning, poisoned, hexed, frozen and shocked give damage, one Damage of the full amount
	/// each; every other type gives an empty array.
	/// </summary>
	public Damage[] FindDamageEffects(){
		List<Damage> effects = new List<Damage>();
		
		switch(conditionType){
			case ConditionType.burning:
				effects.Add(new Damage(amount, Damage.DamageType.fire, sourceGO));
				break;
			case ConditionType.poisoned:
				effects.Add(new Damage(amount, Damage.DamageType.poison, sourceGO));
				break;
			case ConditionType.hexed:
				effects.Add(new Damage(amount, Damage.DamageType.magical, sourceGO));
				break;
			case ConditionType.frozen:
				effects.Add(new Damage(amount, Damage.DamageType.ice, sourceGO));
				break;
			case ConditionType.shocked:
				effects.Add(new Damage(amount, Damage.DamageType.electric, sourceGO));
				break;	
		}
		
		return effects.ToArray();
	}
	
	
	/// <summary>
	/// Gives 1.0 when the type does not hinder movement and a fraction when it does: 0.25 for
	/// frozen, slowed and crippled, 0.001 for paralyzed.
	/// </summary>
	public float GetMovementSpeed(){
		if(conditionType == ConditionType.frozen){
			return MOVEMENT_FROZEN;
		}
		if(conditionType == ConditionType.slowed){
			return MOVEMENT_SLOWED;
		}
		if(conditionType == ConditionType.paralyzed){
			return MOVEMENT_PARALYZED;
		}
		if(conditionType == ConditionType.crippled){
			return MOVEMENT_CRIPPLED;
		}
		
		return 1.0f;
	}
	
	public string FormatConditionText(){
		return FormatConditionText(this);
	}
	
	/// <summary>
	/// Wraps a label in a bracketed hex colour tag closed by [-]. None, frightened and a null
	/// condition give an empty string.
	/// </summary>
	public static string FormatConditionText(Condition cond){
		if(cond == null)
			return string.Empty;
		
		string condText;
		switch(cond.conditionType){
			case ConditionType.burning:
				condText = "[FFAA00]"+"Burning"+"[-]";
				break;
			case ConditionType.frozen:
				condText = "[00FFFF]"+"Frozen"+"[-]";
				break;
			case ConditionType.poisoned:
				condText = "[00FF00]"+"Poisoned"+"[-]";
				break;
			case ConditionType.crippled:
				condText = "[CCFFCC]"+"Crippled"+"[-]";
				break;
			case ConditionType.hexed:
				condText = "[FF00FF]"+"Hexed"+"[-]";
				break;
			case ConditionType.slowed:
				condText = "[FF00FF]"+"Slowed"+"[-]";
				break;
			case ConditionType.paralyzed:
				condText = "[FF00FF]"+"Paralyzed"+"[-]";
				break;
			case ConditionType.blinded:
				condText = "[FF00FF]"+"Blinded"+"[-]";
				break;
			case ConditionType.weakened:
				condText = "[FF00FF]"+"Weakend"+"[-]";
				break;
			case ConditionType.silenced:
				condText = "[FF00FF]"+"Silenced"+"[-]";
				break;
			case ConditionType.shocked:
				condText = "[FFFF00]"+"Shocked"+"[-]";
				break;
			default:
				condText = string.Empty;
				break;
		}
		return condText;
	}
		
	/// <summary>
	/// A null condition and any type not listed fall back to red.
	/// </summary>
	public static Color GetConditionColor(Condition cond){
		if(cond == null)
			return Color.red;
		
		switch(cond.conditionType){
			case ConditionType.poisoned:
				return new Color(0.0f,0.8f,0.0f,1.0f);
			case ConditionType.frozen:
				return new Color(0.0f,0.7f,1.0f,1.0f);
			case ConditionType.burning:
				return new Color(1.0f,0.8f,0.0f,1.0f);
			case ConditionType.paralyzed :
			case ConditionType.silenced :
			case ConditionType.hexed :
				return new Color(0.8f,0.0f,0.8f,1.0f);
			default :
				return Color.red;
		}
		
	}
		
}
