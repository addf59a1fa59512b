/// <summary>
/// Values 0 to 3 are star counts: code casts, compares and sums them.
/// </summary>
public enum StarRating
{
	NO_STARS,
	ONE_STAR,
	TWO_STAR,
	THREE_STAR
}
