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
		Assert.Equal(3.5f, ((Fixed)7 / 2).cyh());
		Assert.Equal(200000, ((Fixed)400000 * 100000 / 200000).cxs());
	}

	[Fact]
	public void ShiftsArePowersOfTwo()
	{
		Assert.Equal((Fixed)6, (Fixed)3 << 1);
		Assert.Equal(FixedConst.cyk(75), (Fixed)3 >> 2);
		Assert.Equal(-1L, (new Fixed(-3L) >> 2).vu);
	}

	[Fact]
	public void ConversionsAndConstants()
	{
		Assert.Equal(98304L, new Fixed("1.5").vu);
		Assert.Equal(-16384L, new Fixed("-0.25").vu);
		Assert.Equal(-1, new Fixed("-1.5").cxs());
		Assert.Equal(655L, FixedConst.hle.vu);
		Assert.Equal(FixedConst.cyk(25), FixedConst.cym(250));
		Assert.Equal(FixedConst.hld, FixedConst.cyj(0));
		Assert.Equal(FixedConst.hld, FixedConst.Sin(1024 + 4096));
		Assert.Equal(FixedConst.hlc, FixedConst.Sin(2048));
	}

	[Fact]
	public void SquareRootAndNormalize()
	{
		Assert.Equal((Fixed)12, MathUtil.cwy((Fixed)144));
		Point3 p = new Point3((Fixed)3, (Fixed)4, (Fixed)0);
		Assert.Equal((Fixed)5, p.cns());
		Assert.Equal(39321L, p.x.vu);
	}

	[Fact]
	public void SliderRemap()
	{
		Assert.Equal((Fixed)150, MathUtil.cxd((Fixed)100, (Fixed)0, (Fixed)200, FixedConst.hlg));
		Assert.Equal((Fixed)50, MathUtil.cxd((Fixed)100, (Fixed)0, (Fixed)200, -FixedConst.hlg));
	}
}
