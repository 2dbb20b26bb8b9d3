/*
 * Loads a leveling table from an encrypted XML file and answers questions about levels and
 * experience. The LoadFromFile coroutine reads the file through WWW on Android in asset-bundle
 * mode and on WSA players, and decrypts it directly from disk elsewhere. It parses the result into
 * an XElement, and LoadArrowTable copies it into two per-level cost lists, one for characters and
 * one for hunter rank, plus a level-to-arrow_num map. The query methods build running totals over
 * those lists to convert between level, total experience and progress inside a level, so they need
 * the coroutine to have finished first.
 */
using System;
using System.Xml.Linq;
using System.Xml;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using UnityEngine;


public struct stNewCharacter
{
	public Int32 iIndex;
	public bool bHave;

	public stNewCharacter(Int32 _iIndex, bool _bHave)
	{
		iIndex		= _iIndex;
		bHave		= _bHave;
	}
}


public class CUnitControl : CControl
{
	/// <summary>
	/// Filled in the order character_exp rows appear, so entry i is the experience needed to go
	/// from level i+1 to level i+2.
	/// </summary>
	private List<int> m_lstExpToNextLevel		= new List<int>();
	private List<int> m_lstExpToNextLevelHunter	= new List<int>();
	/// <summary>
	/// Maps Level to arrow_num from hunter_rank_exp rows; for a repeated level the first row wins.
	/// </summary>
	private Dictionary< int, int > m_dicLifeCount = new Dictionary<int, int>();


	public CUnitControl( CControl.EControlID eControlID, float fUpdateTime ) : base( eControlID, fUpdateTime )
	{
		
	}
	
	public override void OnDestroy()
	{
		
	}
	
	public override void Init()
	{
		
	}
	
	public override IEnumerator LoadFromFile()
	{
		// LoadArrowTable only appends, so this guard is what keeps a second call from duplicating
		// every table entry.
		if( GetLoadFromFileComplete() == true )
		{
			yield break;
		}


		TryLoadFromFile();


		{
			string		strFilePath		= ResourceSwitcher.STREAMING_ASSETS_PATH + "demong_arrow_num_table.lkt";
			string		strFile			= Path.GetFileNameWithoutExtension( strFilePath );
			XElement	Xmldoc			= null;

			// These platforms download the bytes through WWW and then decrypt them in memory;
			// every other platform decrypts straight from the file path.
			if( (Application.platform == RuntimePlatform.Android && ResourceSwitcher.eResourceMode == ResourceSwitcher.EResourceMode.ASSETBUNDLE) ||
				(Application.platform == RuntimePlatform.WSAPlayerX86 || Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerARM)
				)
			{
				using( WWW wwwUrl = new WWW( strFilePath ) )
				{
					yield return wwwUrl;

					if( wwwUrl.error != null )
					{
						CDefine.DebugLog( "error : " + wwwUrl.error );
					}

					// The key is a fixed prefix plus the extensionless file name; GetFileName
					// leaves strFile unchanged because it already has no directory or extension.
					Stream stream = new MemoryStream( CEncryptor.DecryptByteToByte( wwwUrl.bytes, "ASSET_KEY_PLACEHOLDER" + Path.GetFileName( strFile ) ) );
					XmlReader xmlReader = XmlReader.Create( stream );
					Xmldoc = XElement.Load( xmlReader );
				}
			}
			else
			{
				Stream stream = new MemoryStream( CEncryptor.DecryptFileToByte( strFilePath, "ASSET_KEY_PLACEHOLDER" + Path.GetFileName( strFile ) ) );
				XmlReader xmlReader = XmlReader.Create( stream );
				Xmldoc = XElement.Load( xmlReader );
			}

			if( Xmldoc != null )
			{
				LoadArrowTable( Xmldoc );
			}
		}


		LoadFromFileComplete();
	}

