 using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;

namespace SELSALIO.Game.Common
{
// <summary>
// <para>class EVRONIAGameObject : EVRONIAObject</para>
// <para>EVRONIAGameObject game object</para>
// </summary>
public class EVRONIAGameObject : EVRONIAObject
{
	// <summary>
	// <para>m_name : string</para>
	// <para>Name of the EVRONIAGameObject</para>
	// </summary>
	[HideInInspector]
	public string m_name;
	//
	// m_states:State name
	// m_state:Status of the object state specify the condition
	// And nil ( nothing ) if you set the target call the state change
	
	private String m_state;
	/// <summary>
	/// Each state name maps to its own Hashtable of skin name to Graphic; a skin may be bound to
	/// several states, and the Graphic object is shared with m_skins.
	/// </summary>
	private Hashtable m_states;
	//
	// Skins that is on the screen.
	private Hashtable m_skins;
	//
	// Current child element that is currently being handled.
	protected EVRONIAGameObject m_currentActiveObject;
	//
	// Element on which you can click the action (such as the one that is inside the input frame button)
	protected ArrayList m_actives;
//<summary>
// Clears the entire set of methods state and skin.
// </summary>
public virtual void clear ()
{
	// Clearing states leaves no state current, so a later stateChange to a removed name only
	// records the name and changes no alpha.
	m_state = "";
	if (m_states != null) {
	 m_states.Clear ();
	}
	if (m_skins != null) {
	 // Skins are destroyed before the table is cleared because each entry owns a GameObject
	 // created or found under this object.
	 foreach (UnityEngine.UI.Graphic g in m_skins.Values) {
	  UnityEngine.Object.Destroy (g.gameObject);
	 }
	 m_skins.Clear ();
	}
}
// <summary>
// Add a state.
// </summary>
// <param name="name">状态名</param>
public void stateAdd (string name)
{
	if (m_states == null) {
	 m_states = new Hashtable ();
	}
	if (!m_states.ContainsKey (name)) {
	 m_states.Add (name, new Hashtable ());
	}
}
// <summary>
// Remove a state.
// </summary>
// <param name="name">Name</param>
public void stateDel (string name)
{
	// A null table is created here only so later calls find it initialised; with nothing stored
	// there is nothing to remove.
	if (m_states == null) {
	 m_states = new Hashtable ();
	 return;
	}
	if (m_states.ContainsKey (name)) {
	 m_states.Remove (name);
	}
}
// <summary>
// Method call after changing one state
// </summary>
// <param name="name">State </param>
public virtual void stateChange (string name)
{
	// The name is stored even when it is not a known state, so stateCurrent can report a state
	// that has no skins bound.
	m_state = name;
	if (m_states == null) {
	 m_states = new Hashtable ();
	 return;
	}
	if (m_skins == null) {
	 m_skins = new Hashtable ();
	}
	// An unknown state leaves the current skin visibility unchanged instead of hiding everything.
	if (!m_states.ContainsKey (name)) {
	 return;
	}
	// All skins are hidden first so only the skins bound to the new state stay visible at alpha 1.
	hideAllSkins ();
	foreach (UnityEngine.UI.Graphic g in (m_states[name] as Hashtable).Values) {
	 g.setAlpha (1.0f);
	}
}
// <summary>
// Returns the name of the current state
// </summary>
// <returns>Returns the name of the current state</returns>
public string stateCurrent ()
{
	return m_state;
}
//<summary>
//  Hide all the skins.
// </summary>
public void hideAllSkins ()
{
	if (m_skins == null) {
	 return;
	}
	foreach (UnityEngine.UI.Graphic g in m_skins.Values) {
	 g.setAlpha (0.0f);
	}
}
// <summary>
// Adds a skin.
// </summary>
// <param name="name">Name</param>
// <param name="image">Image (as a texture)</param>
public void skinAdd (string name, Texture2D image)
{
	if (m_skins == null) {
	 m_skins = new Hashtable ();
	}
	// Re-adding an existing name destroys the old skin and unbinds it from every state, so
	// bindings must be made again after replacement.
	if (m_skins.ContainsKey (name)) {
	 skinDel (name);
	}
	GameObject skinObject = new GameObject ("skin", typeof(RectTransform), typeof(Image));
	Image skinImage = skinObject.GetComponent<Image> ();
	skinObject.GetComponent<RectTransform> ().SetParent (transform);
	// The sprite covers the whole texture with a centre pivot; a null image throws here after the
	// GameObject has already been created.
	skinImage.overrideSprite = Sprite.Create (image, new Rect (0, 0, image.width, image.height), new Vector2 (0.5f, 0.5f));
	m_skins.Add (name, skinImage);
	// New skins start hidden and only appear through a state change or a binding.
	skinImage.setAlpha (0f);
}
// <summary>
// Find a r`skin
// </summary>
// <param name="name">Name</param>
// <param name="image">Image</param>
public void skinFind (string name, string image)
{
	if (m_skins == null) {
	 m_skins = new Hashtable ();
	}
	if (m_skins.ContainsKey (name)) {
	 skinDel (name);
	}
	// A name that is not found leaves no entry, and any previous skin under this name has already
	// been deleted above.
	UnityEngine.UI.Graphic skinGraphic = find<UnityEngine.UI.Graphic> (image);
	if (skinGraphic == null) {
     Debug.LogWarning (image + " not found in " + gameObject.name + " on skinFind(string name, string image) in EVRONIAGameObject method");
	 return;
	}
	// A found Graphic is stored like a created one, so skinDel and clear will destroy that
	// existing child object too.
	m_skins.Add (name, skinGraphic);
	skinGraphic.setAlpha (0.0f);
}
// <summary>
// Add a create
// </summary>
// <param name="name">The name of the skin</param>
// <param name="image">Image (such as a resource )</param>
public void skinCreate (string name, string image)
{
	LGImage skinImage = new LGImage ();
	skinImage.fromResource (image);
	skinAdd (name, skinImage.image ());
}
// <summary>
//  Removes a skin
// </summary>
// <param name="name">Name</param>
public void skinDel (string name)
{
	if (m_skins == null) {
	 m_skins = new Hashtable ();
	 return;
	}
	if (m_states != null) {
	 // The keys are copied because skinDel(name, state) runs while the state keys are being
	 // enumerated.
	 foreach (string st in new ArrayList (m_states.Keys)) {
	  skinDel (name, st);
	 }
	}
	if (m_skins.ContainsKey (name)) {
	 UnityEngine.Object.Destroy ((m_skins[name] as Graphic).gameObject);
	 m_skins.Remove (name);
	}
}
// <summary>
// A state machine in a function selection and binding state for a skin
// </summary>
// <param name="name">Name</param>
// <param name="state">State</param>
public void skinAdd (string name, string state)
{
	// Binding is silently skipped unless both the state and the skin already exist.
	if (m_skins == null || m_states == null) {
	 return;
	}
	if (!m_states.ContainsKey (state)) {
	 return;
	}
	if (!m_skins.ContainsKey (name)) {
	 return;
	}
	UnityEngine.UI.Graphic s = (m_skins[name] as UnityEngine.UI.Graphic);
	(m_states[state] as IDictionary).Add (name, s);
	// Binding to the current state shows the skin and binding to any other state hides it; binding
	// the same skin twice to one state throws on the duplicate key.
	if (m_state == state) {
	 s.setAlpha (1.0f);
	} else {
	 s.setAlpha (0.0f);
	}
}
// <summary>
//  Removes the binding state machine for a skin
// </summary>
// <param name="name">Name</param>
// <param name="state">State</param>
public void skinDel (string name, string state)
{
	if (m_skins == null || m_states == null) {
	 return;
	}
	if (!m_states.ContainsKey (state)) {
	 return;
	}
	if (!m_skins.ContainsKey (name)) {
	 return;
	}
	UnityEngine.UI.Graphic s = (m_skins[name] as UnityEngine.UI.Graphic);
	(m_states[state] as IDictionary).Remove (name);
	// Unbinding from the current state hides the skin at once; unbinding from any other state
	// leaves its alpha as it is.
	if (m_state == state) {
	 s.setAlpha (0.0f);
	}
}
// <summary>
// Checks to see if a skin
// </summary>
// <returns><c>true</c>, if skin was ised, <c>false</c> otherwise.</returns>
// <param name="name">Name</param>
public bool isSkin (string name)
{
	// Returns false if no skin was ever added, since m_skins is still null then.
	return m_skins != null && m_skins.ContainsKey (name);
}
// <summary>
// Determines whether the skin  [is skin show] the specified name.
// </summary>
// <returns><c>true</c> if skin show was found; otherwise, <c>false</c>.</returns>
// <param name="name">Name.</param>
public bool isSkinShow (string name)
{
	// Checks the GameObject's active flag, not the alpha that the state logic sets, so a hidden
	// skin still counts as shown.
	return m_skins != null && m_skins.ContainsKey (name) && (m_skins[name] as UnityEngine.UI.Graphic).gameObject.activeSelf;
}
// <summary>
// Adjust the position of the skin
// </summary>
// <param name="name">Name</param>
// <param name="rect">Rect</param>
public void fitSkin (string name, Vector3 rect)
{
	// Does nothing until at least one state exists, even when the skin is present.
	if (m_skins == null || m_states == null) {
	 return;
	}
	if (!m_skins.ContainsKey (name)) {
	 return;
	}
	UnityEngine.UI.Graphic s = (m_skins[name] as UnityEngine.UI.Graphic);
	s.transform.localPosition = rect;
}
//<summary>
// This method should be overwritten
// </summary>
// <param name="pos">position (x,y,z)</param>
public virtual bool hitTest (Vector3 pos)
{
	return false;
}
// <summary>
//  This method should be overwritten
// </summary>
// <param name="pos">position (x,y,z)</param>
public virtual bool hitTestAux (Vector3 pos)
{
	return false;
}

//<summary>
//  This method should be overwritten
// </summary>
// <param name="touch">Coordinates of the touch (x,y)</param>
public virtual void touchesBegan (Vector2 touch)
{
}
// <summary>
// This method should be overwritten
// </summary>
// <param name="touch">Coordinates of the touch (x,y)</param>
public virtual void touchesMoved (Vector2 touch)
{
}
// <summary>
// This method should be overwritten
// </summary>
// <param name="touch">Coordinates of the touch (x,y)</param>
public virtual void touchesEnded (Vector2 touch)
{
}
//<summary>
//  This method should be overwritten
// </summary>
// <param name="touch">Coordinates of the touch (x,y)</param>
public virtual void touchesCancelled (Vector2 touch)
{
}
// <summary>
// This method should be overwritten
// </summary>
// <param name="obj">EVRONIAActiveObject</param>
// <param name="coords">Coordinates</param>
public virtual void touchesBegan (EVRONIAActiveObject obj, Vector2 coords)
{
}
// <summary>
// This method should be overwritten
// </summary>
// <param name="obj">EVRONIAActiveObject</param>
// <param name="coords">Coordinates</param>
public virtual void touchesMoved (EVRONIAActiveObject obj, Vector2 coords)
{
}
// <summary>
// This method should be overwritten
// </summary>
// <param name="obj">EVRONIAActiveObject</param>
// <param name="coords">Coordinates</param>
public virtual void touchesEnded (EVRONIAActiveObject obj, Vector2 coords)
{
}
// <summary>
// This method should be overwritten
// </summary>
// <param name="obj">EVRONIAActiveObject</param>
// <param name="coords">Coordinates</param>
public virtual void touchesCancelled (EVRONIAActiveObject obj, Vector2 coords)
{
}
// <summary>
// Adds a active object, that is currently being handled.
// </summary>
// <param name="active">ActiveObject</param>
public void activeAdd (EVRONIAActiveObject active)
{
	// The same object can be added more than once; each activeDel removes only one occurrence.
	if (m_actives == null) {
	 m_actives = new ArrayList ();
	}
	m_actives.Add (active);
}
// <summary>
// Deletes a active object, that is currently being handled.
// </summary>
// <param name="active">ActiveObject</param>
public void activeDel (EVRONIAActiveObject active)
{
	if (m_actives == null) {
	 return;
	}
	m_actives.Remove (active);
}
}
}
