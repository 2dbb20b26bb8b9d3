#region USING

using System;
using System.Collections.Generic;
using UnityEngine;

using Random = System.Random;

#endregion

#region ENUM

/// <summary>
/// max is 5, the count of the message kinds above it, so it can size per-kind arrays; new kinds go
/// above it.
/// </summary>
public enum E_SYS_MESSAGE
{
    dropitem,
    notification,
    questitem,
    getItem,
    centerItem,
    max,
}

public interface IReuseCellData
{
    int Index { get; set; }
}

/// <summary>
/// Values combine as bits: HasSymbolAndMatch (3) is HasSymbol (1) OR HasMatch (2), so each part can
/// be tested with a mask.
/// </summary>
internal enum MatchState
{
    HasSymbol = 1,
    HasMatch = 2,
    HasSymbolAndMatch = 3,    
}
public enum eTutorialEvent
{
    /// <summary>
    /// none is 0, the value a zeroed field holds, so an unset event reads as none.
    /// </summary>
    none,               //기본값

    //--튜토리얼 연출 관련 이벤트--
    explain_main,       //메인
    explain_start,      //사냥터
    explain_move,       //이동
    explain_attack,     //공격
    explain_evade,      //회피
    explain_skill,      //스킬
    explain_shop,       //상점

    talk,               //진행 대사 변경
}
#endregion

#region CLASSES
/// <summary>
/// 이벤트의 특별한 판매정보
/// CEventManager.GetEventData 에 최초 가져가는 param으로 쓰이기 때문에 기존 타입을 임의로 변경, 삽입 하면 안됨
/// </summary>
public enum e_EventSpecial
{
    /// <summary>
    /// Members are numbered implicitly, and the noneN placeholders hold the places of the entries
    /// after them: mapnormalreward is 17, buyrubyevent 21 and logincountreward 22. Removing or
    /// inserting any member shifts every later value.
    /// </summary>
    none,               //일반 판매
    buylifecount,       //라이프 회수 구매        총횟수 중에 구입
    buygoldcount,       //골드 회수 구매          총횟수 중에 구입
    adlifeplus,         //라이프 보상 횟수 증가   총횟수 중에 증가   부스터 카드 기간 적용
    adgoldplus,         //골드 보상 횟수 증가     총횟수 중에 증가   부스터 카드 기간 적용
    mapclearcount,      //맵 클리어 보상          최대횟수 중에 지급
    shopsale,           //상점 일정시간 할인      x일간 할인 (0시 기준) 상점 갱신 시간으로 적용 x일 뒤 0 시간
    itemswap,           //아이템 장시간 교환      x일간 교환 (0시 기준) 상점 갱신 시간으로 적용 x일 뒤 0 시간
    adrubyplus,         //루비 보상 횟수 증가     총횟수 중에 증가   부스터 카드 기간 적용
    buycashitem,        //캐시아이템 일정 시간 판매  x일간 할인 (0시 기준) x일 뒤 0 시간
    /// <summary>
    /// Placeholder. Keep it so that mappluscount stays 11.
    /// </summary>
    none4,
    mappluscount,       //맵보너스 클리어 보상
    none5,
    none6,
    none7,
    none8,
    none9,
    mapnormalreward,    //노멀 루비 보상 추가
    maphardreward,      //하드 루비 보상 추가
    /// <summary>
    /// Placeholder. Keep it, with none11, so that buyrubyevent stays 21.
    /// </summary>
    none10,
    none11,
    buyrubyevent,       //루비 구매 이벤트        x일간 이벤트 (0시 기준) x일 뒤 0 시간
    logincountreward,   //출제 횟수만큼 접속 시 보상 마주 출력
}
/// <summary>
/// 이벤트 판매정보의 이벤트 타입
/// </summary>
    public enum e_EventType
    {
        /// <summary>
        /// none is 0, so a zeroed event type shows no badge.
        /// </summary>
        none,               //좌상단에 안보여도 됨
        sale,               //sale 스프라이트 이미지 인놈
        popular,            //hot 스프라이트 이미지 인놈
        newitem,            //new 스프라이트 이미지 인놈
        hidden,             //쇼핑 창 특정 갯수 이하로 보일때 나오는 은폐템
    }
    /// <summary>
    /// 공격 판정을 가지고 있는 AttackCollider에서 한번 Hit한 대상에게 다시 쓸 경우 사용자(Invoker) 입장에서의 공격 분류 
    /// </summary>
    public enum e_InvokeType
    {
        none,
        meleeAttack,    //근거리 공격
        rangeAttack,    //원거리 공격
        activeSkill,    //스킬 공격
        assailant,      //피격 시 반격

    }

