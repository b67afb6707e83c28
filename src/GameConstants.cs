using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Game-wide settings, the player's values that outlast a run (kept in PlayerPrefs) and the
/// coroutines that fade a sprite or a text over a second and move an object to a point, at a speed
/// or in a time.
/// </summary>
public static class GameConstants
{
    public const string APIURL = "http://localhost:5080/api/";
    public const int birdFlapLife = 1;
    public const int birdDieLife = 5;
    public const int coinAmount = 10;
    public const int fruitEnergy = 10;
    // Added to Life as is, so it takes energy away.
    public const int poisonEnergy = -10;
    public const int MaxLife = 100;
    public const float MaxAmount = 1000;
    public const int maxSpinHours = 3;

    /// <summary>
    /// Seconds flown in the current run; GameControl sets it to 0 when a run starts.
    /// </summary>
    public static float flyDistance;

    static readonly int[] coinMilestones = { 10, 50, 100, 500, 1000 };
    static readonly int[] fruitMilestones = { 5, 25, 50, 100 };

    public enum CreditTypes { Coin }

    public static float Amount { get => PlayerPrefs.GetFloat("Amount"); set => PlayerPrefs.SetFloat("Amount", value); }
    public static int TotalCoins { get => PlayerPrefs.GetInt("TotalCoins"); set => PlayerPrefs.SetInt("TotalCoins", value); }
    public static int TotalFruit { get => PlayerPrefs.GetInt("TotalFruit"); set => PlayerPrefs.SetInt("TotalFruit", value); }
    public static int Life { get => PlayerPrefs.GetInt("Life", MaxLife); set => PlayerPrefs.SetInt("Life", value); }
    public static DateTime LastSpinTime { get => new DateTime(long.Parse(PlayerPrefs.GetString("LastSpinTime", "0"))); set => PlayerPrefs.SetString("LastSpinTime", value.Ticks.ToString()); }
    public static bool IsMute { get => PlayerPrefs.GetInt("IsMute") == 1; set => PlayerPrefs.SetInt("IsMute", value ? 1 : 0); }
    public static float SoundVolume { get => PlayerPrefs.GetFloat("SoundVolume", 1); set => PlayerPrefs.SetFloat("SoundVolume", value); }
    public static int IsFirstLogin { get => PlayerPrefs.GetInt("IsFirstLogin"); set => PlayerPrefs.SetInt("IsFirstLogin", value); }
    public static string UserEmailID { get => PlayerPrefs.GetString("UserEmailID"); set => PlayerPrefs.SetString("UserEmailID", value); }

    public static IEnumerator FadeOut(GameObject obj)
    {
        var sprite = obj.GetComponent<SpriteRenderer>();
        return Fade(alpha => sprite.color = sprite.color with { a = alpha });
    }

    public static IEnumerator UIFadeOut(Text text)
    {
        return Fade(alpha => text.color = text.color with { a = alpha });
    }

    static IEnumerator Fade(Action<float> setAlpha)
    {
        for (float alpha = 1; alpha > 0; alpha -= Time.deltaTime)
        {
            setAlpha(alpha);
            yield return null;
        }
        setAlpha(0);
    }

    public static IEnumerator MoveOverSpeed(GameObject obj, Vector3 end, float speed)
    {
        while (obj.transform.position != end)
        {
            obj.transform.position = Vector3.MoveTowards(obj.transform.position, end, speed * Time.deltaTime);
            yield return null;
        }
    }

    public static IEnumerator MoveOverSeconds(Component obj, Vector3 end, float seconds)
    {
        var start = obj.transform.position;
        for (float elapsed = 0; elapsed < seconds; elapsed += Time.deltaTime)
        {
            obj.transform.position = Vector3.Lerp(start, end, elapsed / seconds);
            yield return null;
        }
        obj.transform.position = end;
    }

    public static IEnumerator CheckCoinAcheievement()
    {
        ReportMilestone("coins_", TotalCoins, coinMilestones);
        yield return null;
    }

    public static IEnumerator CheckFruitAcheievement()
    {
        ReportMilestone("fruit_", TotalFruit, fruitMilestones);
        yield return null;
    }

    /// <summary>
    /// Reports the achievement of a milestone as complete when the total has just reached it.
    /// </summary>
    static void ReportMilestone(string prefix, int total, int[] milestones)
    {
        if (Array.IndexOf(milestones, total) >= 0)
        {
            Social.ReportProgress(prefix + total, 100.0, success => { });
        }
    }
}
