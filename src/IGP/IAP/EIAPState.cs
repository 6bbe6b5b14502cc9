namespace Fenrivel.IGP.IAP
{
	/// <summary>
	/// Outcome of setting up real-currency purchases. NOT_INITIALIZE is 0, so a default value reads
	/// as not yet set up.
	/// </summary>
	public enum EIAPState
	{
		NOT_INITIALIZE,
		
		/// <summary>
		/// Initialize successful all real currency item.
		/// </summary>
		SUCCESS,
		/// <summary>
		/// Initialize successful but some of real currency item not successful.
		/// </summary>
		SUCCESS_WITH_ERRORS,
		/// <summary>
		/// Not found the Store object send to Initialize function.
		/// </summary>
		CRITICAL_ERROR,
	}
}