public enum e_PriceType
{
    /// <summary>
    /// gold is 0, so the price type of a zeroed stShopTab reads as gold.
    /// </summary>
    gold,
    cash,
    honer,
    winner,
    challenge,
}

/// <summary>
/// 팀 구분
/// </summary>
public enum e_TeamType
{
    pvp,
    pvpBuffer,
    pve,
    challenge,
    gold,
    exp,
    illusion,
    boss,
    mirror,
    time,
    day_of_week,
    tournament,
    tournamentBuffer,
}

public struct stCommentInfo
{
    public enum e_Type
    {
        login,
        loginWeek,
        min3,
        min5,
        min10,
        friend,
        mission,
        mail,
        present,
        rotation,
        touch,
        ingame,
        skill,
        boss,
        /// <summary>
        /// max is 14, the count of the comment kinds above it. Add new kinds above it.
        /// </summary>
        max
    }

    public int iIndex;
    public string strPrefab;
    public float fWidth;
    public float fHeight;
    public byte btLine;
    public float fTime;
    public e_Type eType;
    public string strComment;
    public int iCodeComment;
    public string strComment2;
    public int iCodeComment2;
    public string strComment3;
    public int iCodeComment3;
}

public struct stDailyLogin
{
    public byte btGroup;
    public byte btDaily;
    public int iItemIndex;
    public int iItemCount;
}

public struct stEquipGold
{
    public CItem.e_ItemPart ePart; //파츠 종류
    /// <summary>
    /// Copying this struct copies the list reference, so the copies share one price list. A default
    /// value holds null here.
    /// </summary>
    public List<ANTI_INT> lstGold; //각 강화단계 별 가격
}

public struct stFirstBuyEvent
{
    public int iIndex;
    public int iCodeName;
    public int iRubyCount;
    public List<CItem> lstReward;
}

/// <summary>
/// 가챠 페이지에서 보여지는 아이템
/// </summary>
public struct stGachaItem
{
    public int iType;           //보여질 아이템 타입
    public int iItemIndex;      //보여질 아이템 인덱스

    public int iItemCount;      //수량

    public int iPercent;        //확률
    public int iPercentSum;     //합계 확률
}

public struct stGroupMonster
{
    public int iIndex; //번호   
    public string strGroup; //그룹명
    public string strName; //설명

    public string strDetail; //추가설명
    public int iMonsterIndex; //몬스터
    /// <summary>
    /// This is a byte, so 0–255. An int over 255 cast without checking wraps; for example, 300
    /// becomes 44.
    /// </summary>
    public byte btCount; //등장 수
    public float fDistance; //중심에서부터 떨어지는 거리
    public float fRotation; //중심을 기준으로 회전.
    public string strFX; //FX
    public Vector3 v3Position;
}

/// <summary>
/// 스킬 사용시(또는 힛트 시) 평타 카운트에 의한 추가 HIT 정보
/// </summary>
public struct stHittedSkill
{
    public enum e_HittedSkill
    {
        skill,
        critical,
        normal,
        /// <summary>
        /// max is 3, the count of the hit kinds above it.
        /// </summary>
        max
    }
    public int iAttackUseSkill;
    public int iAttackCount;
    public float fAttackPercent;
}

/// <summary>
/// 아이지넷 쿠폰
/// </summary>
public struct stIgaworksCoupon
{
    public int iIndex;

    public string strName;
    public int iNameCode;
    public List<int> lstItem;
    public List<int> lstCount;

}

/// <summary>
/// 무한의 탑의 보상
/// </summary>
public struct stInfinityReward
{
    public int iRound;          //라운드 수

    public int iItemIndex;      //보상 아이템 인덱스. 0일 시 아이템 없음
    public byte btItemType;     //아이템 종류 1-소비템 2-비소비템(장비) 3-스킬
    public int iItemValue;      //아이템에 따른 수량(또는 품질)

    public bool bRand;
    public int iRandIndexStart;
    public int iRandIndexEnd;
    public int iRandValueStart;
    public int iRandValueEnd;
}

