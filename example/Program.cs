/*
 * Reads one action per input line and turns it into engine frames or a direct call: wait and tap
 * become a number of Engine.Frame calls, while hit and click act once and then run one more frame
 * so the scripts react. Scenes.Register has to run before the first LoadScene, because scene
 * objects are built only by its sceneLoaded handler. Show prints the state after the first frame
 * and again after every input line. It prints the active scene, the PlayerPrefs-backed
 * GameConstants values, the non-empty texts and the live root objects. The upload action keeps one
 * GameServer for the rest of the run and waits in real time while the request is in flight.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Starts the game on the Menu scene and plays the actions read from standard input, one a line:
/// tap [N], wait SECONDS, hit TAG, click BUTTON, upload. With "offline" the internet is unreachable.
/// </summary>
public static class Program
{
    static GameServer server;

    public static void Main(string[] args)
    {
        if (args.Contains("offline"))
        {
            // Set before any scene loads, so scripts read the unreachable state from their first
            // frame onward.
            Application.internetReachability = NetworkReachability.NotReachable;
        }
        Scenes.Register();
        SceneManager.LoadScene("Menu");
        // This first frame runs Awake and Start of the Menu behaviours, so the first Show sees
        // them set up.
        Engine.Frame();
        Show();
        // Show is the loop's increment, so the state is printed after every line, including an
        // unknown one; the loop ends when input ends and ReadLine gives null.
        for (string line; (line = Console.ReadLine()) != null; Show())
        {
            Console.WriteLine("> " + line);
            // The appended "1" gives a bare action a default argument: "tap" means one tap and
            // "wait" means one second. When an argument is given, the extra word is ignored.
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Append("1").ToArray();
            // A tap is a frame with a tap, then one without.
            var frames = words[0] == "wait" ? float.Parse(words[1], CultureInfo.InvariantCulture) / Engine.Step : words[0] == "tap" ? 2 * int.Parse(words[1]) : 0;
            // For wait, frames is a float, so the loop rounds up: "wait 0.5" gives 25 frames,
            // "wait 0.03" gives 1.5 and so 2 frames. "tap 3" gives 6 frames with taps on frames 0,
            // 2 and 4.
            for (int i = 0; i < frames; i++)
            {
                Engine.Frame(tap: words[0] == "tap" && i % 2 == 0);
            }
            if (words[0] == "hit")
            {
                Hit(words[1]);
            }
            else if (words[0] == "click")
            {
                Click(words[1]);
            }
            else if (words[0] == "upload")
            {
                Upload();
            }
            else if (frames == 0)
            {
                Console.WriteLine("Unknown action: " + line);
            }
        }
    }

    /// <summary>
    /// The bird meets the nearest live object with the tag.
    /// </summary>
    static void Hit(string tag)
    {
        var bird = GameObject.Find("Bird");
        // Objects without a collider, or with a disabled one, are skipped. The nearest is judged
        // by horizontal distance only. With no bird, other stays null.
        var other = bird == null ? null : GameObject.FindGameObjectsWithTag(tag).Where(g => g.GetComponent<Collider2D>()?.enabled == true)
            .OrderBy(g => Math.Abs(g.transform.position.x - bird.transform.position.x)).FirstOrDefault();
        if (other == null)
        {
            Console.WriteLine("Nothing tagged " + tag + " to hit");
            return;
        }
        Scenes.Touch(bird, other);
        Engine.Frame();
    }

    static void Click(string name)
    {
        var button = GameObject.Find(name)?.GetComponent<Button>();
        // A missing object, a missing Button and a disabled Button all end here.
        if (button?.enabled != true)
        {
            Console.WriteLine(name + " can't be clicked now");
            return;
        }
        button.onClick.Invoke();
        Engine.Frame();
    }

    /// <summary>
    /// Runs APIController.UploadData to its end against the server stand-in, a frame each 20 ms.
    /// </summary>
    static void Upload()
    {
        server ??= new GameServer(GameConstants.APIURL);
        var api = new GameObject("API", typeof(APIController));
        bool done = false;
        // Wraps UploadData so that done is set only after the inner coroutine has finished.
        IEnumerator Run()
        {
            for (var upload = APIController.UploadData(); upload.MoveNext();)
            {
                yield return upload.Current;
            }
            done = true;
        }
        // StartCoroutine runs the wrapper up to its first yield at once.
        api.GetComponent<APIController>().StartCoroutine(Run());
        while (!done)
        {
            // The request completes on another thread, so frames alone would not give it time;
            // each pass waits 20 ms of real time.
            Thread.Sleep(20);
            Engine.Frame();
        }
        Object.Destroy(api);
        // The server adds bodies from a pool thread, so reading the list takes the same lock. With
        // nothing received, an empty value is printed.
        lock (server.Received)
        {
            Console.WriteLine("Server received: " + server.Received.LastOrDefault());
        }
    }

    static void Show()
    {
        Console.WriteLine("Scene " + SceneManager.GetActiveScene().name + (Time.timeScale == 0 ? " (paused)" : "") + " | Amount " + GameConstants.Amount
            + " | Life " + GameConstants.Life + " | TotalCoins " + GameConstants.TotalCoins + " | TotalFruit " + GameConstants.TotalFruit
            + " | flyDistance " + GameConstants.flyDistance.ToString("0.00"));
        Console.WriteLine("Texts: " + string.Join(", ", Object.FindObjectsOfType<Text>().Where(t => t.text != "").Select(t => t.gameObject.name + " \"" + t.text + "\"")));
        // Only root objects are listed, and repeated names are merged, for example "Coin(Clone)
        // x3".
        Console.WriteLine("Alive: " + string.Join(", ", Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)
            .GroupBy(t => t.gameObject.name).Select(g => g.Key + (g.Count() > 1 ? " x" + g.Count() : ""))));
    }
}
