/*
 * Fills end-screen texts. SetParametrs writes the score texts from a PlayerController, and
 * MaxDepth writes the depth texts. Each score text is optional: only the assigned ones are written
 * and added to the total.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndWindowParametrs : MonoBehaviour
{
    public PlayerController player;

    public Text Nuts;

    public Text LevelFinish;

    public Text Total;

    public Text Depth;

    public Text BestDepth;

	public void SetParametrs(PlayerController _player)
    {
        player = _player;
        float TotalScore = 0;
        if (Nuts != null)
        {
            Nuts.text = player.Nuts.ToString();
            // A score is counted in the total only when its Text is assigned. For example, Nuts 5
            // and LevelEndScore 20 give 25 with both texts assigned, and 20 without the Nuts text.
            TotalScore += player.Nuts;
        }
        if (LevelFinish != null)
        {
            LevelFinish.text = player.LevelEndScore.ToString();
            TotalScore += player.LevelEndScore;
        }
        if (Total != null)
        {
            Total.text = TotalScore.ToString();
        }

    }

    public void MaxDepth(int _depth,int _maxDepth)
    {
        // Best shows the larger of the two values, so depth 120 with a stored best of 90 shows
        // Best:120m. Only the local copy changes; the caller's stored value does not.
        if (_maxDepth < _depth)
        {
            _maxDepth = _depth;
        }
        Depth.text = "Depth:" + _depth.ToString() + "m";
        BestDepth.text = "Best:" + _maxDepth.ToString() + "m";
    }



    float startTime;
    void Awake()
    {
        startTime = Time.time;
    }

    void OnEnable()
    {
        // Only when more than 20 seconds have passed since Awake does this call TriLast, then
        // deactivate the window unless the instance reports paid or member.
        if((Time.time - startTime)>20)
        {
            SyranexTrial2.instance.TriLast(true, false);
            if (SyranexTrial2.instance.CheckIsPaid() == false && SyranexTrial2.instance.CheckIsMember() == false)
            {
                gameObject.SetActive(false);
            }
        }
    }

}
