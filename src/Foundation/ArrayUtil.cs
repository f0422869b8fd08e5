using System;
using System.Numerics;

// Generic array helpers: each element of a reference type gets an instance. The callers don't show what their
// flag changes: WritePalmares passes false and fills its elements at once (CopyFrom) all the same.
internal static class ArrayUtil
{
	internal static T[] chm<T>(T[] source)
	{
		return source == null ? null : (T[])source.Clone();
	}

	internal static T[] chq<T>(int count, bool fill = true)
	{
		T[] array = new T[count];
		if (!typeof(T).IsValueType)
		{
			for (int i = 0; i < count; i++)
			{
				array[i] = (T)Activator.CreateInstance(typeof(T), true);
			}
		}
		return array;
	}

	internal static T[][] chr<T>(int count1, int count2, bool fill = true)
	{
		T[][] array = new T[count1][];
		for (int i = 0; i < count1; i++)
		{
			array[i] = ArrayUtil.chq<T>(count2, fill);
		}
		return array;
	}

	internal static T[][][] chs<T>(int count1, int count2, int count3, bool fill = true)
	{
		T[][][] array = new T[count1][][];
		for (int i = 0; i < count1; i++)
		{
			array[i] = ArrayUtil.chr<T>(count2, count3, fill);
		}
		return array;
	}

	internal static T[][][][] cht<T>(int count1, int count2, int count3, int count4, bool fill = true)
	{
		T[][][][] array = new T[count1][][][];
		for (int i = 0; i < count1; i++)
		{
			array[i] = ArrayUtil.chs<T>(count2, count3, count4, fill);
		}
		return array;
	}

	// Sets the first count elements (all when count is -1) to value.
	internal static void Fill<T>(T[] array, T value, int count = -1)
	{
		int n = count < 0 ? array.Length : Math.Min(count, array.Length);
		for (int i = 0; i < n; i++)
		{
			array[i] = value;
		}
	}

	internal static void Fill2D<T>(T[][] array, T value)
	{
		foreach (T[] row in array)
		{
			ArrayUtil.Fill(row, value, -1);
		}
	}

	internal static void cib<T>(T[] array)
	{
		Array.Clear(array, 0, array.Length);
	}

	internal static void cic<T>(T[][] array)
	{
		foreach (T[] row in array)
		{
			ArrayUtil.cib(row);
		}
	}

	// Copies source into target from index start of target.
	internal static void cih<T>(T[] target, T[] source, int start = 0)
	{
		Array.Copy(source, 0, target, start, Math.Min(source.Length, target.Length - start));
	}

	internal static void Add<T>(T[] target, T[] source) where T : INumber<T>
	{
		for (int i = 0; i < target.Length && i < source.Length; i++)
		{
			target[i] += source[i];
		}
	}

	internal static void Add<T>(T[][] target, T[][] source) where T : INumber<T>
	{
		for (int i = 0; i < target.Length && i < source.Length; i++)
		{
			ArrayUtil.Add(target[i], source[i]);
		}
	}
}
