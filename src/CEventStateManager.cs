using UnityEngine;
using System.Collections;

/// <summary>
/// 전투 이벤트 상태 전환. CState 에 예약된 다음 상태를 변경 시간이 지나면 현재 상태로 바꾸고,
/// 지연 예약(ChangeEventStateDelay)은 그 시간이 되면 다음 상태로 올린다.
/// 목록의 마지막 매니저라서 한 프레임의 다른 매니저 처리가 끝난 뒤에 바뀐다.
/// </summary>
public class CEventStateManager : CManager
{
    public CEventStateManager(EManagerID eManagerID, float fUpdateTime) : base(eManagerID, fUpdateTime)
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
        yield return null;

        CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);
        pGameMain.AddManagerLoadComplete();
    }

    public override void Update()
    {
        CState pState = CSingleton<CState>.Instance;

        // 지연 예약된 상태 : 시간이 되면 다음 상태로 예약하고 지연 예약을 지운다.
        if (pState.DelayEventState != CState.E_EVENT_STATES.ESTATE_INIT && pState.DelayEventState != CState.E_EVENT_STATES.ESTATE_NONE &&
            pState.fEventStateDelayTime <= Time.time)
        {
            pState.ChangeEventState(pState.DelayEventState);
            pState.AddEventStateChangeTime(0f, true);
            pState.DelayEventState = CState.E_EVENT_STATES.ESTATE_INIT;
        }

        if (pState.EventState == pState.NextEventState)
            return;

        // 변경 시간과 연출 시간이 모두 지나야 바뀐다.
        if (Time.time < pState.fEventStateChangeTime || Time.time < pState.fEventStateDramaTime)
            return;

        pState.EventState = pState.NextEventState;
        pState.fEventStateEnterTime = Time.time;
    }
}
