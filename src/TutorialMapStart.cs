/*
 * Runs the tutorial map through two coroutines that run side by side. StartTutorial polls every
 * half second and steps through objectives 0 to 6, shows hints in the TipMessages row, grants
 * coins and unlocks kegs as each objective passes. EndKegCam waits for objective 6, then plays a
 * slow-motion kill cam once enough keg kills happen. Start must fill messageText and messageAlpha
 * before either coroutine calls ShowMessage or HideMessage. OnDisableTips can clear isTipsEnabled,
 * which StartTutorial reads only once.
 */
using UnityEngine;
using System.Collections;

public class TutorialMapStart : MonoBehaviour
{
    /// <summary>
    /// Label and fade tween of the tip row, found in Start and reused by every hint.
    /// </summary>
    UILabel messageText;
    TweenAlpha messageAlpha;
    public GameObject startMob;

    /// <summary>
    /// Read only once, after StartTutorial's first half-second wait, so turning tips off later
    /// changes nothing.
    /// </summary>
    bool isTipsEnabled = true;

    void Start()
    {
        GameObject UIMessageRow = GameObject.Find("TipMessages");
        this.messageAlpha = UIMessageRow.GetComponent<TweenAlpha>();
        this.messageText = UIMessageRow.transform.FindChild("Background/Label").GetComponent<UILabel>();
        // The row starts invisible with its tween stopped, and ShowMessage replays the tween.
        this.messageAlpha.alpha = 0;
        this.messageAlpha.enabled = false;

        StartCoroutine(StartTutorial());
        // EndKegCam runs even when StartTutorial ends early on the no-tips path, since it only
        // watches the objective index.
        StartCoroutine(EndKegCam());
    }

