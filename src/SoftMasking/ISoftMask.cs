/*
 * Soft masking contracts: a material replacer with an int order, and a mask that reports its
 * state, hands out and takes back replacement materials, and updates transform children.
 */
using UnityEngine;

namespace SoftMasking
{
    public interface IMaterialReplacer
    {
        int order { get; }
        Material Replace(Material material);
    }

    public interface ISoftMask
    {
        bool isAlive { get; }
        bool isMaskingEnabled { get; }
        Material GetReplacement(Material original);
        void ReleaseReplacement(Material replacement);
        void UpdateTransformChildren(Transform transform);
    }
}
