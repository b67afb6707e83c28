/*
 * Coroutine that reads the stored credit history through DBOperations, turns it into JSON with
 * JsonUtility and POSTs the ASCII bytes to GameConstants.APIURL plus "Post". The caller must run
 * it with StartCoroutine, and the outcome is only logged.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class APIController : MonoBehaviour
{
    public static IEnumerator UploadData()
    {
        string jsonString = JsonUtility.ToJson(DBOperations.ReadCreditHistory());

        byte[] byteData = System.Text.Encoding.ASCII.GetBytes(jsonString);
        var url = GameConstants.APIURL + "Post";

        using UnityWebRequest wwwUpload = new UnityWebRequest(url, "POST");
        wwwUpload.uploadHandler = new UploadHandlerRaw(byteData);
        wwwUpload.SetRequestHeader("Content-Type", "application/json");

        var operation = wwwUpload.SendWebRequest();
        // Suspends until the request finishes; the using declaration disposes the request when the
        // coroutine ends.
        yield return operation;

        if (wwwUpload.isNetworkError || wwwUpload.isHttpError)
            Debug.Log(wwwUpload.error);
        else
            Debug.Log("Form upload complete! Status Code: " + wwwUpload.responseCode);


        yield return new WaitForEndOfFrame();
    }
}
