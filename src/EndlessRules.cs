/// <summary>
/// Serialized in EndlessInfo by value, so new rules go at the end.
/// </summary>
public enum EndlessRules
{
	TIME_EXTENSION,
	TIME_EXTENSION_PER_5,
	TIME_EXTENSION_PER_5_MIXED,
	TIME_EXTENSION_SLALOM,
	TIME_EXTENSION_AVOISION,
	COLLECT_EM_ALL,
	COLLECT_EM_ALL_AVOISION,
	STAGED_COLLECT_ALL
}
