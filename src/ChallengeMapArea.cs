/*
 * Holds one map area's ordered challenge groups. Init initialises every group, restores the last
 * played group index from GameSave and works out how many leading groups are passed. The current
 * group index moves through the setter or IncrementCurrentGroup, which save changes back to
 * GameSave, while OnChallengeBeaten recomputes the unlocked count after a win. The other methods
 * sum or compare values over all groups: challenge counts, percentage, star totals and lowest star
 * rating.
 */
using UnityEngine;
using System;


/// <summary>
/// A challenge map area is just a collection of groups really.
/// </summary>
public class ChallengeMapArea : ItemBase
{

    public ChallengeGroup[] ChallengeGroups
    {
        get { return m_challengeGroups; }
    }

    public MapAreaInfo MapArea
    {
        get { return m_map; }
    }


    public int Index
    {
        get { return m_index; }
    }

    public override UnlockAcknowledgementPoint AcknowlegePoint
    {
        get { return UnlockAcknowledgementPoint.CHALLENGE_SELECT; }
    }

    /// <summary>
    /// Setting the value it already holds skips the GameSave write.
    /// </summary>
    public int CurrentChallengeGroup
    {
        get { return m_currentChallengeGroup; }
        set
        {
            if (value != m_currentChallengeGroup)
            {
                m_currentChallengeGroup = value;
                GameSave.SetLastPlayedChallengeGroup(Id, m_currentChallengeGroup);
            }
        }
    }

    public int NumGroups
    {
        get { return m_challengeGroups.Length; }
    }

    public int HighestUnlockedGroup
    {
        get { return m_highestUnlockedGroup; }
    }


    public void Init(int index)
    {
        m_index = index;

        for (int i = 0; i < m_challengeGroups.Length; i++)
        {
            m_challengeGroups[i].Init();
        }

        InitItem();
        // Restores the group last played in this area, read from GameSave under this item's Id.
        m_currentChallengeGroup = GameSave.GetLastPlayedChallengeGroup(Id); ;
        m_highestUnlockedGroup = CalcHighestUnlockedGroup();
    }

    /// <summary>
    /// Returns the index of the first group not yet passed, so with groups passed, passed, not
    /// passed it returns 2; if every group is passed it returns the array length, one past the last
    /// index.
    /// </summary>
    int CalcHighestUnlockedGroup()
    {
        for (int i = 0; i < m_challengeGroups.Length; i++)
        {
            if (!m_challengeGroups[i].IsPassed())
            {
                return i;
            }
        }

        return m_challengeGroups.Length;
    }


    public ChallengeGroup GetCurrentChallengeGroup()
    {
        return m_challengeGroups[m_currentChallengeGroup];
    }

        /// <summary>
        /// Update to unlcoked groups if needed.
        /// </summary>
    internal void OnChallengeBeaten()
    {
        // Recomputed because a newly passed group can move the first unpassed index forward.
        m_highestUnlockedGroup = CalcHighestUnlockedGroup();
    }

    // Add up how many challenges are completed and how many there are
    // in total, over all groups.
    internal void CountChallenges(ref int complete, ref int total)
    {
        // Adds onto the caller's values rather than resetting them, so callers start both at zero
        // or pass running totals to sum several areas.
        for (int i = 0; i < NumGroups; i++)
        {
            total += m_challengeGroups[i].NumChallengesTotal;
            complete += m_challengeGroups[i].NumCompleted;
        }
    }


    public bool IncrementCurrentGroup()
    {
        m_currentChallengeGroup++;
        // At the last group the index is pulled back, false is returned and nothing is saved; with
        // 3 groups, stepping from 2 gives 3, which is reset to 2.
        if (m_currentChallengeGroup >= m_challengeGroups.Length)
        {
            //Do not allow to go past.
            m_currentChallengeGroup = m_challengeGroups.Length - 1;
            return false;
        }

        GameSave.SetLastPlayedChallengeGroup(Id, m_currentChallengeGroup);
        return true;

    }

    
    internal bool FindChallengeById(string id, out Challenge chal, out int groupIndex)
    {
        groupIndex = 0;
        chal = null;
        for (int i = 0; i < m_challengeGroups.Length; i++)
        {
            // The first group in array order that holds the id wins; on a miss chal ends null and
            // groupIndex stays 0.
            chal = m_challengeGroups[i].FindChallengeById(id);
            if (chal != null)
            {
                groupIndex = i;
                return true;
            }
        }
        

        return false;
    }

    internal int GetPercentComplete()
    {
        int total = 0;
        int complete = 0;
        CountChallenges(ref complete, ref total);
        // Integer division truncates, so 7 of 9 complete gives 700 / 9 = 77.
        return (100 * complete) / total;
    }

    // Returns the lowest star rating over all groups.
    internal StarRating GetStarRating()
    {
        // Starts at the top rating and only moves down by StarRating's enum order, so a single
        // group at a lower rating sets the result.
        StarRating res = StarRating.THREE_STAR;

        for (int i = 0; i < m_challengeGroups.Length; i++)
        {
            StarRating gr = m_challengeGroups[i].GetMinStarRating();
            if (gr < res)
            {
                res = gr;
            }
        }

        return res;
    }

    internal bool IsCompleted()
    {
        int total=0, complete=0;
        CountChallenges(ref complete,ref total);

        // An area with no challenges counts as completed, since 0 >= 0.
        return (complete>=total);
    }

    // Return total stars earned.
    internal int GetStarsEarned()
    {
        int earned = 0;
        for (int i = 0; i < m_challengeGroups.Length; i++)
        {
            earned += m_challengeGroups[i].GetStarsEarned();
        }

        return earned;
    }

    // returns the object, or if index beyond end, return last one.
    internal ChallengeGroup UIGetGroup(int groupIndex)
    {

        return m_challengeGroups[ExtensionsArray.ClampRange(m_challengeGroups, groupIndex)];
    }

    // Return total stars - possible
    internal int GetStarsTotal()
    {
        int total = 0;
        for (int i = 0; i < m_challengeGroups.Length; i++)
        {
            total += m_challengeGroups[i].GetStarsTotal();
        }

        return total;
    }

    // sets lowest if is the lowest so far.
    internal void GetLowestStarRating(ref StarRating lowest)
    {
        for (int i = 0; i < m_challengeGroups.Length; i++)
        {
           // Each group can only lower the value further; the caller supplies the starting rating.
           m_challengeGroups[i].GetLowestStarRating(ref lowest);
        }        
    }
    /// <summary>
    /// Array order is group order: unlocking, current-group indexing and increments all follow it.
    /// </summary>
    [SerializeField]
    private ChallengeGroup[] m_challengeGroups;

    [SerializeField]
    private MapAreaInfo m_map;

    private int m_index;
    private int m_currentChallengeGroup;
    private int m_highestUnlockedGroup;
}
