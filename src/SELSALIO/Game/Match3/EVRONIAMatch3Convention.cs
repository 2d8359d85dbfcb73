/*
 * Builds the Match3 game's convention from defaults on create and hands it to the game adapter on
 * start.
 */
using SELSALIO.Game.Common.Convention;
using UnityEngine;

namespace SELSALIO.Game.Match3
{
	public class EVRONIAMatch3Convention : EVRONIAGameConvention
	{
		protected override void onCreate()
		{
			base.onCreate();
			
			// If the defaults fail to load, m_model is not replaced.
			VELDETOMatch3Convention model = new VELDETOMatch3Convention(m_adapter.gameHandle());
			if (!model.loadDefault())
				return;
			
			m_model = model;
		}
		
		protected override void onStart()
		{
			m_adapter.gameApplyConvention(m_model);
		}
	}
}
