/*
 * Displays one caption and value pair; both setters assume their Text fields are assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class EVRONIATableInfoCell : EVRONIAObject
{
	[SerializeField]
	protected Text Caption;

	[SerializeField]
	protected Text Value;
	
	public void setCaption(string cap)
	{
		Caption.text = cap;
	}
	
	public void setValue(string val)
	{
		Value.text = val;
	}

}
