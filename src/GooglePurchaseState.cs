/// <summary>
/// Purchase states numbered 0 to 2; PURCHASED is 0, so it is the default.
/// </summary>
public enum GooglePurchaseState
{
	PURCHASED,
	CANCELED,
	REFUNDED
}
