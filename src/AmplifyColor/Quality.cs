/*
 * Two quality tiers, Mobile and Standard, with ordinal values 0 and 1.
 */
namespace AmplifyColor
{
	public enum Quality
	{
		Mobile,
		Standard
	}
}