public struct stMasteryState
{
    public int iAttack;
    public int iDeffence;
    public int iHp;

    public int iCalcAttack;
    public int iCalcDeffence;
    public int iCalcHp;
}

/// <summary>
/// Assignment copies the list references, so copies share lstExplosionMissile, lstExplosionTime and
/// lstSpecialValue, which are null in default(stMissileInfo). Each enum field defaults to its 0
/// member: straight, player, possible, none, NORMAL, NONE.
/// </summary>
public struct stMissileInfo
{
    public enum e_Type
    {
        straight,
        trajectory,
        bezier,
        bezierTrajectory,
        cluster,                    // 클러스터
        spriral,                    // 나선
        arrowShower,                // 화살비
        boomerang,                  // 부메랑
        guided,                     // 유도
        follow,                     // 추격
        turnguided,                 // 유도 회전.
        straight_down,              // 직선 하강.
        laser,                      // 레이저
    }

    public enum e_Direction
    {
        player,
        front,
        target,
        selfPosition,
        targetPosition
    }

    public enum e_Destroy
    {
        possible,
        impossible,
        impossibleImmuneWall,
        immuneMissile
    }

    public enum e_KeepType
    {
        none,
        keep2x,
        ground
    }

    public enum BOOMERANGTYPE
    {
        LEFT,
        RIGHT,
    }

    //미사일 PattenData에서 미사일 종류
    public enum MISSILEVELTYPE
    {
        NORMAL, //기본
        ADD,    //1000대 weapon
        SUB,    //1200대 weapon
        ADD2,   //1300대 weapon
        SUB2,   //1500대 weapon
    }

    public enum e_damageType
    {
        NONE,           // 없음
        POISON,         // Poison
        DOT             // Dot
    }

    //특수 미사일 타입
    public enum e_SpecialType
    {
        /// <summary>
        /// Numbering starts at 1, so a zeroed eSpecialType matches no member. That marks a missile
        /// with no special type.
        /// </summary>
        forceField=1,
        summonWave,
    }

    //특수 미사일 발동시점
    public enum e_SpecialInvoke
    {
        /// <summary>
        /// This is explicitly 0, so a zeroed eSpecialInvoke reads as this member even when
        /// eSpecialType is unset. Read it only together with eSpecialType.
        /// </summary>
        foceField_continueToExplosion=0,   //매 타격 시 마다 포스필드 생성
        foceField_start,                    //포스필드 시작시 600여개의 필드 생성
        summonWave_parabolicGround,         //소환 탄환 - 지점에 도착 후 소환 웨이브 발동
        summonWave_parabolicHit,            //소환 탄환 - 적 도착 후 소환 웨이브 발동
        summonWave_parabolicGroundAndHit,   //소환 탄환 - 적(지점) 도착 후 소환 웨이브 발동
    }

    public int iIndex;
    public e_Direction eDirection;
    public e_Type eType;
    public e_Destroy eDestroy;
    public e_KeepType eKeepType;
    public float fGroundPosition;   //직선, 궤적 미사일의 최종 Y좌표
    public bool bGuid;

    public MISSILEVELTYPE eMissileLevelType;
    public string strName;
    public string strModelFile;
    public float fModelSize;
    public string strTextureFile;

    /// <summary>
    /// This is a byte, so the count is limited to 0–255.
    /// </summary>
    public byte btCount;
    public float fDiffDelayTime;
    public float fDistance;
    public Vector3 v3Interval;
    public Vector3 v3Target;
    public float fAttackFactor;
    public float fHitRange;
    public float fRandPos;
    public float fSpeedS;          //처음  속도
    public float fSpeedMS;         //나중 속도
    public float fHitTime;
    public float fWarningTime;
    public float fWarningScale;
    public float fDegree;     // 내부 구현에 사용하는 값.
    public float fOffSet;
    public Vector3 v3AddRotation;     // 로테이션 추가 값.

    public string strExplosionFile;
    public float fExplosionScale;
    public string strLaunchSound;
    public string strExplosionSound;
    public string strStartBipPosition;

    public float fFirstDelayTime;
    public float fEndDelayTime;

    public Vector3 v3StartPosition;
    public bool bBound;            //바운드 유무
    public float fShadowScale;     //그림자 스케일

    public List<int> lstExplosionMissile; //Projectile 주로 무기 쓰는놈!
    public List<float> lstExplosionTime; //Projectile 주로 무기 쓰는놈의 터지는 시간.

