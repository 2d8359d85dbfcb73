/*
 * Layout that reports 1 for both reference width and height and adds nothing to base construction.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Models;

public class EVRONIALayoutClear : SELSALIO.Modules.Navigator.EVRONIALayout
{
    public override float heightReference()
    {
        return 1.0f;
    }

    public override float widthReference()
    {
        return 1.0f;
    }

    protected override void onConstruct()
    {
        base.onConstruct();
    }
}
