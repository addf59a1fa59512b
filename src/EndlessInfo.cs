/*
 * Holds inspector-set settings for an endless-mode event: objective text, map area, rules, creep
 * settings, start time, start position and three star thresholds. It reports its mode as ENDLESS
 * with ARENA_SELECT as its acknowledgement point, and turns a score into a star rating.
 */
using System;
using UnityEngine;

public class EndlessInfo : EventBase
{
    [SerializeField]
    private string m_displayObjective;

    [SerializeField]
    private MapAreaInfo m_map;

    [SerializeField]
    public EndlessRules m_endlessRules;

    [SerializeField]
    private CreepSettings m_creepSettings;

    [SerializeField]
    public float m_startTime = 10f;

    [SerializeField]
    public Vector2 m_startPos = Vector2.zero;

    [SerializeField]
    public int m_endless1Star = 10;

    [SerializeField]
    public int m_endless2Star = 20;

    [SerializeField]
    public int m_endless3Star = 50;

    public string DisplayObjective
    {
        get
        {
            return this.m_displayObjective;
        }
    }

    public MapAreaInfo MapArea
    {
        get
        {
            return this.m_map;
        }
    }

    public CreepSettings Creep
    {
        get
        {
            return this.m_creepSettings;
        }
    }

    public override GameMode GetMode()
    {
        return GameMode.ENDLESS;
    }

    public override UnlockAcknowledgementPoint AcknowlegePoint
    {
        get
        {
            return UnlockAcknowledgementPoint.ARENA_SELECT;
        }
    }

    /// <summary>
    /// Tests the highest threshold first, so a score that clears several thresholds gets the best
    /// rating; with the defaults, a score of 25 fails 50, passes 20 and returns TWO_STAR, while
    /// exactly 10 returns ONE_STAR and 9 returns NO_STARS.
    /// </summary>
    public override StarRating GetStarRating(int score)
    {
        if (score >= this.m_endless3Star)
        {
            return StarRating.THREE_STAR;
        }
        if (score >= this.m_endless2Star)
        {
            return StarRating.TWO_STAR;
        }
        if (score >= this.m_endless1Star)
        {
            return StarRating.ONE_STAR;
        }
        return StarRating.NO_STARS;
    }

    /// <summary>
    /// Serializable so Unity can store these creep values inside the event asset.
    /// </summary>
    [Serializable]
    public class CreepSettings
    {
        [SerializeField]
        public float m_spawnDistanceMin = 2.5f;

        [SerializeField]
        public float m_spawnDistanceMax = 5f;

        [SerializeField]
        public float m_distanceCreep = 0.07f;
    }
}
