/*
 * Holds one tutorial step: a list of focus objects the cursor visits in turn, a completion
 * condition, and flags telling TutorialManager whether to show the cursor, line, circle and text.
 * A tip completes when ReceiveEvent gets its learnEvent, when maxTime seconds of paused-aware time
 * pass, when its popup is dismissed or was already completed for the level, or when GoToNext runs
 * out of cycles. TutorialManager calls StartTip when the tip becomes active, then reads Completed,
 * GetCurrentPos and GetCurrentLayer each frame and calls GoToNext once the cursor has rested.
 * Focus objects can be given by name and are looked up in Start and again in StartTip.
 */
using UnityEngine;
using Vectrosity;
using System.Collections.Generic;//list

public class TutorialTip : MonoBehaviour
{
    /// <summary>
    /// Chooses what GoToNext does after the last focus object: ONCE completes and stays there,
    /// REPEAT wraps to the first, RETURN walks back toward the first.
    /// </summary>
    public enum CycleMode
    {
        ONCE = 0,
        REPEAT = 1,
        RETURN = 2
    }

    //inspector list of gameobjects which will be focuses of attention for this tip
    public List<GameObject> focusObjects = new List<GameObject>();
    /// <summary>
    /// Event name that completes this tip when passed to ReceiveEvent.
    /// </summary>
    public string learnEvent;
    private bool conditionComplete;
    public CycleMode cycleMode = CycleMode.REPEAT;
    //zero means infinite, any other number above that, the number of repeat cycles to make. so 5 means cycle the 'focusObjects' 5 times before calling it completed
    public int repeatCount = 0;
    /// <summary>
    /// Counts finished cycles, compared against repeatCount.
    /// </summary>
    private int repeatsMade;
    private bool returning = false;//only for return mode
    private int curFocusID = 0;

    //flags for drawing the sprites and vectorlines this tip should use
    public bool showCursor = true;
    public bool showLine = true;
    public bool showCircle = true;
    public bool showText = true;

    public VectorLine line;
    /// <summary>
    /// When non-empty, focusObjects is rebuilt from these names through GameObject.Find, and names
    /// with no match are skipped.
    /// </summary>
    public List<string> focusObjectNames = new List<string>();
    private Vector3[] points;

    private TextMesh textMesh;

    private GameObject lineAnchor;

    /// <summary>
    /// Above 0, completes the tip that many seconds after StartTip; 0 or less turns the timeout
    /// off.
    /// </summary>
    public float maxTime;
    private float startTimeStamp;

    private string sound = "sx_tutorial_text";
    public bool drawPathLines;
    public bool DependsOnInputDevice = false;
    /// <summary>
    /// A popup tip has its line, circle and text turned off in Start and opens a popup in StartTip.
    /// </summary>
    public bool isPopup = false;
    public Texture2D popupTexture;
    public string PopupMessage = string.Empty;
    public string popupTitle = string.Empty;
    public GameObject specialCursor;
    public bool snapImmediate;

    public bool Completed
    {
        get { return conditionComplete; }
    }

    // getters
    public int CurFocusID
    {
        get { return curFocusID; }
    }

    void Start()
    {
        if (focusObjectNames.Count > 0)
        {
            focusObjects = new List<GameObject>();
            foreach (string objectName in focusObjectNames)
            {
                GameObject focusable = GameObject.Find(objectName);
                if (focusable)
                {
                    focusObjects.Add(focusable);
                }
            }
        }

        // Picks the first transform named "LineAnchor" in the tip's hierarchy, the tip's own
        // transform included.
        Transform[] transforms = GetComponentsInChildren<Transform>();
        foreach (Transform trans in transforms)
        {
            if (trans && trans.name == "LineAnchor")
            {
                lineAnchor = trans.gameObject;
                break;
            }
        }

        if (isPopup)
        {
            showLine = false;
            showCircle = false;
            showText = false;
        }

        textMesh = gameObject.GetComponentInChildren<TextMesh>();
        // Shows or hides the text's parent object to match showText.
        textMesh.transform.parent.gameObject.SetActive(showText);
        startTimeStamp = CNR_GameManager.PausedTime;

        Transform tipContentTransform = transform.FindChild("TipContent");
        Transform tipTextTransform = tipContentTransform != null ? tipContentTransform.FindChild("TipText") : null;
        TranslateText translateText = tipTextTransform != null ? tipTextTransform.GetComponent<TranslateText>() : null;
        // Retranslation is requested for when the text object is later enabled.
        if (translateText != null)
        {
            // we need to specially request that this translation be updated once the text becomes enabled.
            translateText.RetranslateOnEnable = true;
        }
    }