    public e_damageType eDamageType;
    public bool bDirectAttack;

    public e_SpecialType eSpecialType;      //특수속성 타입
    public e_SpecialInvoke eSpecialInvoke;  //발동 시점 (각 미사일 종류에 따라 현재 두번의 특수미사일 발동시점이 있음)
    public float fSpecialInterval;          //발동 텀
    public List<float> lstSpecialValue;     //특수타입에 따라 다양하게 쓰이는 값 파라메터
    public string strSpecialEffect;         //특수속성 이펙트

    public string strColor;	//HPBar 색상
}

public struct stMonsterImage
{
    public int iIndex;
    public List<string> lstMonsterBoss;
    public List<string> lstMonsterNormal;
}

public struct stPvpReward
{
    public int iIndex;
    public int iRankStart;
    public int iRankEnd;
    public int iRankPer;
    public int iItemIndex;
    public byte btItemType;
    public int iItemCount;
}

public struct stRank
{
    public byte btGrade;    //계급
    public int iPartCount;  //파츠 갯수
    public int iMinimumCount;//아이템 최소 개수.
    public int iMaterial;   //소모재료
    public int iMaterialCount;//재료 갯수
    public int iGold;

    public int iAttackPer;
    public int iDeffencePer;
    public int iHpPer;

    public int iAttackPlus;
    public int iDeffencePlus;
    public int iHpPlus;

    public int iAttackPerPart;
    public int iDeffencePerPart;
    public int iHpPerPart;

    public int iAttackPlusPart;
    public int iDeffencePlusPart;
    public int iHpPlusPart;

    public int iPartCountPart;
    public int iMaterialCountPart;
}

public struct stRotationComment
{
    public float fStartTime;
    public int iIndex;
    public int iCommentSlot;
    public Vector3 v3Pos;
}

public struct stShopTab
{
    public int iItemIndex;      //판매할 아이템 인덱스
    public int iItemCount;      //수량

    public byte btSlot;         //곧 사라질 슬롯구분, 컨텐츠로 이동예정 ( 1.감옥 2.도박 3.올픽 )
    public int iPrice;
    public e_PriceType ePriceType;
}
/// <summary>
/// Tables::tSkillGradeVLD / 스킬북 테이블
/// 등급 별 배울 수 있는 스킬이 정의된 테이블
/// </summary>
public struct stSkillGrade
{
    public int iIndex;          //인덱스
    public string strName;      //Grade명
    public int iCount;          //획득가능한 스킬 갯수. 
    public int iPrice;          //가격   
    public byte btGrade;        //등급   1-스킬북 2-롱다리스킬북
    public int iItem;           //소모재료 엠블렘

    public List<int> lstSkill;  //획득 가능한 스킬 리스트
}

public struct stSkin
{
    public int iIndex;              //스킨 인덱스
    public int iCharacterIndex;     //캐릭터 인덱스
    public string strModel;         //모델 prefab
    public int iShopSkin;           //상점에 올라간 스킨인가
    public int iNameCode;           //이름 코드
    public int iBuyCode;            //구매하기 버튼에서 보여줄 코드
    public byte btSkinSell;         //0 일반 판매 용 1이상 이벤트 구매용
}

public struct stSoundTable
{
    public int iIndex;
    public Dictionary<string, string> dicMotion;
}

public struct stTalk
{
    public int iIndex;
    public string strName;
    public string strText;
    public int iNameCode;
    public int iTextCode;
    /// <summary>
    /// Both fields are null in a default row, so a zeroed row keeps the existing background.
    /// </summary>
    public string strBGAtlas;   //배경 대체 아틀라스(null이면 기존 파일 사용)
    public string strBGSprite;  //배경 대체 스프라이트(null이면 기존 파일 사용)
}

//['전체', '자신']
public struct stTeamBuff
{
    public enum e_SetBuff
    {
        /// <summary>
        /// none is 0, so a zeroed buff row targets no one.
        /// </summary>
        none,       // 처리 안함.
        all,        // 배치된 캐릭터
        self        // 착용한 캐릭터
    }

