/*
 * Named action codes with fixed explicit values, not contiguous: 17 through 21, then 74.
 */
namespace pelsaZo.Application.Services
{
	public enum PresetActionsTakenCodesId
	{
		EmergencyMedicalServicesOther = 17,
		ProvideFirstAidAndCheckForInjuries = 18,
		ProvideBasicLifeSupport = 19,
		ProvideAdvancedLifeSupport = 20,
		TransportPerson = 21,
		CancelledEnroute = 74
	}
}
