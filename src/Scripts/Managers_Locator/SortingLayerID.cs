/// <summary>
/// Only Default, with value 2, is named; COUNT at 1000 lies above it.
/// </summary>
public enum SortingLayerID
{
	Default = 2,

	COUNT = 1000
}
