using SELSALIO.Common;
using SELSALIO.Game.Common.Context;
using SELSALIO.Models;

namespace SELSALIO.Game.Pref.Context
{
/// <summary>
/// Пьющий вист.
/// Параметры и состояния партии.
/// </summary>
public class VELDETOPrefContext : VELDETOGameContext
{
   /// <summary>
   /// Holds the "data.game.board" node of the loaded data. It is null until load runs.
   /// </summary>
   public LGData  m_dataPref;      ///< Параметры партии
   
   //~: Constructors

   ///
   /// Inflate stub constructor
   ///
   public VELDETOPrefContext( ) 
      : base()
   {
      m_dataPref = null;
   }

   ///
   /// Load constructor
   ///
   public VELDETOPrefContext( VELDETOTable table, LGData data ) 
      : base()
   {
      m_dataPref = null;
      load( table, data );
   }

   //:~ Constructors

   //~: VELDETOGameContext methods

   protected override void doLoad( VELDETOTable table, LGData data )
   {
      // If the node is absent, what node() returns is what gets stored here.
      this.m_dataPref = data.node( "data.game.board" );
   }

   //:~ VELDETOGameContext methods
};

}
