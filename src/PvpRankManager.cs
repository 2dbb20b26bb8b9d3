/*
 * Generates a repeatable table of 5000 simulated PvP opponents and serves opponent lists from it.
 * ListUpRank must run first, through Init or directly. It builds 5000 stat rows on a linear power
 * curve and assembles each opponent from five characters drawn within ±5% of a target attack. It
 * then sorts the opponents by team power and buckets them by tournament index. GetPVPList and
 * GetTournamentList pick entries from those shared lists with a seed taken from the server date
 * plus the user's counters, so results repeat within a day until a counter changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// One simulated opponent: lstCharacter holds its five picked characters, iPower is the sum of
/// their stat-row powers, and iPoint is written later by GetPVPList.
/// </summary>
public class cPvpRank
{
	public	long								lUserSeq;				// userSeq
	public	int									iPoint;					// point
	public	int									iRank;					// rank
	public	string								strName;				// userName
	public	int									iPower;					// team power
	public	List<cChar>							lstCharacter = new List<cChar>();
	/// <summary>
	/// iIndex points into the stat rows, while iCharacterIndex is a real character index that is
	/// unique within one opponent.
	/// </summary>
	public class cChar
	{
		public	int			iIndex;					// pvp info index
		public	int			iCharacterIndex;		// character index
		public	byte		btGrade;				// grade
	}
}
/// <summary>
/// A synthetic stat row whose iIndex equals its position in m_lstCharPvpInfo, which GetCharPvpInfo
/// relies on.
/// </summary>
public class cCharPvpInfo
{
	public	int									iIndex;
	public	float								fAttack;
	public	float								fDeffence;
	public	float								fHP;
	public	int									iPower;
	public	short								sLevel;
	public	byte								btMastery;
	public	byte								btMasterRank;
}
public class PvpRankManager : MonoBehaviour {
	CUI		m_CUI						= null;
	private	float							m_fUpdateTime				= 0.0f;
	/// <summary>
	/// After ListUpRank this is sorted by descending iPower, with iRank equal to position + 1.
	/// </summary>
	List<cPvpRank>	m_lstPvpRank				= new List<cPvpRank>();
	public	List<cPvpRank>	lstPvpRank				{ get { return m_lstPvpRank; } }
	/// <summary>
	/// Holds up to 10 recent opponent seqs, oldest first.
	/// </summary>
	List<long>		m_lstMatchEnemy				= new List<long>();
	List<cCharPvpInfo>	m_lstCharPvpInfo			= new List<cCharPvpInfo>();
	/// <summary>
	/// Opponents grouped by GetTournamentPowerIndex result; index 0 is never stored.
	/// </summary>
	Dictionary<int,List<cPvpRank>>	m_dicTournamentPvpRank		= new Dictionary<int,List<cPvpRank>>();
	void OnDestroy( )
	{
	}
	void Awake( )
	{
		// Keeps the manager across scene loads so the generated tables survive.
		DontDestroyOnLoad( this );
	}
	// Use this for initialization
	void Start () {
	}
	
	public void	SetUI( CUI pUI )						{ m_CUI = pUI; }
	// Update is called once per frame
	void Update () {
		if( Time.time < m_fUpdateTime )
			return;

		m_fUpdateTime	= Time.time + 1.0f;
	}
	
	public void					Init()
	{
		// Without force, only the first call builds the tables; later calls return at once.
		ListUpRank();
	}

	/// <summary>
	/// Set by the first ListUpRank and blocks rebuilds unless bForce is true.
	/// </summary>
	bool		m_bListUpRank				= false;
	public static int SortByOrder( cPvpRank a, cPvpRank b )
	{
		// Returns b - a so List.Sort puts the highest power first.
		return (b.iPower - a.iPower );
	}

	public void					ListUpRank( bool bForce = false )
	{
		if( true == m_bListUpRank && false == bForce )
			return;
		m_bListUpRank							= true;

		// All three collections are cleared so a forced rebuild does not append to old data.
		m_lstPvpRank.Clear();
		m_lstCharPvpInfo.Clear();
		m_dicTournamentPvpRank.Clear();

		CCharacterControl	pCharControl						= (CCharacterControl)(CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_CHARACTER_CONTROL ));
		CAdvanceControl  pAdvanceControl	 					= (CAdvanceControl)(CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_ADVANCE_CONTROL ));
		CUserInfo			pUserInfo		= CSingleton<CClient>.Instance.pUser.pUserInfo;

		// 시작 전투력
		float						fPowerFirst					= 316;
		// 최고 전투력
		float						fPowerTop					= 23812.5f;
		// 최저 레벨
		short						sLevelFirst					= 13;
		// 최고 레벨
		short						sLevelTop					= 100;
		// 최저 등급
		byte						btMasteryTop				= 1;
		// 룡군특성 단계가 담겨있는 최대 병과
		byte						btMasterRankMax				= (byte)pAdvanceControl.GetRankCount();
		System.DateTime	dtServerTime	= CSingletonMono<CWebManager>.newInstance.GetServerTime();
		// The stamp has 14 digits; scaling by 0.000001 and truncating keeps the yyyyMMdd part, so
		// the seed, and with it the whole table, stays the same for a server day.
		long			lTimeSeed		= long.Parse( dtServerTime.ToString("yyyyMMddHHmmss") );
		int				iRanSeed		= CSingleton<CRandomTable>.Instance.GetRandomNumber( (int)(lTimeSeed*0.000001) );

		int							iCharPvpCount				= 5000;

		// 캐릭터 스탯정보 테이블
		for( int i = 0; i < iCharPvpCount; ++i )
		{
			cCharPvpInfo	pCharPvpInfo			= new cCharPvpInfo();
			pCharPvpInfo.iIndex				= i;
			// Attack grows by 23812.5/5000 = 4.7625 per row from 316: row 0 is 316, row 2500 is
			// 12222.25, and from about row 4934 the value is clamped to 23812.5.
			pCharPvpInfo.fAttack			= fPowerTop / (float)iCharPvpCount * (float)i + fPowerFirst;
			if( pCharPvpInfo.fAttack < fPowerFirst )
				pCharPvpInfo.fAttack		= fPowerFirst;
			if( pCharPvpInfo.fAttack > fPowerTop )
				pCharPvpInfo.fAttack		= fPowerTop;
			pCharPvpInfo.fDeffence			= pCharPvpInfo.fAttack * 0.73f;
			pCharPvpInfo.fHP				= pCharPvpInfo.fAttack * 2.77f;
			// Power is attack * (1 + 0.73*0.8 + 2.77*0.05) = attack * 1.7225 before
			// CDefine.ToRoundUp; row 0 gives 544.31.
			pCharPvpInfo.iPower				= (int)CDefine.ToRoundUp( pCharPvpInfo.fAttack + pCharPvpInfo.fDeffence * 0.8f + pCharPvpInfo.fHP * 0.05f );
			// (iPower - 545)/281 is integer division, so ToHalfAdjust receives a whole number:
			// power 1107 gives 13 + 2 = 15, then the level is clamped to 13..100.
			pCharPvpInfo.sLevel				= (short)CDefine.ToHalfAdjust( sLevelFirst + (pCharPvpInfo.iPower - 545) / 281 );
			if( pCharPvpInfo.sLevel	< sLevelFirst )
				pCharPvpInfo.sLevel		= sLevelFirst;
			if( pCharPvpInfo.sLevel	> sLevelTop )
				pCharPvpInfo.sLevel		= sLevelTop;
			// 레벨에 따라서 특성 수치를 다르게 적용한다.
			stMastery	pMastery	= pAdvanceControl.GetMasteryLimitLevel( pCharPvpInfo.sLevel );
			pCharPvpInfo.btMastery		= pMastery.btMastery;
			pCharPvpInfo.btMasterRank	= pMastery.btMasterRank;
			m_lstCharPvpInfo.Add( pCharPvpInfo );
		}

		int iPVPNameCount	= CSingleton<Table.CTableForbiddenNames>.Instance.GetPVPNameCount();
		int iPvpRankCount	= 5000;

		// Key k lists every active character whose btMinimunRank is at most k, so each list
		// contains the one before it and a grade-k slot draws only characters allowed at that
		// grade.
		Dictionary<byte,List<int>>		dicMinimunRankChar		= new Dictionary<byte, List<int>>();
		for( byte byMinimunRank=1; byMinimunRank<=pAdvanceControl.GetRankCount(); byMinimunRank++ )
		{
			dicMinimunRankChar.Add( byMinimunRank, new List<int>() );
		}
		for( int i=0; i<pCharControl.GetCharacterCount(); ++i )
		{
			stCharacterInfo	pCharInfo	= pCharControl.GetCharacterInfo( i );
			if( false == pCharInfo.bActive )
				continue;
			// 해당 최소 등급보다 큰 캐릭터만 넣는다.
			// 예: 1~17중 12등급 미만인 캐릭터에 12~17등급 캐릭터는 들어가지 못한다.
			foreach( byte byMinimunRank in dicMinimunRankChar.Keys )
			{
				if( pCharInfo.btMinimunRank <= byMinimunRank )
					dicMinimunRankChar[byMinimunRank].Add( pCharInfo.iIndex );
			}
		}

		cPvpRank		pPvpRank		= null;
		for( int i = 0; i < iPvpRankCount; ++i )
		{
			pPvpRank					= new cPvpRank();
			m_lstPvpRank.Add( pPvpRank );
			// Fake seqs start at iRanSeed + 100000 and are consecutive, so they are unique within
			// one build; names cycle through dicPVPName by the same offset and repeat when
			// iPVPNameCount is below 5000.
			pPvpRank.lUserSeq			= iRanSeed + 100000 + i;
			pPvpRank.strName			= CSingleton<Table.CTableForbiddenNames>.Instance.dicPVPName[(iRanSeed + i)%iPVPNameCount];

			// 전투력을 범위 내에서 체크하면서 캐릭터 임의 추출
			int				iSelPower		= m_lstCharPvpInfo.Count/iPvpRankCount*i;
			float			fStartPower		= fPowerFirst;
			if( iSelPower < m_lstCharPvpInfo.Count )
			{
				fStartPower				= m_lstCharPvpInfo[iSelPower].fAttack;
			}
			float			fStartGap		= fStartPower - fStartPower * 0.05f;
			float			fEndGap			= fStartPower + fStartPower * 0.05f;
			// 닉네임 상대 캐릭터 리스트
			List<cCharPvpInfo>	lstCharPower	= new List<cCharPvpInfo>();
			// Rows are in ascending attack order, so the scan skips rows below the window and
			// stops at the first row above it.
			for( int j = 0; j < m_lstCharPvpInfo.Count; j++ )
			{
				// start보다 작으면 통과
				if( m_lstCharPvpInfo[j].fAttack < fStartGap )
					continue;
				// end보다 크면 종료
				if( fEndGap < m_lstCharPvpInfo[j].fAttack )
					break;
				// 그게 아니면 넣어준다.
				lstCharPower.Add( m_lstCharPvpInfo[j] );
			}
			// 캐릭터 선택 아래에 룡군 병과 특성 세팅
			// 병과특성 기준을 병림(level/19+randomNum%2+1)으로 한다.
			byte			byCharGradeTotal	= 0;
			int				iCharPowerTotal		= 0;
			for( int j = 0; j < 5; j++ )
			{
				// One row is picked from the window, and the same row can be picked more than once
				// for one opponent.
				int				iTempCharPowerIndex	= lstCharPower[CSingleton<CRandomTable>.Instance.GetRandomNumber( iRanSeed+(i+j+1) )%lstCharPower.Count].iIndex;
				cCharPvpInfo	pCharPvpInfo		= GetCharPvpInfo( iTempCharPowerIndex );
				// 캐릭터의 등급
				byte			byCharGrade			= (byte)CDefine.ToHalfAdjust( (pCharPvpInfo.sLevel/19) + CSingleton<CRandomTable>.Instance.GetRandomNumber( iRanSeed+(i+j+1)+pCharPvpInfo.iIndex )%2 + 1 );
				if( byCharGrade < btMasteryTop )
					byCharGrade			= btMasteryTop;
				if( byCharGrade > btMasterRankMax )
					byCharGrade			= btMasterRankMax;
				// byCharGradeTotal reaches 5 only when all five slots rolled grade 1, so at most
				// four slots keep grade 1.
				if( byCharGrade == 1 )
					byCharGradeTotal	++;
				// 캐릭터 중 1등급이 5를 넘지 않을 때까지 처리
				if( byCharGradeTotal == 5 )
					byCharGrade	= 2;

				// The row index in the seed varies picks between slots; the remainder indexes the
				// grade's character list, which must be non-empty or the modulo throws.
				int				iRandomChar			= CSingleton<CRandomTable>.Instance.GetRandomNumber( iRanSeed+(i+j+1)+pCharPvpInfo.iIndex )%dicMinimunRankChar[byCharGrade].Count;
				int				iCurrentCharIndex	= dicMinimunRankChar[byCharGrade][iRandomChar];
				// 중복된 캐릭터가 선택되서는 안된다. 전에 선택될 캐릭터 중에 있는지 확인한다.
				while( pPvpRank.lstCharacter.Exists( (cPvpRank.cChar _pChar) =>
				                                            {
					return (_pChar.iCharacterIndex == iCurrentCharIndex);
				} )
				       ) {
					// 해당 카테고리의 다음 캐릭터 선정
					++iRandomChar;
					// On a duplicate, the pick steps to the next character; a grade-1 slot moves
					// to grade 2's larger list, and btGrade records the moved grade.
					if( byCharGrade < 2 )
					{
						byCharGrade	= 2;
					}
					// 다음 캐릭터 인텍스 선정
					iCurrentCharIndex	= dicMinimunRankChar[byCharGrade][iRandomChar%dicMinimunRankChar[byCharGrade].Count];
				}
				cPvpRank.cChar	pChar	= new cPvpRank.cChar();
				pChar.iIndex			= iTempCharPowerIndex;
				pChar.btGrade			= byCharGrade;
				pChar.iCharacterIndex	= iCurrentCharIndex;
				pPvpRank.lstCharacter.Add( pChar );
				iCharPowerTotal			+= pCharPvpInfo.iPower;
			}
			// Team power sums the synthetic stat-row powers, not real character stats.
			pPvpRank.iPower				= iCharPowerTotal;

			int		iTournamentIndex					= pAdvanceControl.GetTournamentPowerIndex( pPvpRank.iPower );
			// A result of 0 leaves the opponent out of every tournament bucket.
			if( iTournamentIndex != 0 )
			{
				if( false == m_dicTournamentPvpRank.ContainsKey(iTournamentIndex) )
					m_dicTournamentPvpRank.Add( iTournamentIndex, new List<cPvpRank>() );
				m_dicTournamentPvpRank[iTournamentIndex].Add( pPvpRank );
			}
		}
		m_lstPvpRank.Sort( SortByOrder );
		pPvpRank			= null;
		// After sorting highest power first, rank is position + 1, so rank 1 is the strongest.
		for( int i = 0; i < m_lstPvpRank.Count; ++i )
		{
			pPvpRank		= m_lstPvpRank[i];
			if( pPvpRank == null )
				continue;
			pPvpRank.iRank	= i+1;
		}
	}
	/// <summary>
	/// Builds a ten-opponent list around the player's team power and gives each opponent points
	/// derived from the player's PvP point.
	/// </summary>
	public List<cPvpRank>			GetPVPList()
	{
		// 현재 계정의 팀 파워를 구한다.
		bool		bSaveFile			= false;
		CUserInfo	pUserInfo			= CSingleton<CClient>.Instance.pUser.pUserInfo;
		int			iUserTeamPower		= pUserInfo.sPvpInfo.iCalcTeamPower;
		// Team power and point are cached in sPvpInfo; a zero cache is filled from current values
		// and saved to file once, so later calls reuse the same basis.
		if( 0 == iUserTeamPower )
		{
			iUserTeamPower			= pUserInfo.GetHightTeamPower();
			pUserInfo.sPvpInfo.iCalcTeamPower	= iUserTeamPower;
			bSaveFile				= true;
		}
		int			iPower				= pUserInfo.sPvpInfo.iCalcPoint;
		if( iPower == 0 )
		{
			iPower					= pUserInfo.sPvpInfo.iPoint;
			pUserInfo.sPvpInfo.iCalcPoint		= iPower;
			bSaveFile				= true;
		}
		if( bSaveFile == true )
			CSingleton<CFileControl>.Instance.SaveFile( false, false );
	
		// iPower here is the cached PvP point: with point 3000, iUpLevel is 5000 and iDownLevel
		// 2500, and iDownLevel never drops below 1000.
		int			iUpLevel			= iPower + 2000;
		int			iDownLevel			= iPower - 500;
		if( iDownLevel < 1000 )
			iDownLevel = 1000;

		// The start index is the first opponent weaker than the player; if none is weaker, it
		// defaults to seven places from the bottom.
		int				iPVPRankIndex		= m_lstPvpRank.Count - 7;
		cPvpRank		pPvpRank			= null;
		for( int i = 0; i < m_lstPvpRank.Count; ++i )
		{
			pPvpRank	= m_lstPvpRank[i];
			if( pPvpRank == null )
				continue;
			if( pPvpRank.iPower < iUserTeamPower )
			{
				iPVPRankIndex		= i;
				break;
			}
		}

		System.DateTime	dtServerTime	= CSingletonMono<CWebManager>.newInstance.GetServerTime();
		long			lTimeSeed		= long.Parse( dtServerTime.ToString("yyyyMMddHHmmss") );
		int				iRanSeed		= CSingleton<CRandomTable>.Instance.GetRandomNumber( (int)(lTimeSeed*0.000001) );

		int				iListCount			= 10;
		List<cPvpRank>	lstTempPvpRank		= new List<cPvpRank>();
		for( int i = 0; i < iListCount; i++ )
		{
			// Offsets i-4 run from -4 to +5 around the start index, and the double modulo wraps
			// negatives: with start 0, i=0 gives 4996.
			int			iPvpRankPlus	= ((iPVPRankIndex+(i-4))%m_lstPvpRank.Count + m_lstPvpRank.Count)%m_lstPvpRank.Count;
			// Jitter is 0..99 for 5000 entries (2% of the count); iRefreshCount*10 in the seed
			// gives a different list after each refresh.
			int			iRandomSeed	= CSingleton<CRandomTable>.Instance.GetRandomNumber( iRanSeed+(i+1)+pUserInfo.sPvpInfo.iRefreshCount*10 )%(int)(m_lstPvpRank.Count*0.02);
			// The jitter is subtracted when that stays at or above zero and either adding would
			// pass the end or i is odd; otherwise it is added, so odd slots lean stronger and even
			// slots weaker.
			if( 0<=iPvpRankPlus-iRandomSeed && ( m_lstPvpRank.Count<=iPvpRankPlus+iRandomSeed || (i%2)==1 ) )
			{
				iPvpRankPlus			-= iRandomSeed;
			}
			else
			{
				iPvpRankPlus			+= iRandomSeed;
			}
			pPvpRank							= m_lstPvpRank[iPvpRankPlus];
			// 리스트에 중복되는게 있는지 조정한다!
			int										iPlusPvpRankPlus	= 0;
			// On a repeated seq or name, retries start from offset i-6 and move by 10, 20, 30…
			// with the same subtract/add rule until the opponent is new.
			while( true == lstTempPvpRank.Exists((cPvpRank value) =>
				                                    {
						return ( pPvpRank.lUserSeq == value.lUserSeq || pPvpRank.strName == value.strName);
				}) )
			{
				iPlusPvpRankPlus			+= 10;
				iPvpRankPlus				= (iPVPRankIndex+(i-6))%m_lstPvpRank.Count;
				if( 0<=iPvpRankPlus-iPlusPvpRankPlus && ( m_lstPvpRank.Count<=iPvpRankPlus+iPlusPvpRankPlus || (i%2)==1 ) )
				{
					iPvpRankPlus		-= iPlusPvpRankPlus;
				}
				else
				{
					iPvpRankPlus		+= iPlusPvpRankPlus;
				}
				pPvpRank						= m_lstPvpRank[iPvpRankPlus];
			}
			lstTempPvpRank.Add( pPvpRank );
		}
		// A second sort puts the strongest first before points are assigned.
		lstTempPvpRank.Sort( SortByOrder );

		for( int i = 0; i < lstTempPvpRank.Count; ++i )
		{
			pPvpRank = lstTempPvpRank[i];
		// Slot i gets iDownLevel + iUpLevel/10*(9-i) plus a random 0..iUpLevel/10-1: with point
		// 3000 the first gets 7000..7499 and the last 2500..2999.
		int				iPvpPlus	= iUpLevel/iListCount*(iListCount-(i+1));
		int				iPvpPoint	= iDownLevel + iPvpPlus;
		int				iPvpRandom	= CSingleton<CRandomTable>.Instance.GetRandomNumber( iRanSeed+(i+1)*(pUserInfo.sPvpInfo.iRefreshCount*10) )%(iUpLevel/iListCount);
		iPvpPoint				+= iPvpRandom;
		// iPoint is written on the shared cPvpRank objects, so the value also shows in lstPvpRank
		// and in GetPvpRank results.
		pPvpRank.iPoint			= iPvpPoint;
		}
		return lstTempPvpRank;
	}
	/// <summary>
	/// Draws six distinct opponents from tournament bucket iIndex.
	/// </summary>
	public List<cPvpRank>			GetTournamentList( int iIndex )
	{
		CUserInfo				pUserInfo					= CSingleton<CClient>.Instance.pUser.pUserInfo;
		List<cPvpRank>			lstPVPList					= new List<cPvpRank>();
		System.DateTime	dtServerTime	= CSingletonMono<CWebManager>.newInstance.GetServerTime();
		long			lTimeSeed		= long.Parse( dtServerTime.ToString("yyyyMMddHHmmss") );
		int				iRanSeed		= CSingleton<CRandomTable>.Instance.GetRandomNumber( (int)(lTimeSeed*0.000001) );

		// The indexer throws if ListUpRank put nobody in bucket iIndex, and the bucket needs at
		// least six entries so Count-i below is never zero.
		List<cPvpRank>			lstDataRank	= m_dicTournamentPvpRank[iIndex];

		int		iListTotal		= 6;
		for( int i = 0; i < iListTotal; i++ )
		{
			int		iTempGetValue	= i;
			// Slot i starts at index i and moves by a random offset below Count-i with the same
			// subtract/add rule as GetPVPList; iTournamentLeagueDown*10 in the seed changes the
			// draw after each league drop.
			int		iTempIndex		= CSingleton<CRandomTable>.Instance.GetRandomNumber( iRanSeed+(i+1)+pUserInfo.sPvpInfo.iTournamentLeagueDown*10 )%(lstDataRank.Count-i);
			if( 0<=iTempGetValue-iTempIndex && ( lstDataRank.Count<=iTempGetValue+iTempIndex || (i%2)==1 ) )
			{
				iTempGetValue			-= iTempIndex;
			}
			else
			{
				iTempGetValue			+= iTempIndex;
			}
			cPvpRank	pPvpRank	= lstDataRank[iTempGetValue];
			int		iPlusPvpRankPlus	= 0;
			// 중복체크
			while( true == lstPVPList.Exists((cPvpRank value) =>
			                                 {
				return ( pPvpRank.lUserSeq == value.lUserSeq || pPvpRank.strName == value.strName);
			}) )
			{
				// Each retry moves the current index by a growing step of 1, 2, 3… modulo Count-i,
				// so shifts add up from the previous attempt.
				iPlusPvpRankPlus	++;
				iTempIndex			= iPlusPvpRankPlus;
				iTempIndex			%= lstDataRank.Count-i;
				if( 0<=iTempGetValue-iTempIndex && ( lstDataRank.Count<=iTempGetValue+iTempIndex || (i%2)==1 ) )
				{
					iTempGetValue			-= iTempIndex;
				}
				else
				{
					iTempGetValue			+= iTempIndex;
				}
				pPvpRank	= lstDataRank[iTempGetValue];
			}

			lstPVPList.Add( pPvpRank );
		}

		// After a refresh, only the slot at iTournamentWinCount (the next match) is redrawn with a
		// shifted seed, when the bracket holds an opponent not yet listed. iTournamentWinCount must be below 6.
		if( 0 < pUserInfo.sPvpInfo.iTournamentRefreshCount && true == lstDataRank.Exists((cPvpRank data) =>
		                                 {
			return false == lstPVPList.Exists((cPvpRank value) =>
			                                 {
				return ( data.lUserSeq == value.lUserSeq || data.strName == value.strName);
			});
		}) )
		{
			// 이전 대회의 정보와 다르게 하기 위해 리프레시 횟수 * 10 만큼 시드에 더해준다.
			int		iTempAddSeed		= pUserInfo.sPvpInfo.iTournamentRefreshCount * 10;
			int		iTempIndex			= pUserInfo.sPvpInfo.iTournamentWinCount;
			int		iTempGetValue		= iTempIndex;
			int		iRandomSeed2		= CSingleton<CRandomTable>.Instance.GetRandomNumber( iRanSeed+(iTempIndex+1)+pUserInfo.sPvpInfo.iTournamentLeagueDown*10+iTempAddSeed )%(lstDataRank.Count-iTempIndex);
			if( 0<=iTempGetValue-iRandomSeed2 && ( lstDataRank.Count<=iTempGetValue+iRandomSeed2 || (iTempIndex%2)==1 ) )
			{
				iTempGetValue			-= iRandomSeed2;
			}
			else
			{
				iTempGetValue			+= iRandomSeed2;
			}
			cPvpRank	pPvpRank	= lstDataRank[iTempGetValue];
			int		iPlusPvpRankPlus	= 0;
			// 중복체크
			while( true == lstPVPList.Exists((cPvpRank value) =>
			                                 {
				return ( pPvpRank.lUserSeq == value.lUserSeq || pPvpRank.strName == value.strName);
			}) )
			{
				iPlusPvpRankPlus	++;
				iRandomSeed2		= iPlusPvpRankPlus;
				iRandomSeed2		%= lstDataRank.Count-iTempIndex;
				if( 0<=iTempGetValue-iRandomSeed2 && ( lstDataRank.Count<=iTempGetValue+iRandomSeed2 || (iTempIndex%2)==1 ) )
				{
					iTempGetValue			-= iRandomSeed2;
				}
				else
				{
					iTempGetValue			+= iRandomSeed2;
				}
				pPvpRank	= lstDataRank[iTempGetValue];
			}
			// RemoveAt followed by Insert at the same index keeps six entries and leaves the other
			// slots in place.
			lstPVPList.RemoveAt( pUserInfo.sPvpInfo.iTournamentWinCount );
			lstPVPList.Insert( pUserInfo.sPvpInfo.iTournamentWinCount, pPvpRank );
		}
		return lstPVPList;
	}
	void OnEnable() {}
	void OnDisable() {}
	
	public bool		GetMatchEnemy ( long lUserSeq )
	{
		// Linear check of whether lUserSeq is among the recent enemies.
		for( int i = 0; i < m_lstMatchEnemy.Count; i++ )
		{
			if( m_lstMatchEnemy[i] == lUserSeq )
			{
				return true;
			}
		}
		return false;
	}
	public void		AddMatchEnemy ( long lUserSeq )
	{
		bool		bCheck	= false;
		for( int i = 0; i < m_lstMatchEnemy.Count; i++ )
		{
			if( m_lstMatchEnemy[i] == lUserSeq )
			{
				bCheck	= true;
				break;
			}
		}
		if( bCheck == false )
		{
			m_lstMatchEnemy.Add( lUserSeq );
			// Keeps at most 10 distinct seqs: a new eleventh drops the oldest at index 0, and a
			// seq already present is not moved.
			if( m_lstMatchEnemy.Count > 10 )
			{
				m_lstMatchEnemy.RemoveAt( 0 );
			}
		}
	}

	public cPvpRank			GetPvpRank( long lUserSeq )
	{
		cPvpRank			pPvpRank	= null;
		// Linear search of the whole table by seq; returns null when the seq is absent or before
		// ListUpRank has run.
		for( int i = 0; i < m_lstPvpRank.Count; ++i )
		{
			pPvpRank = m_lstPvpRank[i];
			if( pPvpRank == null )
				continue;
			if( pPvpRank.lUserSeq == lUserSeq )
				return pPvpRank;
		}
		return null;
	}
	public cCharPvpInfo		GetCharPvpInfo( int iIndex )
	{
		// Row index equals position, so direct indexing works; indexes at or above the count
		// return null.
		if( iIndex < m_lstCharPvpInfo.Count )
			return m_lstCharPvpInfo[iIndex];
		return null;
	}
}
