/// <summary>
/// Small integer helpers for menus and grids.
/// </summary>
public static class MathUtil
{
	/// <summary>
	/// Wraps value into 0 .. size - 1, also for negative values: with size 5, -1 gives 4 and 5 gives
	/// 0. A size of 0 or less gives 0.
	/// </summary>
	public static int Repeat(int value, int size)
	{
		if (size <= 0)
		{
			return 0;
		}

		int i_result = value % size;
		if (i_result < 0)
		{
			i_result += size;
		}
		return i_result;
	}

	/// <summary>
	/// Wraps value into min .. max, both included: with min 0 and max 2, -1 gives 2 and 3 gives 0.
	/// If max is below min, min is returned.
	/// </summary>
	public static int Repeat(int value, int min, int max)
	{
		if (max < min)
		{
			return min;
		}
		return min + Repeat(value - min, max - min + 1);
	}
}
