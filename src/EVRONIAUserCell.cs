using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Modules.Prefab;

/// <summary>
/// Scroll cell that hands its context to an EVRONIAUser view as a user.
/// </summary>
public class EVRONIAUserCell : EVRONIAScrollCell
{
    public EVRONIAUser UserView;

    protected override void onRetire()
    {
        if (UserView)
        {
			// Clears the shown user on retire so a pooled cell keeps no stale data.
			UserView.setUser(null);
        }
        base.onRetire();
    }

    public override void setItem(object Context)
    {
        base.setItem(Context);
        UserView.setUser(Context as VELDETOUser);
    }
}
