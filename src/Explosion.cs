using System;

namespace AlienBreed
{
	// placeholder until the weapons land
	public class Explosion : Entity
	{
		public enum Explosion_Type
		{
			Type_MuzzleFlare,
			Type_BigExplosion,
		}

		public Explosion(Explosion_Type type, float x, float y, int dir)
		{
			m_remove = true;
		}
	}
}
