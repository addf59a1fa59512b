/*
 * Keeps developer reference scores in a JSON object loaded from GameSave at Start, with a
 * refScores field created when absent. SetReferenceScore adds an unseen id directly and otherwise
 * keeps the better value under the chosen aggregation; Save writes the whole object back and
 * EmailData sends it as mail text.
 */
using UnityEngine;


public class DevData : MonoBehaviour
{
    private JSONObject m_devData;
    private JSONObject m_referenceScores; 

    void Start()
    {
        m_devData = new JSONObject(GameSave.GetDevData(), false);
        if (m_devData != null)
        {
            if (!m_devData.HasField("refScores"))
            {
                m_referenceScores = new JSONObject();
                m_devData["refScores"] = m_referenceScores;
            }
            else
            {
                m_referenceScores = m_devData["refScores"];
            }
        }
    }

    public enum Aggregation{
        GREATER_THAN,
        LESS_THAN
    }
    
    public void Save()
    {
        GameSave.SetDevData(m_devData.ToString());
    }

    public void SetReferenceScore(float score, string id, Aggregation agg)
    {        
        if (m_referenceScores.HasField(id))
        {
            float prev = m_referenceScores[id].n;

            // With GREATER_THAN and a stored 10, a score of 12 replaces it and 8 is ignored;
            // LESS_THAN does the reverse. Ties never replace.
            if ((agg == Aggregation.GREATER_THAN && score > prev) || (agg == Aggregation.LESS_THAN && score < prev))
            {
                m_referenceScores[id].n = score;
            }
        }
        else
        {
            m_referenceScores.AddField(id, score);
        }
    }


    internal void EmailData ()
    {
        IOSSocialManager.instance.SendMail ("DevData", m_devData.ToString(), string.Empty);
    }
}
