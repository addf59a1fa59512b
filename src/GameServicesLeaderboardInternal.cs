/// <summary>
/// The back ends' side of a leaderboard: they set its load state and supply its rows.
/// </summary>
public abstract class GameServicesLeaderboardInternal : GameServicesLeaderboard
{
	/// <summary>
	/// With refresh set, the board is loaded again afterwards.
	/// </summary>
	public void SetLoadState(LoadState state, bool refresh)
	{
		m_loadState = state;
		if (refresh)
		{
			DoRefresh();
		}
	}

	/// <summary>
	/// Loads the board again, e.g. once the player has signed in.
	/// </summary>
	public void DoRefresh()
	{
		DriftGame.Instance.GameServices.LoadLeaderboard(this);
	}

	public override int NumRows
	{
		get { return m_loadState == LoadState.LOADED ? GetNumRowsInternal() : 0; }
	}

	public override int PlayerIndex
	{
		get { return m_loadState == LoadState.LOADED ? GetPlayerIndexInternal() : -1; }
	}

	public override GameServicesLeaderboardRow GetRow(int index)
	{
		return GetRowInternal(index);
	}

	protected void BaseSetLoaded()
	{
		SetLoadState(LoadState.LOADED, false);
	}

	protected abstract GameServicesLeaderboardRow GetRowInternal(int index);
	protected abstract int GetNumRowsInternal();
	protected abstract int GetPlayerIndexInternal();
}
