using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class Debug_NameNetID : NetworkBehaviour
{

    public GameObject debugCanvasPrefab;
    private bool hide;

    void Update()
    {

        // F7 toggles the labels; hide is true while they are shown.
        if (Input.GetKeyDown(KeyCode.F7))
        {
            if (hide == false)
            {
                AddTextNameDisplaysToNetIDObjects();
            }
            else
            {
                DeleteDebugCanvases();
            }
            hide = !hide;
        }
    }

    // A function for managing the adding of text objects to network identities.
    void AddTextNameDisplaysToNetIDObjects()
    {
        // A counter for how many network identities were found.
        int numberOfNetIDs = 0;
        // Find all current debug canvases and delete them.
        foreach (GameObject _debugNames in GameObject.FindGameObjectsWithTag("Debug"))
        {
            // This clears every object tagged "Debug", not only the labels, so repeated presses do
            // not stack labels.
            Destroy(_debugNames);
        }
        // Cycle through all network identities in the scene.
        foreach (NetworkIdentity item in FindObjectsOfType<NetworkIdentity>())
        {
            // Add debug canvas to transform(the + vector3 represents the height it offsets)
            GameObject _go = Instantiate(debugCanvasPrefab, item.transform.position + new Vector3(0, 0, 0), item.transform.rotation);
            // Set parent to network identity.
            _go.transform.parent = item.transform;
            // Set text of canvas object to name of network identity.
            _go.GetComponentInChildren<Text>().text = item.transform.name;
            // Face the camera, then push the label 1.1 m toward it so it sits in front of the
            // object.
            _go.transform.LookAt(Camera.main.transform.position);
            _go.transform.position += _go.transform.forward * 1.1f;
            numberOfNetIDs++;
        }
        DebugConsole.Log("Number of Net IDs in scene :" + numberOfNetIDs.ToString());
    }

    void DeleteDebugCanvases()
    {
        // Labels are found by tag, so the canvas prefab must carry the "Debug" tag.
        foreach (GameObject _debugNames in GameObject.FindGameObjectsWithTag("Debug"))
        {
            GameObject.Destroy(_debugNames);
        }
    }
}
