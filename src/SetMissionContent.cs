/*
 * Fills a mission briefing panel from MissionManager for the level named by the static
 * m_levelName. BeginAction sets the job texts and pushes required items to InventoryManager. It
 * then shows either the cash total or the high score, and sets the three bonus diamonds while
 * summing the bucks for goals not yet met. Finally it rebuilds the accomplice pictures and selects
 * the level selection panel, then rebuilds the free-item and optional-item widgets. Because
 * m_levelName is static, a call to SetActiveLevel changes the level for every instance, and the
 * change shows on the next refresh. UpdateLevelDescription repeats only the text part.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SetMissionContent : Action
{
    protected override void BeginAction()
    {
        // With no level chosen through SetActiveLevel, the loaded scene's name becomes the key for
        // every MissionManager lookup below.
        if (m_levelName == null)
            m_levelName = Application.loadedLevelName;

        MissionManager missionMng = MissionManager.Get();



        {
            // Each text is fetched from MissionManager by level, run through StringTranslator, and
            // passed to the mesh's TypewriteText.
            m_jobTitle.GetComponent<TypewriteText>().SetText(StringTranslator.GetString(missionMng.GetJobName(m_levelName)));

            m_jobDesc.GetComponent<TypewriteText>().SetText(StringTranslator.GetString(missionMng.GetJobDesc(m_levelName)));
            m_locationTitle.GetComponent<TypewriteText>().SetText(StringTranslator.GetString(missionMng.GetLocation(m_levelName)));
            m_bonusTitle.GetComponent<TypewriteText>().SetText(StringTranslator.GetString("BONUS_TEXT"));

            // The level's required items go to InventoryManager before the top display's
            // UpdateInfo is called below.
            InventoryManager.Get().SetRequiredItems(missionMng.GetRequiredItems(m_levelName));



            // The description is also written straight into the TextMesh, and UpdateFont is called
            // on a FontBoundingBox when one is attached; both components may be absent.
            TextMesh newDesc = m_jobDesc.GetComponent<TextMesh>();
            if (newDesc != null)
            {
                newDesc.text = StringTranslator.GetString(missionMng.GetJobDesc(m_levelName));
                FontBoundingBox fontUpdate = m_jobDesc.GetComponent<FontBoundingBox>();
                if (fontUpdate != null)
                {
                    fontUpdate.UpdateFont();
                }
            }
        }

        // Skipped when the top display's Get returns null.
        if (RobberAndItemsTopDisplay.Get() != null)
        {
            RobberAndItemsTopDisplay.Get().UpdateInfo();
        }

        {
            // Any state at or above COMPLETED_0 counts as finished: the high score is shown and
            // the cash hidden, and the reverse otherwise. m_highScoreTotal is touched only when
            // m_highScoreTitle is set, but the cash meshes are always used.
            if (missionMng.GetMissionState(m_levelName) >= LevelSelection.LevelSelectState.COMPLETED_0)
            {
                if (m_highScoreTitle)
                {
                    m_highScoreTitle.renderer.enabled = true;
                    m_highScoreTotal.renderer.enabled = true;
                }

                m_cashTitle.renderer.enabled = false;
                m_cashTotal.renderer.enabled = false;
                if (m_highScoreTitle)
                {
                    m_highScoreTotal.GetComponent<TypewriteText>().SetText(missionMng.GetCashHighScore(m_levelName).ToString());

                    m_highScoreTitle.GetComponent<TypewriteText>().SetText(StringTranslator.GetString("HIGHSCORE_TEXT"));
                }
            }
            else
            {
                if (m_highScoreTitle)
                {
                    m_highScoreTitle.renderer.enabled = false;
                    m_highScoreTotal.renderer.enabled = false;
                }

                m_cashTitle.renderer.enabled = true;
                m_cashTotal.renderer.enabled = true;
                m_cashTitle.GetComponent<TypewriteText>().SetText(StringTranslator.GetString("CASH_TITLE"));
                m_cashTotal.GetComponent<TypewriteText>().SetText(missionMng.GetCash(m_levelName).ToString());
            }
        }
        {
            // Every goal follows one pattern. Its label is a translated format string filled by
            // string.Format with the goal value. A met goal gets the complete texture. A missed
            // goal gets the incomplete texture and adds its bucks reward to bonusSum, so bonusSum
            // totals the bucks still to be won.
            string stringBonus = string.Empty;
            int bonusSum = 0;

            stringBonus = StringTranslator.GetString("TIME_BONUS_TEXT");

            m_bonusTime.GetComponent<TypewriteText>().SetText(string.Format(stringBonus, missionMng.GetCompletionTimeGoalString(m_levelName)));

            if (missionMng.DidCompleteTimeGoal(m_levelName))
            {
                m_bonusTimeDiamond.renderer.material.mainTexture = m_diamondCompleteTexture;
            } else
            {
                m_bonusTimeDiamond.renderer.material.mainTexture = m_diamondIncompleteTexture;
                // The time goal adds GetTimeDiamondBucks, the item goal adds GetBeatDiamondBucks,
                // and the calling card goal adds GetDangerDiamondBucks.
                bonusSum += missionMng.GetTimeDiamondBucks(m_levelName);
            }

            stringBonus = StringTranslator.GetString("ITEM_BONUS_TEXT");
            m_bonusItems.GetComponent<TypewriteText>().SetText(string.Format(stringBonus, missionMng.GetItemUseGoal(m_levelName)));
            if (missionMng.DidCompleteItemUseGoal(m_levelName))
            {
                m_bonusItemDiamond.renderer.material.mainTexture = m_diamondCompleteTexture;
            }
            else
            {
                m_bonusItemDiamond.renderer.material.mainTexture = m_diamondIncompleteTexture;
                bonusSum += missionMng.GetBeatDiamondBucks(m_levelName);
            }

            stringBonus = StringTranslator.GetString("CALLING_CARD_BONUS_TEXT");
            m_bonusCallingCards.GetComponent<TypewriteText>().SetText(string.Format(stringBonus, missionMng.GetCallingCardGoal(m_levelName)));

            if (missionMng.DidCompleteCallingCardGoal(m_levelName))
            {
                m_bonusCallingCardDiamond.renderer.material.mainTexture = m_diamondCompleteTexture;
            }
            else
            {
                m_bonusCallingCardDiamond.renderer.material.mainTexture = m_diamondIncompleteTexture;
                bonusSum += missionMng.GetDangerDiamondBucks(m_levelName);
            }

            // Example: the time goal is missed and worth 50, the item goal is met, and the calling
            // card goal is missed and worth 25. That gives bonusSum 75, and the bucks meshes show
            // 75. With all three met the sum is 0 and the bucks meshes are hidden. m_fatBucksIcon
            // and m_haulText are optional; m_bucksTotal is not.
            if (bonusSum > 0)
            {
                if (m_fatBucksIcon != null)
                    m_fatBucksIcon.renderer.enabled = true;
                if (m_haulText != null)
                    m_haulText.renderer.enabled = true;
                m_bucksTotal.renderer.enabled = true;
                m_bucksTotal.GetComponent<TypewriteText>().SetText(bonusSum.ToString());
            }
            else
            {
                if (m_fatBucksIcon != null)
                    m_fatBucksIcon.renderer.enabled = false;
                if (m_haulText != null)
                    m_haulText.renderer.enabled = false;
                m_bucksTotal.renderer.enabled = false;
            }
        }

        // Accomplices are set before the level selection panel's Selected is called; the item
        // widgets are rebuilt after it.
        SetAccomplices();

        // The panel is looked up by name, and the call is skipped when no panel of that name is
        // returned.
        GameObject levelSelPanel = PanelManager.Get().GetPanel("LevelSelectionPanel");
        if (levelSelPanel)
        {
            levelSelPanel.GetComponent<LevelSelectionPanel>().Selected();
        }

        SetFreeItems();
        SetOptionalItems();
    }

    /// <summary>
    /// Rebuilds the accomplice display. Jail overlays from the previous call are destroyed first. A
    /// single accomplice is drawn on the shared m_accomplices renderer. Two or more are drawn one
    /// per picture renderer, with a translated connector chosen by whether accString contains
    /// "&amp;". With none, the group and both first pictures are deactivated. m_accPics must hold
    /// at least two entries, since indexes 0 and 1 are always read.
    /// </summary>
    public void SetAccomplices()
    {
        {
            foreach (GameObject obj in jailMeshes)
            {
                Destroy(obj);
            }
            jailMeshes.Clear();

            string accString;
            var accomplices = MissionManager.Get().GetRequiredAccomplices(m_levelName, out accString);


            // Picture 0's object is active for one or more accomplices and picture 1's for two or
            // more. With exactly one accomplice, the renderers are then disabled below, so the
            // shared mesh alone is visible.
            m_accPics[0].gameObject.SetActive(accomplices.Count > 0);
            m_accPics[1].gameObject.SetActive(accomplices.Count > 1);
            m_accomplices.SetActive(accomplices.Count > 0);

            // The second connector is hidden by default and shown again only when there are three
            // or more accomplices.
            if (m_accText2)
                m_accText2.gameObject.SetActive(false);
            if (accomplices.Count == 1)
            {
                m_accText.gameObject.SetActive(false);
                if (m_accText2)
                    m_accText2.gameObject.SetActive(false);
                SetToAccMaterial(m_accomplices.renderer, accomplices[0]);
                m_accomplices.renderer.enabled = true;
                for (int i = 0; i < m_accPics.Length; ++i)
                {
                    m_accPics[i].enabled = false;
                }
            }
            else if (accomplices.Count > 1)
            {
                if (accomplices.Count > 2 && m_accText2)
                {
                    m_accText2.gameObject.SetActive(true);
                    // Example: three accomplices with "&" in accString set both connectors to
                    // AND_TEXT; without "&" both read OR_TEXT.
                    m_accText2.text = accString.Contains("&") ? StringTranslator.GetString("AND_TEXT") : StringTranslator.GetString("OR_TEXT");
                }
                m_accText.gameObject.SetActive(true);
                m_accText.text = accString.Contains("&") ? StringTranslator.GetString("AND_TEXT") : StringTranslator.GetString("OR_TEXT");
                m_accomplices.renderer.enabled = false;
                // Pictures beyond the accomplice count are disabled. Accomplices beyond the array
                // length get no picture.
                for (int i = 0; i < m_accPics.Length; ++i)
                {
                    if (i < accomplices.Count)
                    {
                        SetToAccMaterial(m_accPics[i], accomplices[i]);
                        m_accPics[i].enabled = true;
                    }
                    else
                        m_accPics[i].enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Only HACKER, DEMOLITION and WHEEL_MAN change the material; any other type keeps the current
    /// one. A robber in jail gets a copy of m_jailMeshObj placed at the renderer's position and
    /// rotation. The copy is parented to it and recorded in jailMeshes, so the next SetAccomplices
    /// destroys it.
    /// </summary>
    private void SetToAccMaterial(Renderer mesh, RobberInfo.ACCOMPLICE_TYPE accType)
    {
        switch (accType)
        {
            case RobberInfo.ACCOMPLICE_TYPE.HACKER:
                mesh.material = m_hackerMat;
                break;
            case RobberInfo.ACCOMPLICE_TYPE.DEMOLITION:
                mesh.material = m_demomanMat;
                break;
            case RobberInfo.ACCOMPLICE_TYPE.WHEEL_MAN:
                mesh.material = m_driverMat;
                break;
        }

        if (InventoryManager.Get().IsRobberOnJail(accType))
        {
            GameObject temp = (GameObject)Instantiate(m_jailMeshObj, mesh.transform.position, mesh.transform.rotation);
            temp.transform.parent = mesh.transform;
            // The scale is set after parenting, so the 1.18 factor is relative to the renderer's
            // transform.
            temp.transform.localScale = new Vector3(1.18f, 1.18f, 1.18f);
            temp.SetActive(true);
            jailMeshes.Add(temp);
        }
    }

    /// <summary>
    /// Writes the name to LoadActiveLevel as well as to the static field shared by all instances.
    /// The panel shows it on its next BeginAction or UpdateLevelDescription.
    /// </summary>
    public static void SetActiveLevel(string levelName)
    {
        LoadActiveLevel.m_activeLevel = levelName;
        m_levelName = levelName;
    }
    private void SetFreeItems()
    {
        if (m_freeItems == null)
        {
            m_freeItems = new List<GameObject>();
        }
        // Widgets from an earlier call are destroyed before the list is cleared.
        foreach (GameObject old in m_freeItems) Destroy(old);
        m_freeItems.Clear();

        // With no position slots, the method returns with the list empty and m_noCrewRequired left
        // as it was.
        int totalPositionSlots = m_freeItemPosition.Count;
        if (totalPositionSlots == 0)
        {
            return;
        }
        // One widget per slot, placed at the slot's position with the prefab's own rotation and
        // parented to this panel. Widgets that get no robber below keep the prefab's active state.
        for (int i = 0; i < totalPositionSlots; ++i)
        {
            Vector3 pos = m_freeItemPosition[i].transform.position;
            GameObject go = (GameObject)Instantiate(m_freeItemPrefab, pos, m_freeItemPrefab.transform.rotation);
            go.transform.parent = this.transform;

            m_freeItems.Add(go);
        }

        // Let's cycle through the robbers and items for our display.
        int freeItemUIIndex = 0;
        // A robber with null m_items is skipped, and so is a slot with a null m_item. An item
        // counts only when GetFreeItemCount is above zero. Example: three slots and robbers A with
        // two free items, B with none and C with one. Widgets 0 and 1 get A and C, and the index
        // ends at 2, so m_noCrewRequired is hidden.
        foreach (RobberInfo robber in InventoryManager.Get().AllRobbers)
        {
            if (robber.m_items == null)
                continue;
            List<InventoryManager.InventoryItem> robberItems = new List<InventoryManager.InventoryItem>();
            foreach (RobberInfo.ItemSlot curSlot in robber.m_items)
            {
                if (curSlot.m_item != null)
                {
                    int freeAmount = curSlot.m_item.GetFreeItemCount();
                    if (freeAmount > 0)
                        robberItems.Add(curSlot.m_item);
                }
            }

            // Robbers found after every widget is used are not listed.
            if (robberItems.Count > 0 && freeItemUIIndex < m_freeItems.Count)
            {
                m_freeItems[freeItemUIIndex].SetActive(true);
                m_freeItems[freeItemUIIndex].GetComponent<RobberAndItems>().SetInfo(robber, robberItems);
                freeItemUIIndex++;
            }
        }

        // Show the object that says there's no free items only when none were listed.
        m_noCrewRequired.gameObject.SetActive(freeItemUIIndex <= 0);
    }

    public void SetOptionalItems()
    {
        if (m_optionalItems == null)
        {
            m_optionalItems = new List<GameObject>();
        }
        // Widgets from an earlier call are destroyed so repeated calls do not stack them.
        foreach (GameObject old in m_optionalItems) Destroy(old);
        m_optionalItems.Clear();

        // With no position slots, the method returns before SetHintItems, so the hint items stay
        // as they were.
        int totalPositionSlots = m_optionalItemPosition.Count;
        if (totalPositionSlots == 0)
        {
            return;
        }

        // Element 0 is read below, so the array must have at least one entry.
        string[] optionalItems = MissionManager.Get().GetOptionalItems(m_levelName);

        string accomplices;
        var requiredAccomplices = MissionManager.Get().GetRequiredAccomplices(m_levelName, out accomplices);


        // The section and the none label are put back first, as a job shown before may have
        // changed them. An empty first entry, or a need for more than one accomplice, hides the
        // whole optional gear section.
        transform.FindChild("OptionalGear").gameObject.SetActive(true);
        transform.FindChild("OptionalGearHighlight").gameObject.SetActive(true);
        m_optionalItemsNone.renderer.enabled = false;
        if (optionalItems[0] == string.Empty || requiredAccomplices.Count > 1)
        {
            transform.FindChild("OptionalGear").gameObject.SetActive(false);
            transform.FindChild("OptionalGearHighlight").gameObject.SetActive(false);
            // Every path past the slot check hands the full array to SetHintItems, including the
            // hidden and "NONE" cases.
            MissionManager.Get().SetHintItems(optionalItems);
            return;
        }
        else if (optionalItems[0] == "NONE")
        {
            m_optionalItemsNone.renderer.enabled = true;
            MissionManager.Get().SetHintItems(optionalItems);
            return;
        }

        int optItemUIIndex = 0;
        // Each name takes the next position slot in order, so the list needs at least as many
        // slots as names. Each widget is activated and given its name through
        // OptionalItems.SetInfo.
        foreach (string itemName in optionalItems)
        {
            Vector3 pos = m_optionalItemPosition[optItemUIIndex].transform.position;
            GameObject go = (GameObject)Instantiate(m_optionalItemPrefab, pos, m_optionalItemPrefab.transform.rotation);
            go.transform.parent = this.transform;

            m_optionalItems.Add(go);
            m_optionalItems[optItemUIIndex].SetActive(true);
            m_optionalItems[optItemUIIndex].GetComponent<OptionalItems>().SetInfo(itemName);

            optItemUIIndex++;
        }
        MissionManager.Get().SetHintItems(optionalItems);
    }

    /// <summary>
    /// Refreshes only the job texts, the bonus labels and the required items. It leaves the
    /// diamonds, cash, high score, accomplices and item widgets untouched. All of it runs inside a
    /// catch that discards exceptions, so a failure stops the refresh at that step and the texts
    /// set before it remain.
    /// </summary>
    public void UpdateLevelDescription()
    {
        try
        {
            if (m_levelName == null)
            m_levelName = Application.loadedLevelName;

            MissionManager missionMng = MissionManager.Get();



            m_jobTitle.GetComponent<TypewriteText>().SetText(StringTranslator.GetString(missionMng.GetJobName(m_levelName)));

            m_jobDesc.GetComponent<TypewriteText>().SetText(StringTranslator.GetString(missionMng.GetJobDesc(m_levelName)));
            m_locationTitle.GetComponent<TypewriteText>().SetText(StringTranslator.GetString(missionMng.GetLocation(m_levelName)));
            m_bonusTitle.GetComponent<TypewriteText>().SetText(StringTranslator.GetString("BONUS_TEXT"));

            InventoryManager.Get().SetRequiredItems(missionMng.GetRequiredItems(m_levelName));

            m_bonusItems.GetComponent<TypewriteText>().SetText(string.Format(StringTranslator.GetString("ITEM_BONUS_TEXT"), missionMng.GetItemUseGoal(m_levelName)));
            m_bonusTime.GetComponent<TypewriteText>().SetText(string.Format(StringTranslator.GetString("TIME_BONUS_TEXT"), missionMng.GetCompletionTimeGoalString(m_levelName)));
            m_bonusCallingCards.GetComponent<TypewriteText>().SetText(string.Format(StringTranslator.GetString("CALLING_CARD_BONUS_TEXT"), missionMng.GetCallingCardGoal(m_levelName)));

            TextMesh newDesc = m_jobDesc.GetComponent<TextMesh>();
            if (newDesc != null)
            {
                newDesc.text = StringTranslator.GetString(missionMng.GetJobDesc(m_levelName));
                FontBoundingBox fontUpdate = m_jobDesc.GetComponent<FontBoundingBox>();
                if (fontUpdate != null)
                {
                    fontUpdate.UpdateFont();
                }
            }
        }
        catch
        {
        }
    }
    /// <summary>
    /// Jail overlays spawned by SetToAccMaterial; emptied and destroyed at the start of each
    /// SetAccomplices.
    /// </summary>
    private List<GameObject> jailMeshes = new List<GameObject>();
    public TextMesh m_jobTitle;
    public TextMesh m_jobDesc;
    public TextMesh m_locationTitle;

    public TextMesh m_bonusTitle;
    public TextMesh m_bonusTime;
    public TextMesh m_bonusItems;
    public TextMesh m_bonusCallingCards;

    public TextMesh m_cashTitle;
    public TextMesh m_cashTotal;
    public TextMesh m_bucksTotal;
    public GameObject m_fatBucksIcon;

    public TextMesh m_highScoreTotal;
    public TextMesh m_highScoreTitle;
    public TextMesh m_noCrewRequired;
    public TextMesh m_optionalItemsNone;
    public TextMesh m_haulText;


    public GameObject m_bonusTimeDiamond;

    public GameObject m_bonusItemDiamond;
    public GameObject m_bonusCallingCardDiamond;

    public GameObject m_accomplices;
    public TextMesh m_accText;
    public TextMesh m_accText2;
    /// <summary>
    /// Picture renderers for two or more accomplices; indexes 0 and 1 are always accessed.
    /// </summary>
    public Renderer[] m_accPics;

    public Material m_demomanMat;
    public Material m_hackerMat;
    public Material m_driverMat;
    public GameObject m_jailMeshObj;

    public Texture2D m_diamondCompleteTexture;
    public Texture2D m_diamondIncompleteTexture;

    public GameObject m_freeItemPrefab;
    /// <summary>
    /// Each entry's position places one free-item widget; the count sets how many widgets are made.
    /// </summary>
    public List<GameObject> m_freeItemPosition;
    private List<GameObject> m_freeItems;

    public GameObject m_optionalItemPrefab;
    public List<GameObject> m_optionalItemPosition;
    private List<GameObject> m_optionalItems;
    /// <summary>
    /// Static, so every instance and SetActiveLevel share one level name; null means the loaded
    /// scene's name.
    /// </summary>
    static string m_levelName = null;
}
