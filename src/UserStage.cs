/*
 * Holds one cleared stage as read-only fields: zone, stage, best time, star count and the UTC time
 * the object was created, with an id built from zone and stage.
 */
using UnityEngine;

using System;

public class UserStage : Data
{
    public readonly uint id;

    public readonly uint zone;

    public readonly uint stage;

    public readonly uint bestTime;

    public readonly uint star;

    public readonly DateTime dateTime;

    public UserStage()
    {
    }

    public UserStage(uint zone, uint stage, uint bestTime, uint star)
    {
        // Zone 3, stage 12 gives id 3012; ids stay distinct only while stage is below 1000.
        this.id = zone * 1000 + stage;
        this.zone = zone;
        this.stage = stage;
        this.bestTime = bestTime;
        this.star = star;
        this.dateTime = System.DateTime.UtcNow;
    }
}
