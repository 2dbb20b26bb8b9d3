using UnityEngine;

/// <summary>
/// Overloads follow the other delay triggers: the second takes an extra delay after the sound name.
/// </summary>
public class CTriggerDelayExpectArrivalPlaySound : CTrigger
{
	public CTriggerDelayExpectArrivalPlaySound(float fStartTime, float fDurationTime, int iIndex, string strSoundName) : base(fStartTime, fDurationTime, iIndex) { }

	public CTriggerDelayExpectArrivalPlaySound(float fStartTime, float fDurationTime, int iIndex, string strSoundName, float fDelay) : base(fStartTime, fDurationTime, iIndex) { }

	/// <summary>
	/// 매 프레임 갱신에서 시작시에 1번 호출
	/// </summary>
	public override void Start()
	{
	}

	/// <summary>
	/// 트리거 파괴시 한번 호출
	/// </summary>
	public override void OnDestroy()
	{
	}

	/// <summary>
	/// 매 프레임 갱신되며 OnUpdate는 다른 함수들보다 먼저 실행되어진다.
	/// </summary>
	public override void Update()
	{
	}
}
