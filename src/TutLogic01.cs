/*
 * Tutorial level logic: arms the deck_lift trigger at construction and, while no end state is set,
 * marks the level complete once that trigger fires.
 */
using Sce.PlayStation.Core.Graphics;

namespace AlienBreed
{
	public class TutLogic01 : GameLogic
	{
		public TriggerObj m_deck_lift;
		
		public TutLogic01()
		{
			m_deck_lift = TriggerObj.findTrigger("deck_lift",null,true);
			
			m_deck_lift.setArmed(true);
		}
		
		public override void processLogic(float frametime)
		{
			if(SectionInGame.m_end_state != SectionInGame.EndState.EndState_None)
			{
				return ;
			}
			
			if(m_deck_lift.isTriggered())
			{
				SectionInGame.setLevelComplete();
			}
		}
	}
}