	private void LoadArrowTable( XElement Xmldoc )
	{
		// Only the character_exp and hunter_rank_exp sections are read; any other child of the
		// root is ignored.
		IEnumerable<XElement> item = Xmldoc.Elements();

		foreach( XElement list in item )
		{
			switch( list.Name.ToString() )
			{
			case "character_exp":
				IEnumerable<XElement> item2 = list.Elements();
				foreach( XElement attr in item2 )
				{
					// Rows without a Level attribute are skipped entirely.
					if( attr.Attribute( "Level" ) == null ) continue;

					IEnumerable<XAttribute> item3 = attr.Attributes();
					foreach( XAttribute XmlAttribute in item3 )
					{
						// An empty ExpToNextLevel adds nothing, so every later row moves down one
						// level in the list; int.Parse throws on non-numeric text.
						if( string.IsNullOrEmpty( XmlAttribute.Value ) ) continue;

						switch( XmlAttribute.Name.ToString() )
						{
						case "ExpToNextLevel":
							{
								m_lstExpToNextLevel.Add( int.Parse( XmlAttribute.Value ) );
							}
							break;
						}
					}
				}
				break;
			case "hunter_rank_exp":
				IEnumerable<XElement> item4 = list.Elements();
				foreach( XElement attr in item4 )
				{
					if( attr.Attribute( "Level" ) == null ) continue;

					int iLevel				= 0;
					int iPlayCount			= 0;

					IEnumerable<XAttribute> item3 = attr.Attributes();
					foreach( XAttribute XmlAttribute in item3 )
					{
						if( string.IsNullOrEmpty( XmlAttribute.Value ) ) continue;

						switch( XmlAttribute.Name.ToString() )
						{
						case "ExpToNextLevel":
							{
								m_lstExpToNextLevelHunter.Add( int.Parse( XmlAttribute.Value ) );
							}
							break;
						case "Level":
							{
								iLevel = int.Parse( XmlAttribute.Value );
							}
							break;
							
						case "arrow_num":
							{
								iPlayCount = int.Parse( XmlAttribute.Value );
							}
							break;
						}
					}

					// A missing Level leaves the key at 0, and a missing arrow_num stores 0.
					if( !m_dicLifeCount.ContainsKey( iLevel ) )
						m_dicLifeCount.Add( iLevel, iPlayCount );
				}
				break;
			}
		}

		// Once the values are copied out, the parsed tree's content is dropped.
		Xmldoc.RemoveAll();
		Xmldoc = null;
	}

	
	public override void Update()
	{
		
	}


	/// <summary>
	/// A level below 1 falls back to the first entry. A level past the table falls back to
	/// the last entry.
	/// </summary>
	public int LevelNeedExp( Int16 sLevel )
	{
		// With a table of [100, 200, 300], level 2 returns 200 and level 5 returns 300.
		if( sLevel < 1 )
		{
			return m_lstExpToNextLevel[0];
		}

        if( m_lstExpToNextLevel.Count < sLevel )
        {
            return m_lstExpToNextLevel[m_lstExpToNextLevel.Count - 1];
        }

        return m_lstExpToNextLevel[sLevel - 1];
    }

	/// <summary>
	/// Sums the costs of every level below sLevel. With [100, 200, 300], level 3 gives 300, levels
	/// 0 and 1 give 0, and levels past the table add only the entries that exist.
	/// </summary>
	public int LevelToExp( Int16 sLevel )
	{
		Int32 iExp = 0;
		for( Int32 i = 0; i < sLevel - 1; ++ i )
		{
            if (i < m_lstExpToNextLevel.Count)
            {
                iExp += m_lstExpToNextLevel[i];
            }
		}

		return iExp;
	}

	/// <summary>
	/// Returns the first level whose running total exceeds iExp. With [100, 200, 300], 250 exp
	/// crosses total 300 at i = 1, giving level 2, and 600 or more gives Count, which is 3.
	/// </summary>
	public Int16 ExpToLevel( Int32 iExp )
	{
		Int32 iCount = 0;

		// i starts at level one.
		for( Int32 i = 0; i < m_lstExpToNextLevel.Count; ++ i )
		{
			iCount += m_lstExpToNextLevel[i];

			if( iExp < iCount )
			{
				return (Int16)(i + 1);
			}
		}

		return (Int16)m_lstExpToNextLevel.Count;
	}
	
