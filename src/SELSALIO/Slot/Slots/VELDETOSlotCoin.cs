/*
 * Builds a coin package from an LGData node. It reads the integer id and price attributes and
 * splits the count attribute on commas into a list of integers, so "10,20" becomes [10, 20].
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Models;

namespace SELSALIO.Slot.Slots
{
  	public class VELDETOSlotCoin
  	{
      	private int m_id;
      	private string m_code;
      	private int m_price;
      	private List<int> m_count;

      	public VELDETOSlotCoin(LGData data)
      	{
          	m_id = data.attrInt("id");

          	m_price = data.attrInt("price");

          	// Every comma-separated piece must parse as an integer, so an empty piece, for example
          	// from a trailing comma, makes int.Parse throw.
          	string[] parts = data.attrStr("count").Split(',');
          	m_count = new List<int>();
          	for (int i = 0; i < parts.Length; i++)
          	{
              	m_count.Add(int.Parse(parts[i]));
          	}
      	}

      	public int id()
      	{
          	return m_id;
      	}

      	public int price()
      	{
          	return m_price;
      	}

      	public List<int> count()
      	{
          	return m_count;
      	}

      	public string toString()
      	{
          	return "Coin id:" + m_id + " price:" + m_price + " count:" + m_count;
      	}

    }
}
