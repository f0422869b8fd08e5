/*
 * Checks Fixed arithmetic on raw values (vu): raw -3 halved gives -1, truncated toward zero, while
 * raw -3 shifted right by two floors -0.75 to -1. The product 400000 × 100000 passes the 32-bit
 * range before its division.
 */
namespace GameTests;

using Xunit;

// Xunit's Assert is found before the game's global Assert inside this namespace.
public class FixedTests
{
	[Fact]
	public void MultiplyFloorsAndDivideTruncates()
	{
		Assert.Equal(98304L, ((Fixed)3 * FixedConst.cyk(50)).vu);
		Assert.Equal(-1L, (new Fixed(-1L) * FixedConst.hlg).vu);
		Assert.Equal(-1L, (new Fixed(-3L) / 2).vu);
		Assert.Equal(3.5f, ((Fixed)7 / 2).ToFloat());
		Assert.Equal(200000, ((Fixed)400000 * 100000 / 200000).ToInt());
	}

	[Fact]
	public void ShiftsArePowersOfTwo()
	{
		Assert.Equal((Fixed)6, (Fixed)3 << 1);
		Assert.Equal(FixedConst.cyk(75), (Fixed)3 >> 2);
		Assert.Equal(-1L, (new Fixed(-3L) >> 2).vu);
	}
}
