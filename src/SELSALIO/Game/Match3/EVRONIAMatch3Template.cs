/*
 * Hosts a match-3 board inside a game screen. When entered as player, it stretches the parent
 * rect, hides the lobby nav bar, then builds the board from the mobile prefab under this object
 * and hands it this template. On destroy, it retires that board before the base cleanup runs.
 */
using SELSALIO;
using SELSALIO.Common;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Match3
{
	public class EVRONIAMatch3Template : Common.EVRONIAGame {
		[HideInInspector]
		protected LGWMatch3 m_match3;

		[SerializeField]
		protected LGWMatch3 m_prefabMatch3Web;
		[SerializeField]
		protected LGWMatch3 m_prefabMatch3Mobile;
		
		//---------------------------------------------------------------------
		
		protected sealed override void onDestroy() {
			// The board is retired before the base teardown, and the field is cleared so a
			// repeated call skips the retire.
			if(m_match3!=null) {
				m_match3.retire(true);
				m_match3=null;
			}
			
			base.onDestroy();
		}
		
		//---------------------------------------------------------------------
		
		protected sealed override void onEnterAsPlayer() {
			Debug.Log("onEnterAsPlayer m_match3="+m_match3+" uniqueName="+uniqueName());

			RectTransform rectGraph=transform.parent.GetComponent<RectTransform>();
			// Zero offsets make the parent rect fill its anchors exactly.
			rectGraph.offsetMin=new Vector2(0,0);
			rectGraph.offsetMax=new Vector2(0,0);

			EVRONIANavBarLobby navbar=rectGraph.parent.GetComponentInChildren<EVRONIANavBarLobby>();
			if(navbar!=null) {
				navbar.hide();
			}

			// With no mobile prefab, the layout and nav bar changes still happen, but no board is
			// created.
			if(m_prefabMatch3Mobile==null) {
				return;
			}
			m_match3=m_prefabMatch3Mobile.instantiate<LGWMatch3>(transform);
			m_match3.initTemplate(this);
		}
	}
}
