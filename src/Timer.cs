using System;
using UnityEngine;

/// <summary>
/// The bird's energy: spent on flaps and deaths, and given back one point for every
/// MinutesPerLife minutes since it was last counted, up to full.
/// </summary>
public static class Timer
{
    public const int MinutesPerLife = 5;

    public static bool CheckLife(int life)
    {
        Refill();
        return GameConstants.Life >= life;
    }

    public static void DeductLife(int life)
    {
        Refill();
        GameConstants.Life -= life;
    }

    static void Refill()
    {
        var now = DateTime.Now;
        var counted = new DateTime(long.Parse(PlayerPrefs.GetString("LifeCounted", now.Ticks.ToString())));
        int points = (int)((now - counted).TotalMinutes / MinutesPerLife);
        if (GameConstants.Life >= GameConstants.MaxLife)
        {
            // Full energy: the wait for the next point starts with the next spending.
            counted = now;
        }
        else if (points > 0)
        {
            GameConstants.Life = Math.Min(GameConstants.MaxLife, GameConstants.Life + points);
            counted = counted.AddMinutes(points * MinutesPerLife);
        }
        PlayerPrefs.SetString("LifeCounted", counted.Ticks.ToString());
    }
}
