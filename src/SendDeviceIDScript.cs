/*
 * On start, builds a JSON string of device details by string concatenation, with every value
 * quoted as a string. It posts that string as the form field data. The request is only awaited;
 * its response is never read.
 */
using UnityEngine;
using System.Collections;

public class SendDeviceIDScript : MonoBehaviour
{
    public string bundleName;

	void Start ()
    {
        StartCoroutine(SendDeviceID());
	}

    /// <summary>
    /// When the loaded scene index is 0, a suffix is appended to the field itself, so each further
    /// call adds it again.
    /// </summary>
    public string GetProjectName()
    {
        if (Application.loadedLevel == 0)
        {
            bundleName = bundleName + "_SyranexStore";
        }

        return bundleName;
    }

    IEnumerator SendDeviceID()
    {
        WWWForm form = new WWWForm();
        string jsonStr = "{";
        jsonStr += "\"device_id\":\"" + SystemInfo.deviceUniqueIdentifier + "\",";
        jsonStr += "\"device_model\":\"" + SystemInfo.deviceModel + "\",";
        jsonStr += "\"device_graphicMemorySize\":\"" + SystemInfo.graphicsMemorySize + "\",";
        jsonStr += "\"device_maxTextureSize\":\"" + SystemInfo.maxTextureSize + "\",";
        jsonStr += "\"device_supportsAccelerometer\":\"" + SystemInfo.supportsAccelerometer + "\",";
        jsonStr += "\"device_supportsGyroscope\":\"" + SystemInfo.supportsGyroscope + "\",";
        jsonStr += "\"device_operatingSystemInfo\":\"" + SystemInfo.operatingSystem + "\",";
        // The operating system name is a fixed value rather than one read from the device.
        jsonStr += "\"device_operatingSystem\":\"" + "Android\",";
        jsonStr += "\"application_name\":\"" + GetProjectName() + "\",";
        jsonStr += "\"device_systemMemorySize\":\"" + SystemInfo.systemMemorySize + "\"";
        jsonStr += "}";

        form.AddField("data", jsonStr);

        string url = "http://api.fibrumstore.example/fibrumauth/auth/deviceinfo";

        WWW www = new WWW(url, form);

        // Suspends until the request finishes.
        yield return www;
    }
	
	void Update ()
    {
	
	}
}
