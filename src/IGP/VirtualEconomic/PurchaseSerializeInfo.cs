/*
 * Holds what the player has bought: model-set keys and amounts per virtual good, read from and
 * written to a JSON-style dictionary. DeserializeJson replaces both collections and then raises
 * me_onDeserialize; SerializeJson builds the dictionary back.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Fenrivel.IGP.VirtualEconomic {
	public class PurchaseSerializeInfo {
		public event			Action<PurchaseSerializeInfo> me_onDeserialize;

		public HashSet<string>						m_buyModelSetKeys			{ get; private set; }
		public Dictionary< string, int>				m_buyVirtualGoodAmounts		{ get; private set; }

		public PurchaseSerializeInfo() {
			m_buyModelSetKeys		= new HashSet<string>();
			m_buyVirtualGoodAmounts	= new Dictionary<string, int>();
		}

		public void						DeserializeJson( Dictionary<string, object> jsonDict) {
			m_buyModelSetKeys.Clear();
			m_buyVirtualGoodAmounts.Clear();

			// Only a real string[] is read; a value of another type, such as object[], is skipped
			// and the set stays empty.
			if( jsonDict.ContainsKey( "ModelSetGoods") && jsonDict[ "ModelSetGoods"] is string[]) {
				string[]	modelSetKeys	= jsonDict[ "ModelSetGoods"] as string[];
				for( int i = 0; i < modelSetKeys.Length; ++i) {
					m_buyModelSetKeys.Add( modelSetKeys[i]);
				}
			}

			if( jsonDict.ContainsKey( "VirtualGoods") && jsonDict[ "VirtualGoods"] is Dictionary<string, object>) {
				Dictionary<string, object>	virtualGoodAmounts	= jsonDict[ "VirtualGoods"] as Dictionary<string, object>;
				foreach( KeyValuePair<string, object> pair in virtualGoodAmounts) {
					// Convert.ToInt32 turns a long 5 or the string "5" into 5 and throws on text
					// that is not a number.
					m_buyVirtualGoodAmounts.Add( pair.Key, Convert.ToInt32( pair.Value));
				}
			}

			//	Finally finish deserialize.
			if( this.me_onDeserialize != null) {
				this.me_onDeserialize( this);
			}
		}

		public Dictionary< string, object>			SerializeJson() {
			Dictionary< string, object>		jsonDict		= new Dictionary<string, object>();

			int								modelSetKeyCount= m_buyModelSetKeys.Count;
			string[]						modelSetKeys	= new string[ modelSetKeyCount];
			m_buyModelSetKeys.CopyTo( modelSetKeys);
			jsonDict.Add( "ModelSetGoods", modelSetKeys);

			// The live dictionary is stored, not a copy, so later changes to amounts show up in
			// the returned dictionary.
			jsonDict.Add( "VirtualGoods", m_buyVirtualGoodAmounts);

			return jsonDict;
		}
	}
}
