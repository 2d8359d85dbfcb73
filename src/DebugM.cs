/*
 * Writes any object to the Unity console, prefixed with the current local time and its
 * milliseconds.
 */
using System;
using UnityEngine;
using SELSALIO.Common;

public class DebugM
{
	
		public static void Log(object obj)
		{
			DateTime now = System.DateTime.Now;
			UnityEngine.Debug.Log(now.ToLongTimeString() + ":" + now.Millisecond.ToString() + " : "+ obj);
		}
}