	/// <summary>
	/// Experience earned inside the current level. With [100, 200, 300], 250 exp gives 250 - (300 -
	/// 200) = 150, and 600 or more gives 0.
	/// </summary>
	public Int32 LevelToGainExp( Int32 iExp )
	{
		Int32 iCount = 0;

		// i starts at level one.
		for( Int32 i = 0; i < m_lstExpToNextLevel.Count; ++ i )
		{
			iCount += m_lstExpToNextLevel[i];

			if( iExp < iCount )
			{
                if (i == m_lstExpToNextLevel.Count)
                {
                    return 0;
                }

				return iExp - ( iCount - m_lstExpToNextLevel[i] );
			}
		}

		return 0;
	}

	/// <summary>
	/// Gives the gap as a fractional number of levels. Source at level 2 and 50% progress, target
	/// at level 4 and 25% progress: 2 - 1 + (0.5 + 0.25) = 1.75.
	/// </summary>
	public float DiffExpGrowUpPercent( Int32 iSourceExp, Byte btSourceLevel, Int32 iTargetExp, Byte btTargetLevel )
	{
		Int32	iLevelDiff		= btTargetLevel - btSourceLevel;

		// The gained exp comes from the exp total while the cost comes from the level argument, so
		// both must describe the same state for the fraction to lie in 0..1.
		float	fGainPercentS	= (float)LevelToGainExp	( iSourceExp	) / LevelNeedExp	( btSourceLevel	);
		float	fGainPercentT	= (float)LevelToGainExp	( iTargetExp	) / LevelNeedExp	( btTargetLevel	);

		// Source at level 2 with 0.25, target at level 4 with 0.75: 2 + 0.5 = 2.5.
		if( fGainPercentS < fGainPercentT )
		{
			return iLevelDiff + ( fGainPercentT - fGainPercentS );
		}

		return iLevelDiff - 1 + ( (1.0f - fGainPercentS) + fGainPercentT );
	}

	/// <summary>
	/// The four hunter methods repeat the character calculations over the hunter_rank_exp list.
	/// </summary>
	public Int32 LevelNeedExpHunter( Int16 sLevel )
	{
		if( sLevel < 1 )
		{
			return m_lstExpToNextLevelHunter[0];
		}
		
		if( m_lstExpToNextLevelHunter.Count < sLevel )
		{
			return m_lstExpToNextLevelHunter[m_lstExpToNextLevelHunter.Count - 1];
		}
		
		return m_lstExpToNextLevelHunter[sLevel - 1];
	}
	
	public Int32 LevelToExpHunter( Int16 sLevel )
	{
		Int32 iExp = 0;
		for( Int32 i = 0; i < sLevel - 1; ++ i )
		{
			if( i < m_lstExpToNextLevelHunter.Count )
			{
				iExp += m_lstExpToNextLevelHunter[i];
			}
		}
		
		return iExp;
	}
	
	public Int16 ExpToLevelHunter( Int32 iExp )
	{
		Int32 iCount = 0;
		
		// i starts at level one.
		for( Int32 i = 0; i < m_lstExpToNextLevelHunter.Count; ++ i )
		{
			iCount += m_lstExpToNextLevelHunter[i];
			
			if( iExp < iCount )
			{
				return (Byte)(i + 1);
			}
		}
		
		return (Int16)m_lstExpToNextLevelHunter.Count;
	}
	
	public Int32 LevelToGainExpHunter( Int32 iExp )
	{
		Int32 iCount = 0;
		
		// i starts at level one.
		for( Int32 i = 0; i < m_lstExpToNextLevelHunter.Count; ++ i )
		{
			iCount += m_lstExpToNextLevelHunter[i];
			
			if( iExp < iCount )
			{
				if( i == m_lstExpToNextLevelHunter.Count )
				{
					return 0;
				}
				
				return iExp - ( iCount - m_lstExpToNextLevelHunter[i] );
			}
		}
		
		return 0;
	}

	/// <summary>
	/// Levels missing from the table give 0.
	/// </summary>
	public Int32 GetLifeCount(Int32 iLevel)
	{
		if ( m_dicLifeCount.ContainsKey(iLevel) )
			return m_dicLifeCount[iLevel];
		else
			return 0;
	}
}
