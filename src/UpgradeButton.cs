/*
 * A gaze-driven upgrade button. Init works only when SMarkerMain is set. It loads the next upgrade
 * from DataSave, hides the detail panels, fills the progress marks, and subscribes handlers to the
 * marker events and to DataSave.SpendMoney. Looking at the button (InAction) shows the description
 * and cost. Acting on it (Action) reveals the buy button if the upgrade is affordable and below
 * the top level. The buy marker (BuyAction) records the purchase, reloads the next upgrade and
 * animates the new mark. Looking away (OutAction) hides everything and restores the main collider
 * box.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UpgradeButton : MonoBehaviour {

    public Marker SMarkerMain;
    public Marker SMarkerBuy;

    public Text TextDescription;
    public Text TextMoney;
    public Text TextBuy;
    public Text Name;
    public Color NameColor;

    public Transform DescriptionPanel;

    public int UpgradedState;
    public int NextCoast;
    public string Description;

    public Transform nextButton;

    public List<GameObject> UpgradeStates;

    public Sprite fillUpgradeState;

    /// <summary>
    /// Set from DataSave.canBuyUpgrade for nextUpgade on each getData call; it gates Action and the
    /// not-enough-money view in CheckView.
    /// </summary>
    private bool couldBuy;

    /// <summary>
    /// The main marker's box as captured in Init; OutAction puts it back after Action or BuyAction
    /// has changed it.
    /// </summary>
    private Vector3 oldColliderCenter;
    private Vector3 oldColliderSize;
    public Vector3 newColliderCenter;
    public Vector3 newColliderSize;

    public DataSave.upgradeType upgradeType;

    /// <summary>
    /// The upgrade a purchase would buy, as returned by DataSave.getNextUpgrade; BuyAction passes
    /// it to DataSave.BuyUpgrade.
    /// </summary>
    DataSave.Upgrade nextUpgade;

    public Transform notEnoufhtMoney;
    public Transform TopGrade;

    public Transform ImageToScaleWhenILook;

    private int maxBuyCount = 5;

    public UpgradeVisual VisualUpgrade;

    /// <summary>
    /// The level already drawn as filled marks, so that refreshUpgradeStates animates only the
    /// marks added since.
    /// </summary>
    private int lastUpgradedState;

    void Start()
    {
        Init();
    }

    private void Init()
    {
        // With no SMarkerMain assigned the button stays inert: nothing is read, hidden or
        // subscribed.
        if (SMarkerMain != null)
        {
            getData();
            // Set before refreshUpgradeStates so that marks already earned fill without the scale
            // animation; with UpgradedState 3, marks 0 to 2 fill and none of them animate.
            lastUpgradedState = UpgradedState;
            MyMath.HidePanelOwnColor(TextMoney.transform, 0.1f);
            MyMath.HidePanel(nextButton.transform, 0.1f);
            MyMath.HidePanel(TextDescription.transform, 0.1f);
            MyMath.HidePanel(DescriptionPanel, 0.1f);
            DisableObjects();
            refreshUpgradeStates();
            SMarkerMain.markerAction += Action;
            SMarkerMain.markerIn += InAction;
            SMarkerMain.markerOut += OutAction;
            SMarkerBuy.markerAction += BuyAction;
            oldColliderCenter = SMarkerMain.GetComponent<BoxCollider>().center;
            oldColliderSize = SMarkerMain.GetComponent<BoxCollider>().size;
            // If the upgrade can't be bought at start, the main marker is switched off through
            // doesNotWork.
            if (!couldBuy)
            {
                SMarkerMain.doesNotWork = true;
            }
            

            // Each SpendMoney event reruns getData, so couldBuy, the cost and the view follow
            // DataSave's current state.
            DataSave.SpendMoney += getData;
            Name.color = NameColor;
        }
    }

    /// <summary>
    /// InAction and Action turn these back on when the marker is looked at or acted on.
    /// </summary>
    public void DisableObjects()
    {
        TextDescription.gameObject.SetActive(false);
        TextMoney.gameObject.SetActive(false);
        nextButton.gameObject.SetActive(false);
        DescriptionPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// UpgradedState comes from the next upgrade's inId; maxBuyCount is treated as the top level.
    /// </summary>
    private void getData()
    {
       nextUpgade = DataSave.getNextUpgrade(upgradeType);
        couldBuy = DataSave.canBuyUpgrade(nextUpgade);
        UpgradedState = nextUpgade.inId;
        NextCoast = nextUpgade.coast;
        Description = nextUpgade.description;
        CheckView();
    }

    /// <summary>
    /// Both tests run on every call. The first, for an upgrade that can't be afforded below the top
    /// level, stops the marker from filling and shows notEnoufhtMoney. The second, at exactly
    /// maxBuyCount, shows TopGrade and hides the cost. With UpgradedState 5, only the second
    /// applies.
    /// </summary>
    private void CheckView()
    {
        if (!couldBuy & UpgradedState < maxBuyCount)
        {
            SMarkerMain.doesNotFillMarker = true;
            notEnoufhtMoney.gameObject.SetActive(true);
            TextMoney.color = new Color(1.0f,0.0f,0.0f,0.0f);
        }
        if (UpgradedState == maxBuyCount)
        {
            SMarkerMain.doesNotFillMarker = true;
            TopGrade.gameObject.SetActive(true);
            TextMoney.gameObject.SetActive(false);
            
        }
    }

    private void changeData()
    {
        DataSave.BuyUpgrade(nextUpgade);
    }

    private void refreshUpgradeStates()
    {
        // Fills marks 0 to min(maxBuyCount, UpgradedState) - 1, so UpgradeStates needs maxBuyCount
        // entries. Only marks new since lastUpgradedState animate: going from 2 to 3 scales only
        // mark 2.
        for (int i = 0; i < Mathf.Min(maxBuyCount, UpgradedState); i++)
        {
            UpgradeStates[i].GetComponent<Image>().sprite = fillUpgradeState;
            if (i >= lastUpgradedState)
            {
                MyMath.SmaleScaleAnimation(UpgradeStates[i].transform, 2.0f);
            }
        }
        lastUpgradedState = UpgradedState;
    }

    /// <summary>
    /// CheckView runs first so that TopGrade's active state is current when the code decides
    /// whether to show the cost.
    /// </summary>
    private void InAction()
    {
        CheckView();
        TextDescription.text = Description;
        TextMoney.text = NextCoast.ToString();
        TextBuy.text = NextCoast.ToString();
        TextDescription.gameObject.SetActive(true);
        DescriptionPanel.gameObject.SetActive(true);
        if (!TopGrade.gameObject.activeSelf)
        {
            TextMoney.gameObject.SetActive(true);
        }
        // Tweens still running on these transforms are killed before the show tweens start, so a
        // hide begun by OutAction does not run against them.
        MyMath.killAllTweens(TextDescription.transform);
        MyMath.killAllTweens(TextMoney.transform);
        MyMath.killAllTweens(DescriptionPanel);
        MyMath.killAllTweens(nextButton.transform);
        MyMath.ShowPanel(TextDescription.transform, 0.5f);
        MyMath.ShowPanel(DescriptionPanel, 0.5f);
        MyMath.ShowOwnColorPanel(TextMoney.transform, 0.5f);
        MyMath.SmaleScaleAnimation(ImageToScaleWhenILook, 1.2f);
        Name.color = Color.white;
    }

    private bool buttonShow = false;

    /// <summary>
    /// Undoes InAction and Action. It hides every detail panel and restores the collider box
    /// captured in Init, including after BuyAction has shrunk it to zero.
    /// </summary>
    private void OutAction()
    {
        MyMath.killAllTweens(TextDescription.transform);
        MyMath.killAllTweens(DescriptionPanel);
        MyMath.killAllTweens(nextButton.transform);
        MyMath.killAllTweens(TextMoney.transform);
        MyMath.HidePanel(TextDescription.transform, 0.3f);
        MyMath.HidePanel(DescriptionPanel, 0.3f);
        MyMath.HidePanel(nextButton.transform, 0.3f);
        MyMath.HidePanelOwnColor(TextMoney.transform, 0.3f);
        buttonShow = false;

        SMarkerMain.GetComponent<BoxCollider>().center = oldColliderCenter;
        SMarkerMain.GetComponent<BoxCollider>().size = oldColliderSize;
        SMarkerBuy.Refresh();
        Name.color = NameColor;
    }

    

    /// <summary>
    /// Only when the upgrade is affordable and below the top level: reveals the buy button, fades
    /// out the cost, and swaps in the inspector-set collider box until OutAction restores it.
    /// </summary>
    private void Action()
    {
        if (couldBuy && UpgradedState < maxBuyCount)
        {
            nextButton.gameObject.SetActive(true);
            MyMath.killAllTweens(nextButton.transform);
            MyMath.killAllTweens(TextMoney.transform);
            MyMath.ShowPanel(nextButton.transform, 0.5f);
            MyMath.HidePanelOwnColor(TextMoney.transform, 0.5f);
            buttonShow = true;

            SMarkerMain.GetComponent<BoxCollider>().center = newColliderCenter;
            SMarkerMain.GetComponent<BoxCollider>().size = newColliderSize;
        }
    }

    private void BuyAction()
    {
        // The main marker's box stays at zero size until OutAction restores the captured box.
        SMarkerMain.GetComponent<BoxCollider>().center = new Vector3(0.0f, 0.0f, 0.0f);
        SMarkerMain.GetComponent<BoxCollider>().size = new Vector3(0.0f, 0.0f, 0.0f);
        SMarkerMain.Refresh();
        SMarkerBuy.Refresh();
        
        // The purchase is recorded first, getData then loads the following upgrade, and only after
        // that can refreshUpgradeStates see the new level; if getData then reads 5, mark 4
        // animates and CheckView shows TopGrade.
        changeData();
        getData();
        refreshUpgradeStates();
        // VisualUpgrade is optional and is refreshed only when assigned.
        if (VisualUpgrade != null)
        {
            VisualUpgrade.Refresh();
        }
    }

    void OnDestroy()
    {
        // Without SMarkerMain, Init subscribed nothing to the markers.
        if (SMarkerMain != null)
        {
            SMarkerMain.markerAction -= Action;
            SMarkerMain.markerIn -= InAction;
            SMarkerMain.markerOut -= OutAction;
            SMarkerBuy.markerAction -= BuyAction;
        }

        // Removing getData here leaves the event unchanged even when Init never added it.
        DataSave.SpendMoney -= getData;
    }

    void Update()
    {
    }
}
