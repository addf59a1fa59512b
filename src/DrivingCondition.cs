/// <summary>
/// Conditions on a run's drive stats, checked by Car.PlayStats.IsConditionTrue: each compares the
/// count of one stat with a required count.
/// </summary>
[System.Serializable]
public class DrivingCondition
{
	[System.Serializable]
	public class Condition
	{
		public Car.PlayStats.DriveStat m_inputType;
		public int m_count;
		public ComparisonType m_comparison = ComparisonType.GREATER_OR_EQUAL;
	}

	public Condition[] m_conditions;
}
