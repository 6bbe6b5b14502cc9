/*
 * Base for customizable character models. A subclass registers its parts in InternalInitialization
 * via AddPart, mapping each EPart to a CustomPartRenderer built from the shared asset collection.
 * Initialize runs once, from Awake unless m_initializeWhenStart is false, and must come before any
 * part access because the dictionary is created there. The element and color accessors quietly do
 * nothing, or return a fallback, for unregistered parts. WriteCustomSerializeInfo captures every
 * part's element key and masked colors; ReadCustomSerializeInfo applies such a record only after
 * ValidateSerializeInfo accepts it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Fenrivel.Factory;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.IGP.VirtualEconomic;

namespace Fenrivel.Customization
{
	public abstract class BaseCustomization : MonoBehaviour
	{
		public bool m_initializeWhenStart = true;
		public Transform m_rootBone;
		
		public string m_characterName
		{
			get { return _characterName; }
		}
		
		private string _characterName;
		protected CustomizeAssetCollection m_customizeAssetCollection = null;
		
		protected Dictionary<EPart, CustomPartRenderer> m_modelPartDict { get; set; }
		
		public abstract EModelType m_currentModelType { get; }
		public abstract EModelCategory m_modelCategory { get; }

		private bool _isInitialize = false;
		public bool m_isInitialize
		{
			get { return _isInitialize; }
		}
		
		void Awake()
		{
			if ( m_initializeWhenStart == true )
			{
				Initialize();
			}
		}
		
		public void Initialize()
		{
			// The flag is raised before InternalInitialization, so a nested Initialize call from a
			// subclass returns without recreating the dictionary.
			if ( _isInitialize == false )
			{
				m_customizeAssetCollection = ApplicationFactory.GetCustomizeAssetCollection();
				
				m_modelPartDict = new Dictionary<EPart, CustomPartRenderer>();
				
				_isInitialize = true;
				
				InternalInitialization();
			}
		}
		
		protected abstract void InternalInitialization();
		public abstract void SetDefaultSkin( VirtualEconomicManager vem );
		
		public void SetCharacterNameToCurrentCharacter( PlayerProfile profile )
		{
			_characterName = profile.m_currentCharacter;
		}
		
		private bool TryGetCustomPart( EPart part, out CustomPartRenderer customPart )
		{
			return m_modelPartDict.TryGetValue( part, out customPart );
		}
		
		protected void AddPart( EPart part, Renderer skin, Transform root )
		{
			AddPart( part, new Renderer[] { skin }, root );
		}

		protected void AddPart( EPart part, Renderer[] skins, Transform root )
		{
			// Indexer assignment replaces any part already registered under the same EPart.
			m_modelPartDict[ part ] = new CustomPartRenderer( this, part, skins, m_customizeAssetCollection, root );
		}
		
		public void UpdateSkinned()
		{
			foreach ( CustomPartRenderer customPart in m_modelPartDict.Values )
			{
				customPart.UpdateSkinned();
			}
		}
		
		public bool HasMask( EPart part, EColorMask color )
		{
			CustomPartRenderer customPart;
			if ( TryGetCustomPart( part, out customPart ) )
			{
				return customPart.m_currentCustomElement.HasColorMask( color );
			}
			return false;
		}
		
		// HasMask non-linked-list search, used to search mask on default raw data
		public bool HasMask( string element, EColorMask mask )
		{
			Dictionary<string, PartCustomElement> dictionary = m_customizeAssetCollection.m_customElementDict;
			// This checks the raw element entry by id instead of a registered part; an unknown id
			// gives false rather than throwing.
			return dictionary.ContainsKey( element ) && dictionary[ element ].HasColorMask( mask );
		}
		
		public Color32 GetColor( EPart part, EColorMask colorMask )
		{
			CustomPartRenderer customPart;
			if ( TryGetCustomPart( part, out customPart ) )
			{
				return customPart.GetColor( colorMask );
			}
			// Opaque red is returned when the part is not registered.
			return new Color32( 255, 0, 0, 255 );
		}
		
		public void SetColor( EPart part, EColorMask colorMask, Color32 color )
		{
			CustomPartRenderer customPart;
			if ( TryGetCustomPart( part, out customPart ) )
			{
				customPart.SetColor( colorMask, color );
			}
		}
		
		public void GetElementKey( EPart part, out string elementName )
		{
			elementName = null;
			CustomPartRenderer customPart;
			if ( TryGetCustomPart( part, out customPart ) )
			{
				elementName = customPart.m_currentCustomElement.m_id;
			}
		}
		
		public bool HaveElement( string elementKey )
		{
			return m_customizeAssetCollection.m_customElementDict.ContainsKey( elementKey );
		}
		
		public void SetElement( EPart part, string elementName )
		{
			CustomPartRenderer customPart;
			if ( TryGetCustomPart( part, out customPart ) )
			{
				customPart.SetElement( elementName );
			}
		}
		
		protected void SetToFIrstElement( EPart part )
		{
			CustomPartRenderer customPart;
			if ( TryGetCustomPart( part, out customPart ) )
			{
				customPart.SetToFirstElement();
			}
		}
		
		/// <summary>
		/// Returns true for an empty dictionary, and false at the first part whose set id differs
		/// from setID.
		/// </summary>
		public bool IsWearingSetID( string setID )
		{
			foreach ( CustomPartRenderer customPart in m_modelPartDict.Values )
			{
				if ( customPart.m_setID != setID )
				{
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Returns the set id shared by all parts, or null when they differ or there are none. A
		/// part with a null id leaves res null, so the next part's id is taken: ids null, A, A
		/// yield A.
		/// </summary>
		public string GetSetID()
		{
			string res = null;
			
			foreach ( CustomPartRenderer customPart in m_modelPartDict.Values )
			{
				if ( res == null )
				{
					res = customPart.m_setID;
				}
				else if ( res != customPart.m_setID )
				{
					return null;
				}
			}
			return res;
		}
		
		protected bool ValidateSerializeInfoElement( CustomSerializeInfo customSerializeInfo )
		{
			// Enum.GetValues returns an array typed as EColorMask[], so the cast succeeds.
			EColorMask[] colorMaskValueArray = Enum.GetValues( typeof( EColorMask ) ) as EColorMask[];
			
			// Validation fails when a registered part has no key in the record, when its key is
			// not in the asset collection, or when that element needs a color mask the record
			// lacks; extra record entries are not checked here.
			foreach ( KeyValuePair<EPart, CustomPartRenderer> pair in m_modelPartDict )
			{
				string key;
				if ( !customSerializeInfo.TryGetElementKey( pair.Key, out key ) || !HaveElement( key ) )
				{
					return false;
				}
				
				for ( int i = 0; i < colorMaskValueArray.Length; ++i )
				{
					if ( HasMask( key, colorMaskValueArray[ i ] ) && !customSerializeInfo.HasMask( pair.Key, colorMaskValueArray[ i ] ) )
					{
						return false;
					}
				}
			}
			return true;
		}
		
		public virtual bool ValidateSerializeInfo( CustomSerializeInfo customSerializeInfo )
		{
			// The && chain stops at the first failing check, so the per-part scan runs only for a
			// matching model type and a named character.
			return ( customSerializeInfo.m_modelType == m_currentModelType ) &&
				( customSerializeInfo.m_characterName != null ) &&
					ValidateSerializeInfoElement( customSerializeInfo );
		}
		
		public virtual void ReadCustomSerializeInfo( CustomSerializeInfo customSerializeInfo )
		{
			if ( ValidateSerializeInfo( customSerializeInfo ) )
			{
				_characterName = customSerializeInfo.m_characterName;
				
				// Record entries for parts this model has not registered are skipped by SetElement
				// and SetColor.
				foreach ( KeyValuePair<EPart, string> pair in customSerializeInfo.m_elementDict )
				{
					SetElement( pair.Key, pair.Value );
				}
				
				foreach ( KeyValuePair<EPart, Dictionary<EColorMask, Color32>> pair in customSerializeInfo.m_colorDict )
				{
					foreach ( KeyValuePair<EColorMask, Color32> pair2 in pair.Value )
					{
						SetColor( pair.Key, pair2.Key, pair2.Value );
					}
				}
			}
			else
			{
				// On failure nothing is changed, including the character name.
				Debug.LogWarning( "Validate CustomSerializeInfo fail." );
			}
		}
		
		public virtual CustomSerializeInfo WriteCustomSerializeInfo()
		{
			// Colors are written only for masks the part reports having, each keyed by its part.
			CustomSerializeInfo customSerializeInfo = CustomSerializeInfoFactory.CreateEmptySerializeInfo( _characterName, m_currentModelType );

			EColorMask[] colorMaskValueArray = Enum.GetValues( typeof( EColorMask ) ) as EColorMask[];

			foreach ( KeyValuePair<EPart, CustomPartRenderer> pair in m_modelPartDict )
			{
				customSerializeInfo.SetElementKey( pair.Key, pair.Value.m_currentElementKey );
				
				for ( int i = 0; i < colorMaskValueArray.Length; ++i )
				{
					if ( pair.Value.HasColorMask( colorMaskValueArray[ i ] ) )
					{
						customSerializeInfo.SetColor( pair.Key, colorMaskValueArray[ i ], pair.Value.GetColor( colorMaskValueArray[ i ] ) );
					}
				}
			}
			return customSerializeInfo;
		}
	}
}