    public Vector3 GetAnchorPoint()
    {
        if (lineAnchor)
        {
            return lineAnchor.transform.position;
        }
        return transform.position;
    }

    /// <summary>
    /// Resets progress and the timeout clock, so a tip that completed while not active starts again
    /// from its first focus object.
    /// </summary>
    public void StartTip()
    {
        if (focusObjectNames.Count > 0)
        {
            focusObjects = new List<GameObject>();
            foreach (string objectName in focusObjectNames)
            {
                GameObject focusable = GameObject.Find(objectName);
                if (focusable)
                {
                    focusObjects.Add(focusable);
                }
            }
        }

        repeatsMade = 0;
        curFocusID = 0;
        conditionComplete = false;
        startTimeStamp = CNR_GameManager.PausedTime;
        if (isPopup)
        {
            // If the level's tutorial is already marked completed, the popup is skipped and the
            // tip completes at once, without its sound.
            if (MissionManager.Get().GetTutorialCompleted(Application.loadedLevelName))
            {
                conditionComplete = true;
                return;
            }
            else
            {
                // A single "OK!" button whose callback, DismissPopup, completes the tip.
                List<Popup.ButtonInfo> btns = new List<Popup.ButtonInfo>();
                Popup.ButtonInfo btn = new Popup.ButtonInfo();
                btn.m_text = "OK!";
                btn.m_buttonSelected = DismissPopup;
                btns.Add(btn);

                if (popupTitle != string.Empty)
                {
                    // popupTitle is replaced in place by its translation.
                    popupTitle = StringTranslator.GetString(popupTitle);
                }
                PopupCreator.CreatePopup(popupTitle, GetText(), btns, popupTexture);
            }
        }

        if (showText)
        {
            GameManager.PlaySound(sound);
        }
    }

    public void DismissPopup(System.Object obj)
    {
        conditionComplete = true;
    }

    void Update()
    {
        if (drawPathLines)
            UpdateLine();

        // Example: a tip started at paused time 10 with maxTime 5 completes on the first frame
        // after time 15.
        if (maxTime > 0 && CNR_GameManager.PausedTime - startTimeStamp > maxTime)
        {
            conditionComplete = true;
            startTimeStamp = 0;
        }
    }


    public void SetText(string text)
    {
        if (!textMesh)
        {
            textMesh = gameObject.GetComponentInChildren<TextMesh>();
        }
        textMesh.text = text;
    }

    /// <summary>
    /// For a popup with a message, the text is set to the translated PopupMessage; otherwise any
    /// TranslateText on the mesh refreshes it. The mesh's text is returned either way.
    /// </summary>
    public string GetText()
    {
        if (!textMesh)
        {
            textMesh = gameObject.GetComponentInChildren<TextMesh>();
        }

        if (textMesh)
        {
            if (isPopup && PopupMessage != string.Empty)
            {
                if (DependsOnInputDevice)
                {
                    textMesh.text = StringTranslator.GetString(PopupMessage);
                }
                else
                {
                    textMesh.text = StringTranslator.GetString(PopupMessage);
                }
            }
            else if (textMesh.GetComponent<TranslateText>())
            {
                textMesh.GetComponent<TranslateText>().Translate();
            }
        }

        return textMesh.text;
    }

