/*
 * Moves its object toward a target transform for a set time. When the time runs out, it invokes
 * the callback once and disables itself.
 */
using UnityEngine;

public class RocketFolower : MonoBehaviour
{
    bool flying = false;
    Transform aim;
    float time;
    System.Action finishAction;
    public void StartFolow(Transform _aim, float _time, System.Action _finishAction)
    {
        flying = true;
        time = _time;
        aim = _aim;
        finishAction = _finishAction;
    }

    void Update()
    {
        if (flying)
        {
            if (time > 0)
            {
                // Each second it covers 1/time + 0.05 of the remaining gap, capped at 100, so the
                // approach speeds up as time runs out.
                transform.position += (aim.position - transform.position) * Mathf.Min(100, (1 / time + 0.05f)) * Time.deltaTime;
            }
            else
            {
                finishAction();
                this.enabled = false;
            }
            time -= Time.deltaTime;
        }
    }
}
