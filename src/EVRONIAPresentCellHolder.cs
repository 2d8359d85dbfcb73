/*
 * Holder for present cells that passes its onGiftCellTouch handler to its cell each time an item
 * is set.
 */
using System;
using UnityEngine;
using SELSALIO.Modules.Navigator;

public class EVRONIAPresentCellHolder : EVRONIAScrollCellHolder
{
	public EVRONIAPresentCell.OnGiftCellTouch onGiftCellTouch;
	
	
	protected override void onRetire()
	{
		 base.onRetire();
	}
	
	protected override void onSetItem(System.Object context)
	{
		base.onSetItem(context);
		
		(m_cell as EVRONIAPresentCell).onGiftCellTouch = onGiftCellTouch;
	}
}
