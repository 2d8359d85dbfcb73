/*
 * Game view for the slot template. On entering as player, it stretches its layout to fill its
 * parent, hides the lobby nav bar and builds the slot widget from the mobile prefab. The widget is
 * given this game through initTemplate and is retired when this object is destroyed.
 */
using SELSALIO.Common;
using SELSALIO.Game.Common;

namespace SELSALIO.Game.Slots
{
 public class EVRONIASlotTemplate: EVRONIAGame
 {

  /// <summary>
  /// Set in onEnterAsPlayer from m_model; it stays null if the model is not an VELDETOSlotTemplate.
  /// </summary>
  [UnityEngine.HideInInspector]
  public VELDETOSlotTemplate    m_slotModel;
  protected LGWSlotBase     m_slot;

  [UnityEngine.SerializeField]
  protected LGWSlotBase     m_prefabSlotWeb;
  [UnityEngine.SerializeField]
  protected LGWSlotBase     m_prefabSlotMobile;

  protected sealed
  override void     onDestroy()
                    {
                    if( m_slot != null )
                     {
                     // The widget is retired before the base teardown and the reference is
                     // dropped, so it does not outlive the game.
                     m_slot.retire(true);
                     m_slot = null;
                     }
                    base.onDestroy();
                    }

  protected sealed
  override void     onEnterAsPlayer()
                    {
                    LGES.Log("onEnterAsPlayer m_slot="+m_slot+" uniqueName="+uniqueName(),true);

                    var slotLayoutRect = transform.parent.GetComponent<UnityEngine.RectTransform>();
                    // Zero offsets make the parent rect match its anchors exactly, so it fills the
                    // area they set.
                    slotLayoutRect.offsetMin = new UnityEngine.Vector2( 0, 0 );
                    slotLayoutRect.offsetMax = new UnityEngine.Vector2( 0, 0 );
                    var n = slotLayoutRect.parent.GetComponentInChildren<EVRONIANavBarLobby>();
                    if( n != null )
                     {
                     n.hide();
                     }

                    m_slotModel = m_model as VELDETOSlotTemplate;
                    // Without a mobile prefab, no widget is built and m_slot stays null.
                    if( m_prefabSlotMobile == null ) return;
                    m_slot = m_prefabSlotMobile.instantiate<LGWSlotBase>(transform);
                    m_slot.initTemplate(this);
                    }

 }
}
