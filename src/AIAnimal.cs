/*
 * Adds coinValue to the town's coins when a player or villager kills the animal, disables myAgent,
 * then sinks the body and destroys it.
 */
using UnityEngine;
using System.Collections;

public class AIAnimal : AIMind
{
    public override void OnDie(GameObject killedBy)
    {
        if(killedBy != null && (killedBy.tag == "Player" || killedBy.tag == "Villager")) {
            TownCenter.Instance.coins += coinValue;
        }
        base.OnDie(killedBy);
        myAgent.enabled = false;
        StartCoroutine(RemoveBody());
    }

    IEnumerator RemoveBody()
    {
        Transform myTransform = transform;

        yield return new WaitForSeconds(5f);

        // The 25 steps are 0.2 s apart, so they take about five seconds; each drop uses that
        // frame's deltaTime rather than elapsed time.
        for(int i = 0; i < 25; i++) {
            myTransform.position += new Vector3(0f, -2f * Time.deltaTime, 0f);
            yield return new WaitForSeconds(0.2f);
        }
        Destroy(gameObject);
    }
}
