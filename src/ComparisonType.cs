/// <summary>
/// How a counted value is tested against a required one, as in value &gt;= required.
/// </summary>
public enum ComparisonType
{
	EQUAL,
	NOT_EQUAL,
	LESS,
	LESS_OR_EQUAL,
	GREATER,
	GREATER_OR_EQUAL
}
