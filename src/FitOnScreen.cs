/*
 * Once at start, scales and moves this object so a mesh fills a chosen fraction of the screen at a
 * chosen screen position. It uses the first camera whose culling mask includes the mesh's layer.
 * It then measures the mesh's on-screen size from its bounds and multiplies the current scale by
 * the ratio of the wanted pixel size to the measured one.
 */
using UnityEngine;

public class FitOnScreen : MonoBehaviour
{
    public MeshRenderer mesh;
    public float widthRatio = 1f;   // Width ratio relatively to the screen
    public float heightRatio = 1f;  // Height ratio relatively to the screen

    public float posXRatio = 0.5f;  // Left := 0, Right := 1
    public float posYRatio = 0.5f;  // Down := 0, Up := 1

    private Camera theCamera;

    public bool special = false;

    private void Start()
    {
        if (!mesh)
        {
            return;
        }
        // Zero extents would give a zero on-screen size to divide by.
        if (mesh.bounds.extents == Vector3.zero)
        {
            return;
        }
        // Get the camera that sees the specified mesh.
        foreach (Camera current in Camera.allCameras)
        {
            // Tests the bit for the mesh's layer in the camera's culling mask.
            if ((current.cullingMask & 1 << mesh.gameObject.layer) != 0)
            {
                theCamera = current;
                break;
            }
        }
        if (!theCamera)
        {
            return;
        }

        // Calcurate THIS ratio.
        Vector3 meshCenterPosOnScreen = theCamera.WorldToScreenPoint(mesh.bounds.center);
        // Projecting the centre and the centre plus extents gives half the on-screen width and
        // height, which are then doubled.
        Vector3 meshTopCornerPosOnScreen = theCamera.WorldToScreenPoint(mesh.bounds.extents + mesh.bounds.center);
        float meshWidth = (meshTopCornerPosOnScreen.x - meshCenterPosOnScreen.x) * 2f;
        float meshHeight = (meshTopCornerPosOnScreen.y - meshCenterPosOnScreen.y) * 2f;

        if (meshWidth == 0 || meshHeight == 0)
        {
            Debug.LogWarning("MeshWidth or MeshHeight is 0.");
            return;
        }

        int width = (int)theCamera.pixelWidth;
        int height = (int)theCamera.pixelHeight;
        // For example, a 1000-pixel-wide camera, a widthRatio of 0.5 and a mesh measuring 250
        // pixels give 2, which doubles the x scale.
        float finalWidth = width * widthRatio / meshWidth;
        float finalHeight = height * heightRatio / meshHeight;
        if (special)
            finalHeight = finalWidth;

        // In special mode the width factor is used for both axes and applied to x and y; otherwise
        // the height factor goes on local z.
        if (special)
            transform.localScale = new Vector3(finalWidth * transform.localScale.x, finalHeight * transform.localScale.y, transform.localScale.z);
        else
            transform.localScale = new Vector3(finalWidth * transform.localScale.x, transform.localScale.y, finalHeight * transform.localScale.z);

        Vector3 finalPosOnScreen = theCamera.ScreenToWorldPoint(new Vector3(width * posXRatio, height * posYRatio, 0f));
        // Depth is fixed at -28 regardless of the converted point.
        finalPosOnScreen.z = -28;

        if (special)
        {
            // Special mode shifts by the mesh's offset in x and y only, keeping the current depth.
            Vector3 diff = finalPosOnScreen - mesh.transform.position;
            transform.position += new Vector3(diff.x, diff.y, 0f);
        }
        else
        {
            transform.position = finalPosOnScreen;
        }
    }

    private void Update()
    {

    }
}
