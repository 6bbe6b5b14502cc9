/// <summary>
/// The values are explicit and descend: Unknown is 2, Male 1 and Female 0, so Female is the
/// default.
/// </summary>
public enum GoogleGenger
{
	Unknown = 2,
	Male = 1,
	Female = 0
}
