/*
 * A new IAPManager has not restored purchases; two engine steps later it is ready and has restored
 * them.
 */
using Fenrivel.IGP.IAP;
using UnityEngine.Internal;
using Xunit;

namespace Fenrivel.Tests
{
	public class RestoreTests : World
	{
		[Fact]
		public void OnceTheBillerIsReadyEarlierPurchasesAreRestoredSoRealMoneyGoodsCanBeBought()
		{
			IAPManager iap = new IAPManager();
			Assert.False(iap.m_alreadyRestoreTransaction);

			Engine.Step();
			Engine.Step();
			Assert.True(iap.m_isReady);
			Assert.True(iap.m_alreadyRestoreTransaction);
		}
	}
}
