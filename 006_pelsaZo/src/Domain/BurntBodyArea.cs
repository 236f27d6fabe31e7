/*
 * Numbers five burnt body regions 0 to 4; four extra names alias them.
 */
using pelsaZo.Data.Repositories;

namespace pelsaZo.Domain {
	public enum BurntBodyArea {
		Head = 0,
		Neck = 1,
		Arms = 2,
		Trunk = 3,
		Legs = 4,
		Face = Head,
		Torso = Trunk,
		UpperExtremities = Arms,
		UpperLeg = Legs
	}
}
