// Stand-in for the Soft Mask asset (SoftMasking.SoftMask): a component that can be switched on and off; nothing is masked. Not the real package.
using UnityEngine.EventSystems;

namespace SoftMasking
{
    public class SoftMask : UIBehaviour { }
}
