/*
 * Queues on-screen notices in a shared static list so that only the entry at index 0 is shown.
 * While a notice is shown, popups are hidden and camera movement is frozen. Start registers each
 * instance and hides its children. Update then shows them once the loading screen is hidden, or at
 * once for an immediate notice. Popups are found by name across the scene, and their earlier
 * active state is saved in a second static list so that EnableAllPopups can put each one back.
 * Destroying a notice restores the popups, removes it from the queue, and then brings the next
 * entry forward. That step hides the popups again and keeps the camera frozen.
 */
using System.Collections.Generic;
using UnityEngine;

public class NotificationBehavior : MonoBehaviour
{
    /// <summary>
    /// Pairs a popup object with whether it was active at the moment DisableAllPopups hid it. As a
    /// struct it compares by value, so the same object with the same flag counts as one entry.
    /// </summary>
    private struct PopupInformation
    {
        public bool bWasPopupOriginallyActive;
        public GameObject PopupReference;

        public PopupInformation(bool activeFlag, GameObject objectReference)
        {
            this.bWasPopupOriginallyActive = activeFlag;
            this.PopupReference = objectReference;
        }
    }

    /// <summary>
    /// A level load with one of these names clears the show-after-loading flag instead of setting
    /// it.
    /// </summary>
    private List<string> mCinematicSceneList = new List<string> { "1_Start", "Opening_Cinematic", "Conclusion_Cinematic" };
    /// <summary>
    /// Index 0 is the notice that is, or will be, shown. Every later entry stays deactivated until
    /// UnregisterNotification moves it to the front.
    /// </summary>
    private static List<NotificationBehavior> mActiveNotifications = new List<NotificationBehavior>();
    private LoadingScreen mLoadingScreenReference;
    /// <summary>
    /// While true, Update shows the notice on the first frame the loading screen is hidden, or
    /// right away if it is immediate, and then clears the flag.
    /// </summary>
    private bool bEnableAfterLoadingScreen;
    /// <summary>
    /// Filled by DisableAllPopups and emptied by EnableAllPopups or OnReturnedToTitleScreen.
    /// </summary>
    private static List<PopupInformation> mPopupList = new List<PopupInformation>();

    public bool bDisplayImmediately;

    private GameObject mGUICameraReference;

    public bool DisplayImmediately
    {
        get
        {
            return this.bDisplayImmediately;
        }
        set
        {
            // Setting the property to true also arms the flag, so the next Update shows the
            // notice. Setting the public field directly does not arm it.
            if (value)
            {
                this.bEnableAfterLoadingScreen = true;
            }
            this.bDisplayImmediately = value;
        }
    }

    public bool UsesMultipleButtons { get; set; }

    void Start()
    {
        this.mLoadingScreenReference = LoadingScreen.Get();
        // The notice survives scene loads, so the queue persists from one level to the next.
        Object.DontDestroyOnLoad(this.gameObject);
        if (bDisplayImmediately)
        {
            RegisterImmediateNotification(this);
        }
        else
        {
            RegisterNotification(this);
        }

        // Children start hidden in every case. A notice that is not immediate is shown only once
        // something arms bEnableAfterLoadingScreen: OnLevelWasLoaded, the property, or the else
        // branch of RegisterImmediateNotification.
        SetEnabled(false);
    }

    void Update()
    {
        if (this.bEnableAfterLoadingScreen)
        {
            if (this.mLoadingScreenReference.IsLoadingScreenHidden() ||
                this.bDisplayImmediately)
            {
                // Only display this object if and when the Loading Screen is not visible
                SetEnabled(true);
                this.bEnableAfterLoadingScreen = false;

                // Retrieve the reference to the GUI Camera
                this.mGUICameraReference = GameObject.Find("GUICamera");

                // Don't allow the Popups to be enabled when a Notification is being displayed
                DisableAllPopups();

                // If a notification appears on screen, disable the camera movement
                CameraSystem.DisableCameraMovement(gameObject);
            }
        }

        // Runs every frame, even while the notice is still hidden.
        UpdatePosition();
    }

    void OnLevelWasLoaded(int levelNumber)
    {
        string loadedLevel = Application.loadedLevelName;
        bool bIsCinematicLevelLoaded = false;

        foreach (string levelName in this.mCinematicSceneList)
        {
            if (levelName == loadedLevel)
            {
                bIsCinematicLevelLoaded = true;
                break;
            }
        }

        // Each load of a scene outside the list arms the notice again, while a listed scene
        // disarms it.
        this.bEnableAfterLoadingScreen = !bIsCinematicLevelLoaded;
    }

    void SetEnabled(bool bEnabled)
    {
        SetChildrenActive(transform, bEnabled);
    }

    /// <summary>
    /// Recurses depth-first. A single-button notice never touches the Button1 and Button2 subtrees,
    /// and a multi-button notice never touches SingleButton. This leaves the unused button layout
    /// as it was.
    /// </summary>
    void SetChildrenActive(Transform parent, bool bEnableChildren)
    {
        foreach (Transform xform in parent)
        {
            // If the notification uses multiple buttons,
            // dont disable the children on the buttons
            if (!UsesMultipleButtons)
            {
                if (xform.name != "Button1" && xform.name != "Button2")
                {
                    SetChildrenActive(xform, bEnableChildren);
                    xform.gameObject.SetActive(bEnableChildren);
                }
            }
            else
            {
                if (xform.name != "SingleButton")
                {
                    SetChildrenActive(xform, bEnableChildren);
                    xform.gameObject.SetActive(bEnableChildren);
                }
            }
        }
    }

