/*
 * Serializable record of one goal, its setup and its progress. AddProgress adds to currentAmount
 * and SetProgress overwrites it, and either one latches isComplete once the target is reached.
 * After that, both return true and leave the amount unchanged. Complete and Reset force the two
 * end states.
 */
using UnityEngine;

[System.Serializable]
public class Achievement
{
  //setup
  public string title;
  public string description;
  public float targetAmount = 1;
  public CampaignMap.GameMode gameMode = CampaignMap.GameMode.Normal;


  //progress tracking
  public float currentAmount;
  public bool isComplete;
  public string iconName;
  public string mapName;
  public int minMapID;

  public float percent
  {
    get
    {
      // Example: 3 of 4 gives 0.75, and an overshoot such as 6 of 4 is clamped to 1.
      return Mathf.Clamp(currentAmount / targetAmount, 0, 1);
    }
  }

  public bool AddProgress(float amount)
  {
    if (isComplete) return true;
    currentAmount += amount;
    if (currentAmount >= targetAmount)
    {
      isComplete = true;
    }
    return isComplete;
  }

  public bool SetProgress(float amount)
  {
    if (isComplete) return true;
    currentAmount = amount;
    if (currentAmount >= targetAmount)
    {
      isComplete = true;
    }
    return isComplete;
  }

  public void Complete()
  {
    isComplete = true;
    currentAmount = targetAmount;
  }

  public void Reset()
  {
    isComplete = false;
    currentAmount = 0;
  }
}
