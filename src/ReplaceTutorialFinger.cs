using UnityEngine;

/// <summary>
/// Repositions the tutorial hand at the target robber's collider and keeps it facing the camera.
/// </summary>
public class ReplaceTutorialFinger : MonoBehaviour
{
    public Texture ReplacementTexturePS4;
    public Texture ReplacementTextureXBoxOne;
    public GameObject ReferenceToTargetRobber;
    private BoxCollider mReferenceToRobberCollider;
    private Transform mCursorTransform;
    private Camera mMainCamera;

    // Use this for initialization
	void Start () 
    {
        // The object destroys itself on start, so Initialize is never reached from the code here.
        // The destroy lands at the end of the frame: Update is kept from running before it.
        Destroy(this.gameObject);
        enabled = false;
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Requires Initialize to have set the collider and cursor first. Until then both are null.
        this.mCursorTransform.position = this.mReferenceToRobberCollider.bounds.min;

        UpdateIconRotation();
	}

    private void ReplaceCursorTexture()
    {
        GameObject tutorialExecutionObj = GameObject.Find("TutorialExecution");
        if (tutorialExecutionObj != null)
        {
            TutorialManager tutorialManager = tutorialExecutionObj.GetComponent<TutorialManager>();
            if (tutorialManager != null)
            {
                // Stops the tutorial manager from moving the cursor so this script can position
                // it.
                tutorialManager.cursorSpeed = 0f;
            }

            // Follows the path Cursor/Hand/HandGUI and stops at the first missing link.
            Transform cursorTransform = tutorialExecutionObj.transform.FindChild("Cursor");
            if (cursorTransform != null)
            {
                cursorTransform = cursorTransform.FindChild("Hand");
            }

            if (cursorTransform != null)
            {
                cursorTransform = cursorTransform.FindChild("HandGUI");
            }

            if (cursorTransform != null)
            {
                Vector3 pos = cursorTransform.position;
                pos.y += 2f;
                cursorTransform.position = pos;
                // A flattened scale of 0.1 on x and z.
                cursorTransform.localScale = new Vector3(0.1f, 1f, 0.1f);

                mCursorTransform = cursorTransform;
                // Moved to the "Robbers" layer, so cameras that render that layer can show it.
                this.mCursorTransform.gameObject.layer = LayerMask.NameToLayer("Robbers");
            }
        }
    }

    private void Initialize()
    {
        ReplaceCursorTexture();

        GameObject mainCameraObj = GameObject.Find("Main Camera");
        if (mainCameraObj != null)
        {
            mMainCamera = mainCameraObj.GetComponent<Camera>();
        }

        if (this.ReferenceToTargetRobber != null)
        {
            this.mReferenceToRobberCollider = this.ReferenceToTargetRobber.GetComponent<BoxCollider>();
        }

        // If any of the elements needed to render correctly is missing,
        // deactivate and destroy this object.
        if (this.mReferenceToRobberCollider == null ||
            this.mMainCamera == null ||
            this.mCursorTransform == null)
        {
            this.gameObject.SetActive(false);
            Destroy(this.gameObject);
        }
    }

    private void UpdateIconRotation()
    {
        // Make sure the hand icon is always placed facing the camera so it is visible
        Vector3 rotation = this.mCursorTransform.eulerAngles;
        // Example: a camera pitched at 30° gives the icon a tilt of 60°.
        rotation.x = 90.0f - mMainCamera.transform.eulerAngles.x;

        this.mCursorTransform.eulerAngles = rotation;
    }
}
