using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Navigator;

/// <summary>
/// Tool bar base with no behaviour of its own; lobby behaviour comes from EVRONIAToolBarLobby.
/// </summary>
public class EVRONIAToolBarBase : EVRONIAObject
{

}
