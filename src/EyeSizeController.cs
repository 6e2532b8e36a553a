/*
 * Each frame casts a ray along the camera's forward direction and takes the nearest hit tagged
 * ChangeEye. If that hit is within maxRayDistance, Eye is placed and scaled at 85% of its
 * distance. eyeMaterial's alpha fades in when hits begin and out when they end. wasOut and wasIn
 * make each fade run once per change rather than every frame.
 */
using UnityEngine;

public class EyeSizeController : MonoBehaviour
{
    public Transform Eye;
    public Transform camera;
    public float coef = 0.1666f;
    float defDistance = 100;
    public float maxRayDistance = 20;
    public Material eyeMaterial;

    public bool ifInGame;
    private bool wasIn;
    // Use this for initialization
    void Start()
    {
        if(Eye==null)
        {
            // With no Eye the component disables itself, so Update never runs.
            enabled = false;
        }
    }

    bool wasOut = true;
    // Update is called once per frame
    void Update()
    {
        Ray ray = new Ray(camera.position, camera.forward);
        // The ray reaches defDistance units, but hits beyond maxRayDistance count as misses.
        RaycastHit[] hits = Physics.RaycastAll(ray, defDistance);
        // closestHit starts at the full ray length, so any tagged hit replaces it.
        float closestHit = defDistance;
        bool hitted = false;
        foreach (RaycastHit hit in hits)
        {
            if (hit.transform.tag == "ChangeEye")
            {
                hitted = true;
                float dist = Vector3.Distance(camera.position, hit.point);
                if (dist < closestHit)
                {
                    closestHit = dist;
                }
            }
        }
        // For example, with maxRayDistance 20 a nearest tagged hit at 30 is treated as no hit.
        if (maxRayDistance < closestHit)
        {
            hitted = false;
        }
        if (hitted)
        {
            // Example: a hit at 10 gives dist 8.5, so Eye sits 8.5 units out with scale 8.5 ×
            // 0.1666 ≈ 1.42 on each axis; this is redone every frame while hitting.
            setEyeSize(closestHit * 0.85f);
            if (wasOut)
            {
                Eye.gameObject.SetActive(true);
                AlphaChange(new Color(1, 1, 1, 1),true);
                wasOut = false;
                wasIn = true;
            }
        }
        else if (wasIn)
        {
            AlphaChange(new Color(1, 1, 1, 0),false);
            wasOut = true;
            wasIn = false;
        }
    }
    void setEyeSize(float dist)
    {
        // ifInGame selects the local axis of the offset: z when false, y when true.
        if (!ifInGame)
        {
            Eye.transform.localPosition = new Vector3(0, 0, dist);
        }
        else
        {
            Eye.transform.localPosition = new Vector3(0, dist, 0);
        }
        Eye.transform.localScale = new Vector3(dist * coef, dist * coef, dist * coef);
    }

    public void AlphaChange(Color col,bool off)
    {
        // Stopping earlier tweens on the material keeps two fades from running on it at once.
        Go.killAllTweensWithTarget(eyeMaterial);
        // The off argument is the active state applied when the fade ends: true keeps Eye shown,
        // false hides it after fading out.
        eyeMaterial.colorTo(0.3f, col, "_Color").setOnCompleteHandler((d) =>
        {
            Eye.gameObject.SetActive(off);
        });
    }
}
