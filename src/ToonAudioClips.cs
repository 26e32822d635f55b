/*
 * Serializable set of clip arrays for each character event, plus single weapon clips, with a
 * helper that picks one clip at random.
 */
using UnityEngine;

[System.Serializable]
public class ToonAudioClips
{
	public AudioClip[] agro;
	public AudioClip[] enterQuest;
	public AudioClip[] takeDamage;
	public AudioClip[] die;
	public AudioClip[] inventoryFull;
	public AudioClip[] cannotUse;
	public AudioClip[] levelTooLow;
	public AudioClip[] foundLoot;
	public AudioClip[] idle;
	public AudioClip[] levelUp;
	public AudioClip[] questComplete;

	public AudioClip[] attackVoiceFast;
	public AudioClip[] attackVoiceSlow;
	public AudioClip[] attackMelee;
	public AudioClip[] attackRanged;
	public AudioClip[] impactSounds;
	public AudioClip weaponUseSword;
	public AudioClip weaponUseBow;
	public AudioClip weaponUseSpear;
	
	public AudioClip RandomClip(AudioClip[] clipArray)
	{
		// An empty array gives null; otherwise the int Random.Range excludes its maximum, so a
		// Length of 3 yields index 0, 1 or 2.
		if(clipArray.Length==0)
			return null;
		
		return clipArray[Random.Range(0, clipArray.Length)];
	}
}
