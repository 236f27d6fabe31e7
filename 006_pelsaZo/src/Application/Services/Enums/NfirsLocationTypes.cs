/*
 * Location type codes; only street type, valued 1, is defined.
 */
namespace pelsaZo.Application.Services.Enums
{
	public enum NfirsLocationTypes
	{
		StreetType = 1
    }
}
