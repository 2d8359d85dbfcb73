/*
 * An Image that hides itself while it has no sprite by setting its alpha to zero. It remembers the
 * previous alpha in oldalpha and restores it once a sprite appears.
 */
using UnityEngine;
using UnityEngine.UI;

public class EVRONIAImageBase : Image
{

    protected float oldalpha = 1;

    public override void SetAllDirty()
    {
        base.SetAllDirty();
        if (sprite == null)
        {
            if (color.a != 0)
            {
                oldalpha = color.a;
            }
            color = new Color(color.r, color.g, color.b, 0);
            return;
        } 
        if(color.a == 0)
        {
            color = new Color(color.r, color.g, color.b, oldalpha);
        }
    }
}