    /// <summary>
    /// Builds a 3D path line through every focus object once, styled by the first focus object's
    /// LineStyle and parented to the tip; fewer than two focus objects turn drawPathLines off.
    /// Later frames set drawEnd to curFocusID so only the part already reached is drawn, and
    /// reapply the texture scale.
    /// </summary>
    void UpdateLine()
    {
        if (line == null)
        {
            LineStyle style = focusObjects[0].GetComponent<LineStyle>();
            if (style)
            {
                if (focusObjects.Count <= 1)
                {
                    Debug.Log("Can't make a line with only one point.");
                    drawPathLines = false;
                    return;
                }

                points = new Vector3[focusObjects.Count];
                for (int i = 0; i < focusObjects.Count; ++i)
                {
                    points[i] = focusObjects[i].transform.position;
                }
                line = style.MakeLine("TipLine" + name, points);
                line.vectorObject.transform.parent = transform;

                line.Draw3DAuto();

                line.drawEnd = curFocusID;
            }
            else
            {
                Debug.LogWarning("Trying to draw line for tip but no style found");
            }
        }
        else
        {
            line.drawEnd = curFocusID;

            LineStyle style = focusObjects[0].GetComponent<LineStyle>();
            if (style)
            {
                line.SetTextureScale(style.textureScale, style.textureOffset);
            }
        }
    }

    /// <summary>
    /// An out-of-range focus index falls back to the tip's own position.
    /// </summary>
    public Vector3 GetCurrentPos()
    {
        if (focusObjects != null && curFocusID >= 0 && curFocusID < focusObjects.Count)
        {
            return focusObjects[curFocusID].transform.position;
        }
        else
        {
            return transform.position;
        }
    }

    public Vector3 GetStartPos()
    {
        if (focusObjects != null && focusObjects.Count > 0)
        {
            return focusObjects[0].transform.position;
        }
        else
        {
            return transform.position;
        }
    }

    /// <summary>
    /// Example with REPEAT and three focus objects: 0, 1, 2, then the index reaches 3, wraps to 0
    /// and counts one repeat, and a repeatCount of 1 completes the tip there. With RETURN the index
    /// steps back from the end, and reaching 0 counts another repeat before it moves forward again.
    /// </summary>
    public void GoToNext()
    {
        if (returning && curFocusID <= 0)
        {
            returning = false;
            ++repeatsMade;
        }
        if (returning)
        {
            --curFocusID;
        }
        else
        {
            ++curFocusID;
        }

        if (curFocusID >= focusObjects.Count)
        {
            if (cycleMode == CycleMode.REPEAT)
            {
                curFocusID = 0;
                ++repeatsMade;
            }
            else if (cycleMode == CycleMode.RETURN)
            {
                returning = true;
                ++repeatsMade;
                --curFocusID;

            }
            else//change happens 
            {
                curFocusID = focusObjects.Count - 1;
                conditionComplete = true;
            }

            if (repeatCount > 0 && repeatsMade >= repeatCount)
            {
                conditionComplete = true;
            }
        }

        // play the sound
        if (curFocusID < focusObjects.Count)
        {
            //play sfx
            NavNode navNode = focusObjects[curFocusID].GetComponent<NavNode>();
            if (navNode)
            {
                CNR_GameManager gameManager = GameObject.Find("GamePlay").GetComponent<CNR_GameManager>();
                if (navNode.nodeType == NavNode.NodeType.STAR)
                {
                    gameManager.PlayDiamondSound();
                }
                else
                {
                    gameManager.PlayNodeSound();
                }
            }
        }
    }

    /// <summary>
    /// A match sets the tip as complete; nothing here resets it except StartTip.
    /// </summary>
    public void ReceiveEvent(string eventName)
    {
        if (learnEvent == eventName)
        {
            conditionComplete = true;
        }
    }

    /// <summary>
    /// Moves the text content's parent and its direct children onto the given layer so the same
    /// camera renders them.
    /// </summary>
    void UpdateContentLayer(LayerMask layer)
    {
        Transform content = textMesh.transform.parent;
        content.gameObject.layer = (int)layer;

        for (int i = 0; i < content.GetChildCount(); i++)
        {
            content.GetChild(i).gameObject.layer = (int)layer;
        }
    }

    /// <summary>
    /// Returns the current focus object's layer, or Default when the index is out of range; an FG
    /// layer also moves the tip's text content onto FG as a side effect, every time this is called.
    /// </summary>
    public LayerMask GetCurrentLayer()
    {
        LayerMask layer;
        if (curFocusID >= 0 && curFocusID < focusObjects.Count)
        {
            layer = (LayerMask)focusObjects[curFocusID].layer;
        }
        else
        {
            layer = (LayerMask)LayerMask.NameToLayer("Default");
        }

        if (LayerMask.NameToLayer("FG") == (int)layer)
        {
            UpdateContentLayer(layer);
        }

        return layer;
    }

}