    public enum e_TypeBuff
    {
        /// <summary>
        /// none is 0, so a default buff type needs no handling.
        /// </summary>
        none,//처리 할 필요 없음
        hpup, //hp up
        normalattackup, //normalAttack Up
		skillattackup,  //skillAttack Up
		defenceup,  //방어력 Up
		defencedown,  //방어력 Down
		goldup, //goldUp
		boxrubyup, //루비 상자 보상 루비
		goblingoldup,//고블린 골드up
		activecool,  //Active Cool.
		supercool, //Super Cool.
		expup,  //경험치up
		luckup,  //아이템 드랍 wup
		skillbloodhp,  //스킬타격 체력 회복.
		criticalup,  //크리티컬 추가
		avoidup,  //회피 추가.
    }

    public int iIndex;
    public e_SetBuff eSetType;      //대상
    public e_TypeBuff eBuffType;    //능력
    public float fValue;            //수치
    public int iCodeName;           //텍스트 코드
    public int iCodeBuff;           //텍스트 값
    public List<int> lstCharacter;  //대상 캐릭터
}
public struct stTutorial
{
    public enum e_Type
    {
        none,       //보상 없음, 모험의 파도로 이동
        stage,      //모험 특정 스테이지 클리어 시 ( 스테이지가 풀리면 가능 )
        hunter_rank,  //헌터 랭크 ( 퀘스트 테이블, 클리어와 상관없이 조건 만족하면 보상 지급 )
        char_level, //캐릭터 강화 6/225 (체력, 공격력, 방어력 )
        char_count, //캐릭터 해금 (색인파츠 다시그리기)
        /// <summary>
        /// max is 5, the count of the ordered kinds. etc is set to 9 after it, so a loop up to max
        /// skips etc, and 6–8 are unused.
        /// </summary>
        max,

        //잠금 없는 퀘스트 row index
        etc = 9,
    }

    public int iIndex;
    public e_Type eType;                        //종류      
    public int iOrder;                          //순서      (ex) 1스테이지 보상 2번 팔기 3승리 4스킬 5워드름 후에 1스 (마스터도 랭크 1)
    public int iOrderCon;                       //순서      (ex) 보상 종류별 퀘스트 순서(marking 21에서 사용)
    public string strScene;                        //씬       (ex) Shop, Lobby, Synthesis,Stage
    public int iOpenStage;                      //팝업 시 팝업 내용의 아카이브 스테이지(연출을 위한 스테이지)
    public int iCondition;                      //조건      (ex) 스테이지 인덱스, 팔아라 갯수, 승리 숫자, 아이템 시너지에 넣어라. 1성 아이템 1개 넣어라.

    public int iAction;                         //내용      (ex) 골드, 루비 지급(루비 과금 시스템으로 바뀜에 따라 삭제 예정) 구매 스킬 인덱스가 들어갈 예정(종류 별 다를 듯)

    public string strPrefab;                       //연출 프리펩
    public eTutorialEvent eEvent;               //이벤트 함수

    public string strRoot;                      //루트
    public string strProcessButton;             //현 단계 버튼 ( 연출 버튼 ) - -현 프로세스 종류가 따로 있기에 필요 없음
    public string strLinkButton;                //루트 버튼 ( 따라가야 하는 길 버튼 )

    public int iTalkStart;                      //튜토리얼 담당 Talk 인덱스 시작
    public int iTalkEnd;                        //튜토리얼 담당 Talk 인덱스 끝


    public int iPopupCode1;
    public int iPopupCode2;
    public int iPopupCode3;

}

/// <summary>
/// Copying shares lstRegenPoint and lstMonsterIndex, which are null in a default value.
/// </summary>
public struct stWaveInfo
{
    public enum e_RandomPlace
    {
        locked,
        random,
        random_place
    }

    public enum e_RemoveMonster
    {
        keep,
        remove,
        dieAll
    }

    public int iIndex;
    public e_RandomPlace eRandomPlace;
    public List<string> lstRegenPoint;

    public List<int> lstMonsterIndex;
    /// <summary>
    /// This is a byte, so 0–255 monsters per wave.
    /// </summary>
    public byte btMonsterCount;

    public float fFirstDelay;
    public float fRegenDelay;

    public e_RemoveMonster eRemoveMonster;

    /// <summary>
    /// This is a ushort, so 0–65535. A larger value wraps when cast without checking.
    /// </summary>
    public ushort usWaveCount;

    public byte btSpin;

    public float fAttack;
    public float fDeffence;
    public float fHP;
}

#endregion