    /// <summary>
    /// Popups are restored before unregistering, because UnregisterNotification hides them again if
    /// another notice remains.
    /// </summary>
    void OnDestroy()
    {
        // When a notification is no longer visible, allow camera movement again
        CameraSystem.EnableCameraMovement(gameObject);

        // Allow all PopupBehaviors to be active
        EnableAllPopups();

        // Remove the notification
        UnregisterNotification(this);
    }

    void UpdatePosition()
    {
        // Find is retried each frame until a GUICamera exists. The frame that finds it does not
        // move the notice yet.
        if (this.mGUICameraReference == null)
        {
            this.mGUICameraReference = GameObject.Find("GUICamera");
        }
        else
        {
            // Offsets along world z, not along the camera's facing. For example, a camera at (0,
            // 5, -10) puts the notice at (0, 5, -8).
            this.gameObject.transform.position = new Vector3(
                                     this.mGUICameraReference.transform.position.x,
                                     this.mGUICameraReference.transform.position.y,
                                     this.mGUICameraReference.transform.position.z + 2.0f);
        }
    }

    /// Notification management functions

    static void RegisterNotification(NotificationBehavior notification)
    {
        // A notice behind the first is deactivated as a whole, which stops its Update until it
        // reaches the front.
        mActiveNotifications.Add(notification);

        if (mActiveNotifications.Count > 1)
        {
            notification.gameObject.SetActive(false);
        }
    }

    static void RegisterImmediateNotification(NotificationBehavior notification)
    {
        // A first notice not shown yet is jumped: the new notice goes ahead of it.
        if (mActiveNotifications.Count > 0 && !IsEnabled(mActiveNotifications[0]))
        {
            // The former first entry is deactivated and slides to index 1; it is reactivated when
            // the new notice is destroyed. This branch does not arm the new notice's flag.
            mActiveNotifications[0].gameObject.SetActive(false);
            mActiveNotifications.Insert(0, notification);
        }
        else
        {
            // Arms the flag so Update shows the notice next frame. If the queue is not empty,
            // RegisterNotification still deactivates it.
            notification.bEnableAfterLoadingScreen = true;
            RegisterNotification(notification);
        }
    }

    /// <summary>
    /// Returns the activeSelf of the last child in order that is not a button, or false when there
    /// is no such child.
    /// </summary>
    static bool IsEnabled(NotificationBehavior notification)
    {
        bool isEnabled = false;
        // Shown when the children that SetEnabled switches are on.
        foreach (Transform xform in notification.transform)
        {
            if (xform.name != "Button1" && xform.name != "Button2" && xform.name != "SingleButton")
            {
                isEnabled = xform.gameObject.activeSelf;
            }
        }

        return isEnabled;
    }

    static void UnregisterNotification(NotificationBehavior notification)
    {
        // Removing a notice that is not in the list changes nothing.
        mActiveNotifications.Remove(notification);

        if (mActiveNotifications.Count > 0)
        {
            // The whole object is reactivated first, because RegisterNotification deactivated it;
            // then its children are shown.
            mActiveNotifications[0].gameObject.SetActive(true);
            // Re-enable the next notification
            mActiveNotifications[0].SetEnabled(true);

            // Another notification is still displayed, so keep the popups hidden
            // and the camera movement disabled
            DisableAllPopups();
            CameraSystem.DisableCameraMovement(mActiveNotifications[0].gameObject);
        }
    }

    public static void OnReturnedToTitleScreen()
    {
        // Object.Destroy is deferred to the end of the frame, so the list is still intact during
        // the loop. When the later OnDestroy calls run, they find both lists empty and do nothing.
        int mActiveNotificationCount = mActiveNotifications.Count;

        for (int i = 0; i < mActiveNotificationCount; i++)
        {
            if (mActiveNotifications[i] != null)
            {
                Object.Destroy(mActiveNotifications[i].gameObject);
            }
        }

        mActiveNotifications.Clear();
        // Saved popup states are dropped, so those popups are not restored afterwards.
        mPopupList.Clear();
    }

    /// Popup Management functions
    static void DisableAllPopups()
    {
        // FindObjectsOfType returns only active objects, so inactive popups are neither recorded
        // nor changed.
        GameObject[] gameObjects = Object.FindObjectsOfType<GameObject>();
        foreach (GameObject obj in gameObjects)
        {
            if (obj == null)
            {
                continue;
            }

            // Disable the General Item, Buy Prompt and other Popups if they
            // are active
            if (obj.name.Contains("General") ||
                obj.name.Contains("BuyPrompt") ||
                obj.name.Contains("Popup"))
            {
                // Names match as substrings, so an object named ItemPopupLarge is treated as a
                // popup.
                PopupInformation popupInfo = new PopupInformation(obj.activeSelf, obj);
                // Because the comparison is by value, repeated calls do not add the same object
                // and state twice.
                if (!mPopupList.Contains(popupInfo))
                {
                    mPopupList.Add(popupInfo);
                }

                obj.SetActive(false);
            }
        }
    }

    static void EnableAllPopups()
    {
        foreach (PopupInformation popupInfo in mPopupList)
        {
            if (popupInfo.PopupReference != null)
            {
                // Each popup goes back to its recorded state. Camera movement is blocked again for
                // each popup that was active, as an open popup does.
                popupInfo.PopupReference.SetActive(popupInfo.bWasPopupOriginallyActive);
                if (popupInfo.bWasPopupOriginallyActive)
                {
                    CameraSystem.DisableCameraMovement(popupInfo.PopupReference);
                }
            }
        }

        // Emptied so the next DisableAllPopups records states afresh.
        mPopupList.Clear();
    }
}
