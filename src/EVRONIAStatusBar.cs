/*
 * Empty status bar type that the layout instantiates into its status bar slot.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Modules.Navigator;

public class EVRONIAStatusBar : EVRONIAObject
{

}
