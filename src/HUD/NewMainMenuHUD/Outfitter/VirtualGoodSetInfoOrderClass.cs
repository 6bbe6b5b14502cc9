/*
 * Orders virtual good sets by total nut price, ascending.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using Fenrivel;
using Fenrivel.Utility;
using Fenrivel.Factory;

using Fenrivel.BikePlayer;
using Fenrivel.Customization;
using Fenrivel.BikePlayer.Profile;

using Fenrivel.HUD;
using Fenrivel.HUD.NewMainMenuHUD;
using Fenrivel.HUD.NewMainMenuHUD.Outfitter;
using Fenrivel.GameLocalization;

using Fenrivel.IGP.VirtualEconomic;

namespace Fenrivel.HUD.NewMainMenuHUD.Outfitter
{
	public class VirtualGoodSetInfoOrderClass : IComparer<VirtualGoodSetInfo>
	{
		/// <summary>
		/// Uses the price's CompareTo, so a set at 100 sorts before one at 250. Equal prices
		/// compare as 0, and their relative order then depends on the sort that uses this comparer.
		/// </summary>
		public int Compare(VirtualGoodSetInfo x, VirtualGoodSetInfo y)
		{
			return x.m_totalNutPrice.CompareTo(y.m_totalNutPrice);
		}
	}
}
