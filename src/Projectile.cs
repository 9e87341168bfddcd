using System;

namespace AlienBreed
{
	// placeholder until the weapons land
	public class Projectile : Entity
	{
		public enum Projectile_Type
		{
			Type_Bullet,
			Type_Twinshot,
			Type_Flamebow,
			Type_Plasma,
			Type_Flamethrower,
			Type_Rocket,
			Type_Laser,
			Type_Twinshot_SE,
			Type_Flamebow_SE,
			Type_Plasma_SE,
			Type_Flamethrower_SE,
			Type_Rocket_SE,
			Type_Laser_SE,
		}

		public static int[] m_damages = new int[] { 25, 25, 25, 25, 25, 25, 25, 25, 25, 25, 25, 25, 25 };
		public static float[] m_speeds = new float[] { 400, 400, 400, 400, 400, 400, 400, 400, 400, 400, 400, 400, 400 };
		public static float[] m_lifes = new float[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 };
		public static float[] m_fire_rates = new float[] { 0.2f, 0.2f, 0.2f, 0.2f, 0.2f, 0.2f, 0.2f, 0.2f, 0.2f, 0.2f, 0.2f, 0.2f, 0.2f };
		public static iRect[] m_weapon_display_uvs = new iRect[13];
		public static string[] m_weapon_names = new string[13];
		public static string[] m_weapon_descs = new string[13];

		public static void initialise()
		{
			for (int i = 0; i < 13; i++)
			{
				m_weapon_display_uvs[i] = new iRect();
				m_weapon_names[i] = m_weapon_descs[i] = "";
			}
		}

		public static void leaveWorld()
		{
		}

		public static float launch(Projectile_Type type, int ix, int iy, int dir, bool by_player)
		{
			return Game.getConfig().m_weapon_fire_rates[(int)type];
		}
	}
}
