/*
 * Declares ad banner positions and a gender value with an unknown default.
 */
namespace GoogleMobileAds.Api
{
	public enum AdPosition
	{
		Top = 0,
		Bottom = 1,
	}

	public enum Gender
	{
		Unknown = 0,
		Male = 1,
		Female = 2,
	}
}
