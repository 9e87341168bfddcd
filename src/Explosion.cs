using Sce.PlayStation.Core;

namespace AlienBreed
{
	public class Explosion : Entity
	{
		public enum Explosion_Type
		{
			Type_MuzzleFlare,
			Type_BigExplosion,
			Type_Impact,		// where a shot is spent
		};

		private const int MaxExplosions = 32;	// over this a new one is dropped unseen
		private const int VelDirs = 4096;

		// Frames are cells of the weapon effects sheet read as an 8x8 grid (see Projectile),
		// one row per type, played left to right
		private const int EffectsGrid = 8;

		private static int[] m_rows = new int[] { 2, 4, 3 };
		private static int[] m_frame_cnts = new int[] { 3, 6, 4 };
		private static float[] m_frame_delays = new float[] { 0.03f, 0.06f, 0.04f };
		private static int[] m_sizes = new int[] { 16, 48, 12 };		// world px
		private static float[] m_forward = new float[] { 16.0f, 0.0f, 0.0f };	// px along dir, the flare sits at the muzzle

		private static int m_num_explosions = 0;

		private int m_irot;

		// (x,y) is the centre in world px, dir 0..4095 (0 up, clockwise)
		public Explosion(Explosion_Type type, float x, float y, int dir) : base(true)
		{
			int t = (int)type;
			float a = dir * AppMain.PI2 / VelDirs;

			m_irot = dir & (VelDirs - 1);
			m_pos_x = x + FMath.Sin(a) * m_forward[t];
			m_pos_y = y - FMath.Cos(a) * m_forward[t];
			m_local_offset_x = -0.5f;
			m_local_offset_y = -0.5f;

			AnimSet anim_set = new AnimSet(Game.getWeaponEffectsTexture(), EffectsGrid, EffectsGrid, m_sizes[t], m_sizes[t]);
			anim_set.m_frame_delay = m_frame_delays[t];
			anim_set.m_mode = AnimSet.AnimSetMode.ModePlayOnce;
			addAnimSet(anim_set);
			for (int i = 0; i < m_frame_cnts[t]; i++)
				anim_set.addFrameR(new iRect(i, m_rows[t], 1, 1), 0);
			m_curr_anim = 0;

			m_num_explosions++;
			if (m_num_explosions > MaxExplosions)
			{
				m_visible = false;
				m_remove = true;
			}
		}

		protected override void deleteme()
		{
			m_num_explosions--;
			base.deleteme();
		}

		public override void process(float timestep)
		{
			base.process(timestep);

			if (m_animsets[m_curr_anim].isFinished())
				m_remove = true;
		}

		public override void postRender()
		{
			Sprites.SetRot(m_irot);
			base.postRender();
			Sprites.SetRot(0);
		}
	}
}