    IEnumerator StartTutorial()
    {
        // Challenge mode never asks about tips and always takes the no-tips path.
        if (CampaignMap.gameMode != CampaignMap.GameMode.Challenge)
        {
            Recursive.Find("Center", "AskForTips").SetActive(true);
        }
        else
        {
            this.isTipsEnabled = false;
        }
        // This wait is the window in which OnDisableTips can turn tips off before the choice is
        // read.
        yield return new WaitForSeconds(0.5f);

        //a little gumph below depending on whether the player wants tips or not

        MobSpawner spawner = GameObject.Find("MobMaster").GetComponent<MobSpawner>();
        Health startMobHealth = startMob.GetComponent<Health>();
        PlayerMaster player = GameObject.Find("Player").GetComponent<PlayerMaster>();
        // The no-tips path kills the start mob with a 5000-damage hit and removes
        // "1-ScreamForHelp". Outside Challenge it also grants the coins, income and keg setup that
        // the guided path hands out step by step, then ends. No later hints run.
        if (!this.isTipsEnabled)
        {
            //player doesnt want tips, so skip the first part
            startMob.SendMessage("OnDamage", new Hit(5000));
            Destroy(GameObject.Find("1-ScreamForHelp"));
            if (CampaignMap.gameMode != CampaignMap.GameMode.Challenge)
            {
                TownCenter.Instance.coins += 1500;
                TownCenter.Instance.incomeRate = 5;
                //keg encouragement, set up better stuff now
                player.kegReloadDelay = 15;
                player.KegAmmo = 4;
            }
            yield break;
        }
        //disable powder kegs until later in the tutorial
        player.isPowderKegsEnabled = false;

        // startTime is reset at the first damage, so the sword hint appears 5 s after the first
        // hit, once, and only if another weapon is held.
        float startTime = Time.time;
        bool shownTip = false;
        bool hasHurtMob = false;
        // Ends when the start mob object is destroyed, because Unity's null check treats it as
        // null.
        while (startMob != null)
        {
            yield return new WaitForSeconds(0.5f);
            if (!hasHurtMob && startMobHealth.current < startMobHealth.max)
            {
                hasHurtMob = true;
                startTime = Time.time;
            }
            if (player.myWeapon != WeaponType.sword && hasHurtMob && !shownTip && Time.time - startTime > 5.0f)
            {
                this.ShowMessage("Try using your sword on him, press [FFFF00]" + RBInput.GetButtonText("Weapon Melee"));
                shownTip = true;
            }
        }

        Objectives.Instance.CompleteObjective(0);
        yield return new WaitForSeconds(2);
        this.ShowMessage("Click the objective button, [FFFF00]yellow star[-] in the top right");

        //pop while the new objective is highlighted
        startTime = Time.time;
        // Repeats the star hint every 10 s while the objective list stays flagged as changed.
        while (Objectives.Instance.isListChanged)
        {
            if (Time.time - startTime > 10)
            {
                this.ShowMessage("Click the objective button, [FFFF00]yellow star[-] in the top right");
                startTime = Time.time;
            }
            yield return new WaitForSeconds(0.5f);
        }
        this.HideMessage();

        FollowTrackingCamera cam = Camera.main.GetComponent<FollowTrackingCamera>();
        startTime = Time.time;
        // The rotate hint and then the zoom hint repeat every 5 s until the camera reports each
        // action.
        while (!cam.hasRotated)
        {
            if (Time.time - startTime > 5)
            {
                this.ShowMessage("Rotate the camera using [FFFF00]" + RBInput.GetButtonText("Rotate Camera") + "[-] and drag");
                startTime = Time.time;
            }
            yield return new WaitForSeconds(0.5f);
        }
        this.HideMessage();

        startTime = Time.time;
        while (!cam.hasZoomed)
        {
            if (Time.time - startTime > 5)
            {
                this.ShowMessage("Zoom the camera with [FFFF00]Mouse scroll wheel");
                startTime = Time.time;
            }
            yield return new WaitForSeconds(0.5f);
        }
        this.HideMessage();

        // Objective 1 is finished and 1000 coins are granted for the build step that follows.
        Objectives.Instance.CompleteObjective(1);
        TownCenter.Instance.coins += 1000;

        yield return null;
        
        //wait for Build objective to be done
        shownTip = false;
        // shownPlots stays true once plots have been seen. The build hint shows once after 10 s
        // without plots. The tent hint shows once, 10 s after the build hint, or 10 s after the
        // loop began if plots appeared first.
        bool shownPlots = false;
        bool shownTip2 = false;
        startTime = Time.time;
        while (Objectives.Instance.currentID <= 2)
        {
            yield return new WaitForSeconds(0.5f);
            if (TownCenter.isPlotsShown)
            {
                shownPlots = true;
            }
            if (!shownPlots && !shownTip && Time.time - startTime > 10)
            {
                this.ShowMessage("Press the build button [FFFF00]" + RBInput.GetButtonText("Build"));
                shownTip = true;
                startTime = Time.time;
            }
            if (shownPlots && !shownTip2 && Time.time - startTime > 10)
            {
                this.ShowMessage("Now select a small plot and build a tent");
                shownTip2 = true;
            }
        }
        this.HideMessage();
        // Coins and income for the next building step.
        TownCenter.Instance.coins += 650;
        TownCenter.Instance.incomeRate = 5;

        startTime = Time.time;
        // textID alternates the two population hints, one every 5 s, while population is under 4.
        int textID = 0;
        while (Objectives.Instance.currentID <= 3)
        {
            int campfires = TownCenter.Instance.BuildingCount("Campfire", 1);
            if (Time.time - startTime > 5 && TownCenter.Instance.population < 4 && textID == 0)
            {
                this.ShowMessage("You need more population to unlock the tiny plot");
                startTime = Time.time;
                textID = 1;
            }
            if (Time.time - startTime > 5 && TownCenter.Instance.population < 4 && textID == 1)
            {
                this.ShowMessage("Watch the population grow in the bottom right of screen");
                startTime = Time.time;
                textID = 0;
            }
            if (Time.time - startTime > 10 && TownCenter.Instance.population >= 4 && campfires == 0)
            {
                this.ShowMessage("Now click a [FFFF00]tiny plot[-] to build a campfire");
                startTime = Time.time;
            }
            // Once a campfire exists, the upgrade hint repeats every 10 s until objective 3
            // passes.
            if (Time.time - startTime > 10 && campfires > 0)
            {
                this.ShowMessage("Now upgrade the [FFFF00]campfire[-] by clicking on it again");
                startTime = Time.time;
            }
            yield return new WaitForSeconds(0.5f);
        }
        this.HideMessage();

        //start wave timer and watch the game
        spawner.SetNextWaveTime(Time.time + 60);
        Health playerHealth = player.GetComponent<Health>();
        this.ShowMessage("Attack wave coming!  Notice the timer in top left");
        yield return new WaitForSeconds(5);

        startTime = Time.time;
        while (Objectives.Instance.currentID <= 4)
        {
            // The start-now hint only fits before the first wave, with no mobs alive and wave 0.
            if (Time.time - startTime > 10 && spawner.MobCount == 0 && spawner.wave == 0)
            {
                this.ShowMessage("Double click [FFFF00]wave timer[-] to start the wave now");
                startTime = Time.time;
            }
            if (Time.time - startTime > 10 && playerHealth.current <= playerHealth.max*0.5f)
            {
                this.ShowMessage("You are hurt, stand next to the [FFFF00]campfire[-] to heal faster");
                startTime = Time.time;
            }
            //player makes some pitiful attempt... add life back if he got tooo hurt
            if (playerHealth.current <= 30)
            {
                // During this objective the player cannot fail: health at or below 30 is raised to
                // 50, and a dead player is revived.
                playerHealth.current = 50;
            }
            if (player.isDead)
            {
                playerHealth.Revive(0.1f);
            }
            yield return new WaitForSeconds(0.5f);
        }
        this.HideMessage();

        // Another 60 s of delay before the barrier objective.
        spawner.SetNextWaveTime(Time.time + 60);
        startTime = Time.time;
        while (Objectives.Instance.currentID <= 5)
        {
            if (Time.time - startTime > 10 && playerHealth.current <= playerHealth.max * 0.5f)
            {
                this.ShowMessage("You are hurt, stand next to the [FFFF00]campfire[-] to heal faster");
                startTime = Time.time;
            }
            // The barrier hint needs full health, so it does not fire together with the hurt hint.
            if (Time.time - startTime > 10 && playerHealth.current == playerHealth.max)
            {
                this.ShowMessage("Build spiked barries on [FFFF00]wall plots");
                startTime = Time.time;
            }
            yield return new WaitForSeconds(0.5f);
        }

        //delay the next wave
        spawner.SetNextWaveTime(Time.time + 60);

        //kegs now enabled
        player.isPowderKegsEnabled = true;
        // The same keg settings the no-tips path grants at once.
        player.kegReloadDelay = 15;
        player.KegAmmo = 4;
        startTime = Time.time;
        // textID alternates the pickup hint and the ammo hint. The pickup hint only shows with
        // more than one keg placed, no ammo left and no mobs alive.
        textID = 0;
        // The loop ends after objective 6, the same objective EndKegCam watches.
        while (Objectives.Instance.currentID <= 6)
        {
            if (Time.time - startTime > 10 && player.KegCount == 0 && player.KegAmmo > 0)
            {
                this.ShowMessage("Place powder keg traps by pressing [FFFF00]" + RBInput.GetButtonText("Powder Keg"));
                startTime = Time.time;
            }
            if (Time.time - startTime > 10 && player.KegCount > 1 && player.KegAmmo == 0 && spawner.MobCount == 0 && textID == 0)
            {
                this.ShowMessage("You may pickup kegs by pressing [FFFF00]Shift + " + RBInput.GetButtonText("Powder Keg"));
                startTime = Time.time;
                textID = 1;
            }
            if (Time.time - startTime > 10 && player.KegAmmo == 0 && spawner.MobCount == 0 && textID == 1)
            {
                this.ShowMessage("Keg ammo count is based on villager population");
                startTime = Time.time;
                textID = 0;
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    IEnumerator EndKegCam()
    {
        // Same half-second delay as StartTutorial before the scene objects are looked up.
        yield return new WaitForSeconds(0.5f);
        MobSpawner spawner = GameObject.Find("MobMaster").GetComponent<MobSpawner>();
        PlayerMaster player = GameObject.Find("Player").GetComponent<PlayerMaster>();
        
        
        while (Objectives.Instance.currentID < 6)
        {
            yield return new WaitForSeconds(0.5f);
        }

        // 0.98 is the level restored after the kill cam, and full speed returns only at the end.
        Time.timeScale = 0.98f;

        PowderKeg.isKillCamEnabled = true;
        // Example: with 3 keg kills so far and an objective amount of 5, the target is 8.
        int targetKills = player.kegKills + (int)Objectives.Instance.current.amount;
        // Checked every frame. If objective 6 passes before the target is met, no kill cam plays.
        while (Objectives.Instance.currentID == 6)
        {
            int diff = targetKills - player.kegKills;
            if (diff <= 0)
            {
                // Slow motion, with the camera zoomed on a temporary object at the last kill
                // position. All mobs are killed and the spawner is disabled while the scene plays.
                Time.timeScale = 0.2f;
                GameObject tempKillCamObject = new GameObject("killcam-temp");
                tempKillCamObject.transform.position = spawner.lastKilledPosition;
                Camera.main.SendMessage("FollowZoomedTarget",tempKillCamObject);
                spawner.KillAllMobs();
                spawner.Disable();
                WindowManager.Instance.Open(tempKillCamObject);
                GameObject KegMessage = Recursive.Find("HUD", "KegKillCam");
                if (KegMessage != null)
                {
                    KegMessage.SetActive(true);
                }
                // WaitForSeconds uses scaled time, so at 0.2 scale these 2 s last about 10 real
                // seconds.
                yield return new WaitForSeconds(2);
                WindowManager.Instance.UnRegister(tempKillCamObject);
                if (tempKillCamObject != null)
                {
                    // The temporary object may already be gone, hence the check before Destroy.
                    Destroy(tempKillCamObject);
                }

                //slow back to normal time
                for (int i = 0; i < 60; i++)
                {
                    // Eases toward 0.98 for at most 60 frames. deltaTime is scaled, so each step
                    // is small, and the line after the loop sets 0.98 exactly in any case.
                    Time.timeScale = Mathf.Lerp(Time.timeScale, 0.98f, 5f * Time.deltaTime);
                    if (Time.timeScale >= 0.98f)
                    {
                        break;
                    }
                    yield return null;
                }
                Time.timeScale = 0.98f;
                yield return new WaitForSeconds(1);
                // The camera returns to the player after one more second at 0.98 scale.
                Camera.main.SendMessage("FollowPlayer");
                if (KegMessage != null)
                {
                    KegMessage.SetActive(false);
                }
                Time.timeScale = 1.0f;
                // Only one kill cam plays, then the loop exits.
                break;
            }
            yield return null;
        }
        //give some time for cam to get back to normal
        yield return new WaitForSeconds(1);

        // Also restores full speed on the path where the objective changed without a kill cam.
        Time.timeScale = 1.0f;
    }

    /// <summary>
    /// Resetting and replaying the tween restarts the fade on each call, so a repeated hint shows
    /// again even while one is on screen.
    /// </summary>
    public void ShowMessage(string text)
    {
        this.messageText.text = text;
        this.messageAlpha.Reset();
        this.messageAlpha.Play();
    }

    /// <summary>
    /// Handler named for Unity's message calls. It hides the tips prompt and turns tips off, which
    /// only matters before StartTutorial reads the flag.
    /// </summary>
    void OnDisableTips()
    {
        Recursive.Find("Center", "AskForTips").SetActive(false);
        this.isTipsEnabled = false;
    }


    /// <summary>
    /// Zeroes alpha and stops the tween, so the row stays hidden until the next ShowMessage.
    /// </summary>
    public void HideMessage()
    {
        this.messageAlpha.alpha = 0;
        this.messageAlpha.enabled = false;
    }
}
