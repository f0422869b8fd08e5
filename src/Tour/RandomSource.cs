// The career's random numbers: a seeded generator giving values in [0, 1).
internal class RandomSource
{
	private System.Random generator;

	internal RandomSource(int seed)
	{
		this.generator = new System.Random(seed);
	}

	internal float NextValue()
	{
		return (float)this.generator.NextDouble();
	}
}
