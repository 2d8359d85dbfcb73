/*
 * Serializable pairing of a parent GameObject with an array of RectTransform places.
 */
using UnityEngine;

[System.Serializable]
public struct placeGroup
{
	public GameObject placeGroupParent;
	public RectTransform[] place;
}
