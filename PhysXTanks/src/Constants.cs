/*
 * Enumerations used as shared constants: physics collision groups and message kinds.
 */
using GalreNia.PhysX;

namespace PhysXTanks
{
	enum CollisionGroup
	{
		GROUP_ONE = 0,
		GROUP_TWO = 1,
		GROUP_THREE = 2,
		GROUP_NON_COLLIDABLE = 3,
		GROUP_COLLIDABLE_NON_PUSHABLE = 4,
		GROUP_COLLIDABLE_PUSHABLE = 5
	}

	enum messageType
	{
		POSITION = 0,
		BULLET_DESTROYED,
		HIT
	}
}
