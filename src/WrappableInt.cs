/// <summary>
/// Holds an int whose setter sends any value below min to max and any value above max to min. For
/// example, with range 0–3, setting 5 gives 0.
/// </summary>
public class WrappableInt
{
	private int _currValue;

	private int _min;

	private int _max;

	public int val
	{
		get
		{
			return this._currValue;
		}
		set
		{
			if (value < this._min)
			{
				this._currValue = this._max;
			}
			else if (value > this._max)
			{
				this._currValue = this._min;
			}
			else
			{
				this._currValue = value;
			}
		}
	}

	/// <summary>
	/// The starting value is stored without any range check.
	/// </summary>
	public WrappableInt(int currValue, int min, int max)
	{
		this._currValue = currValue;
		this._min = min;
		this._max = max;
	}
}
