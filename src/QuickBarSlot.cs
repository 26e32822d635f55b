/*
 * Binds one quick-bar button to a skill picked by the button's name, and shows its icon, cooldown
 * sweep and tooltip. All slots share one static SkillSystem whose init only builds once, so slots
 * get Skill objects shared with every other holder of the same title, including lastCast. A click
 * forwards the skill to the player with SendMessage. When an OnCast with a matching title reaches
 * the slot, it stamps lastCast and, if cooldowns are on, runs a coroutine that disables the button
 * and fills the icon over the cooldown.
 */
using UnityEngine;
using System.Collections;

public class QuickBarSlot : MonoBehaviour
{
    private Skill _skill;
    private UISprite _foreground;
    private GameObject _player;
    private UIButton _slot;
    private bool useCooldown;
    public static SkillSystem skillSystem = new SkillSystem();
    /// <summary>
    /// Turning cooldowns off re-enables the button at once and zeroes lastCast. A running
    /// CooldownTimer sees the flag on its next tick, leaves its loop and restores the icon.
    /// </summary>
    public void ToggleCooldown(){
        useCooldown = !useCooldown;
        if (!useCooldown) _slot.isEnabled = true;
        if (_skill != null) _skill.lastCast = 0;
    }
    void Start(){
        skillSystem.init();
        _player = GameObject.FindWithTag("Player");
        _slot = this.GetComponent<UIButton>();
        if (this.name == "QB1") _skill = skillSystem.GetSkill("Tainted Soil");
        if (this.name == "QB2") _skill = skillSystem.GetSkill("Fireball");
        if (this.name == "QB3") _skill = skillSystem.GetSkill("Paralyse");
        if (this.name == "QB4") _skill = skillSystem.GetSkill("Toxic Bolt");
        if (this.name == "QB5") _skill = skillSystem.GetSkill("Ice Blast");
        if (this.name == "QB6") _skill = skillSystem.GetSkill("Cloud Strike");
        if (this.name == "QB7") _skill = skillSystem.GetSkill("Downpour");
        if (this.name == "QB10") _skill = skillSystem.GetSkill("Heal");

        if (_skill != null) {
            _skill.SetSource(_player);
            _foreground = this.transform.Find("Foreground").GetComponent<UISprite>();
            _foreground.spriteName = _skill.iconName;
            // Set up fake delay
            _skill.lastCast = Time.time - _skill.cooldown;
        } else {
            // A name with no mapping leaves _skill null, so the button stays disabled and OnClick
            // and OnCast do nothing.
            _slot.isEnabled = false;
        }
    }
    void OnClick(){
        if (UICamera.currentTouchID == -2) {
            return; // Ignore right clicks
        }
        if (_slot.isEnabled && _skill != null) {
            // Ask player to cast it, they handle the rest
            _player.SendMessage("OnCast", _skill);
        }
    }
    void OnCast(Skill skillUsed) {
        if (_skill == null) return;
        if (_skill.title == skillUsed.title) {
            // This one was cast, start timing
            _skill.lastCast = Time.time;
            if (useCooldown) StartCoroutine(CooldownTimer());
        }
    }
    IEnumerator CooldownTimer(){
        if (!useCooldown) yield break;
        // OnCast has just set lastCast to now, so delay equals the full cooldown. A slot already
        // disabled, for example by an earlier timer, is left alone.
        float delay = _skill.cooldown - (Time.time - _skill.lastCast);
        if (delay < 0 || !_slot.isEnabled) yield break;
        _slot.isEnabled = false;
        _foreground.invert = true;
        float startTime = Time.time;
        float diff = Time.time - startTime;
        // The fill rises from 0 towards 1 in 0.1 s steps. With a 5 s cooldown it is about 0.5
        // after 2.5 s, and the loop ends once 5 s have passed.
        while (diff < _skill.cooldown) {
            if (!useCooldown) break;
            _foreground.fillAmount = diff / _skill.cooldown;
            yield return new WaitForSeconds(0.1f);
            diff = Time.time - startTime;
        }
        _slot.isEnabled = true;
        _foreground.fillAmount = 1;
            
    }
    public void OnTooltip(bool show){
        if (show) {
            string message = "[FFCC00]"+_skill.title+"[-]\n";
            message += "[00FFFF]"+_skill.text+"[-]\n";
            if (_skill.damage != null) {
                // Amounts are shown negated, so 25 prints as -25 followed by its damage type. A
                // zero or negative amount takes the heal branch, so -100 prints as 100 heal on
                // use.
                message += "[FFFF00]"+(_skill.damage.amount*-1).ToString("N0")+"[-]";
                if (_skill.damage.amount > 0) {
                    message += " "+Damage.FormatDamageText(_skill.damage.type)+"[-] on hit\n";
                } else {
                    message += "[-] heal on use\n";
                }
            }
            message += "Range: [FFFF00]"+_skill.range+"m[-] ";
            message += "Energy: [00CCFF]"+_skill.energy+"[-]\n";
            message += "Cooldown: [FFFF00]"+_skill.cooldown+"s[-]\n";
            message += "Targets: [FFFF00]"+_skill.TargetTypeText()+"[-]\n";
            if (_skill.condition != null) {
                if (_skill.conditionChance < 1){
                    message += "[FFFFFF]Has [FFFF00]"+(_skill.conditionChance*100).ToString("N0")+"%[-] chance of condition:[-]\n";
                } else {
                    message += "[FFFFFF]Inflicts condition:[-]\n";
                }
                message += _skill.condition.FormatConditionText()+"\n";
                // Fractional amounts read as percentages, so 0.5 prints 50%. Larger amounts print
                // as DPS only when the condition reports damage effects, using the first effect's
                // type.
                if (_skill.condition.amount < 1) {
                    message += "Amount: [FFFF00]"+(_skill.condition.amount*100).ToString("N0")+"%[-]\n";
                } else {
                    Damage[] fx = _skill.condition.FindDamageEffects();
                    if (fx.Length > 0) {
                        message += "[FFFF00]"+(_skill.condition.amount*-1).ToString("N0")+"[-]";
                        message += " "+Damage.FormatDamageText(fx[0].type)+"[-] DPS\n";
                    }
                }
                message += "Duration: [FFFF00]"+_skill.condition.duration+"s[-] ";
            }
            UITooltip.ShowText(message);
        } else {
            UITooltip.ShowText(null);
        }
    }
}
