/// <summary>
/// What a checkpoint does when hit. Entities find it by its GameObject name.
/// </summary>
public class DriftTargetTemplate : EntityTemplateBase
{
	/// <summary>
	/// Hitting it ends the run.
	/// </summary>
	public bool m_triggerFails = false;
	public int m_scoreValue = 1;
	/// <summary>
	/// Seconds added when hit. Above 0 marks an extension; below 0 takes time away.
	/// </summary>
	public float m_timeExtension = 0f;
}
