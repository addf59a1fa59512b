using UnityEngine;

/// <summary>
/// The result panel: tallies the last run's score up from 0, then shows the star rating change.
/// </summary>
public class TallyController : MonoBehaviour
{
	[SerializeField] private UITally m_tally;
	[SerializeField] private UIStarControl m_stars;

	private int m_targetValue;

	public int PrevValue
	{
		get { return 0; }
	}

	public int TargetValue
	{
		get { return m_targetValue; }
	}

	public void ShowResult()
	{
		// A failed run scored nothing, whatever time it had left.
		m_targetValue = DriftGame.Instance.PlayFailed ? 0 : DriftGame.Instance.ModeControl.GetScore();
		m_tally.SetInitialValue();
		m_tally.StartTally();
		// StartTally completes only by counting, so a tally with nothing to count completes here.
		if (m_targetValue == PrevValue)
			TallyComplete();
	}

	/// <summary>
	/// Once shown, the previous rating catches up with the earned one.
	/// </summary>
	public void TallyComplete()
	{
		ControlBase mode = DriftGame.Instance.ModeControl;
		m_stars.UpdateStars((int)mode.GetPrevStarRating(), (int)mode.GetEarnedStarRating());
		mode.UpdateStarRating();
	}
}
