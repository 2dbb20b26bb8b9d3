/*
 * Each frame, scans the item manager's drop list and pulls loot to this unit. A free drop is
 * claimed at random (one chance in five per frame, certain after five failed tries) and given a
 * pickup time, spaced 0.1 s apart for each drop that already has one. Once that time passes, the
 * drop slides toward the unit and is collected when within 0.1 of it, or one second after its
 * time. Drops that are inactive, already triggered, moving or claimed by another unit are skipped.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//=================================================================
public class CPlayerSkill_AutoGetItem : CPlayerSkill
{
	/// <summary>
	/// Fetched in Start; while it is null, Update does nothing.
	/// </summary>
	CItemManager				pItemManager			= null;
	
	//-------------------------------------------------------------
	public override void Start()
	{
		pItemManager			= (CItemManager)Manager(EManagerID.MI_ITEM_MANAGER);
	}

	//-------------------------------------------------------------
	public override void OnDestroy()
	{
		CommonOnDestroy();
	}

	//-------------------------------------------------------------
	public override void Update()
	{
		if(pItemManager == null)
		{
			return;
		}

		List<CDropItem>			lstDrop					= pItemManager.GetDropItem();
		if(lstDrop.Count == 0)
		{
			return;
		}

		for(int i = 0; i < lstDrop.Count; i++)
		{
			if(lstDrop[i].bActive == false)
			{
				continue;
			}
			if(lstDrop[i].bTriggerEnter == true)
			{
				continue;
			}

			if(lstDrop[i].bMoveObject == true)
			{
				continue;
			}

			// Only an unclaimed drop with no pickup time enters the draw. Random.Range(0, 5)
			// returns 0 to 4, so each try wins one time in five, and iRandCount counts the tries.
			// Once it reaches 5 the claim is certain, so a drop waits at most six calls.
			if(lstDrop[i].fTimeDelay == 0.0f && lstDrop[i].iUserIndex == 0)
			{
				bool	bPlayerGet								= false;
				if(lstDrop[i].iRandCount < 5 && UnityEngine.Random.Range(0, 5) == 0)
				{
					bPlayerGet = true;
				}
				if(lstDrop[i].iRandCount >= 5)
				{
					bPlayerGet	= true;
				}
				lstDrop[i].iRandCount									+= 1;
				if(bPlayerGet == false)
				{
					continue;
				}

				// Counts eligible drops that already have a pickup time so pickups are spaced out.
				// With three such drops, this one gets Time.time + 0.3. The drop itself still has
				// fTimeDelay 0 here, so it is not counted.
				int		iDelayValue								= 0;
				for(int j = 0; j < lstDrop.Count; j++)
				{
					if(lstDrop[j].bActive == false)
					{
						continue;
					}
					if(lstDrop[j].bTriggerEnter == true)
					{
						continue;
					}
					if(lstDrop[j].bMoveObject == true)
					{
						continue;
					}

					if(lstDrop[j].fTimeDelay != 0.0f)
					{
						iDelayValue										+= 1;
					}
				}

				lstDrop[i].iUserIndex									= m_pUnit.iIndex;
				lstDrop[i].fTimeDelay									= Time.time + 0.1f * iDelayValue;
			}

			if(lstDrop[i].iUserIndex == m_pUnit.iIndex)
			{
				float		fDistance									= CDefine.GetDistance2D(m_pUnit.pMove.vPosition, lstDrop[i].pVisual.pTransform.position);
				// Before its time the drop stays put, but it is still collected if already within
				// 0.1. After that time it slerps a deltaTime * 5 fraction toward the unit each
				// frame. One second past its time the distance is forced to 0, so pickup happens
				// even if it never arrives.
				if(lstDrop[i].fTimeDelay != 0.0f && lstDrop[i].fTimeDelay < Time.time)
				{
					Vector3	v3CurPosition								= Vector3.Slerp(lstDrop[i].pVisual.pTransform.position, m_pUnit.pVisual.pTransform.position, Time.deltaTime * 5.0f);
					lstDrop[i].pVisual.pTransform.position				= v3CurPosition;

					if(1.0f < Time.time - lstDrop[i].fTimeDelay)
					{
						fDistance											= 0.0f;
					}
				}

				if(fDistance < 0.1f)
				{
					lstDrop[i].GetTriggerItem(m_pUnit);
				}
			}
		}
	}

	//-------------------------------------------------------------
	public override bool Shoot(Ray ray)
	{
		return false;
	}

	//-------------------------------------------------------------
	public override void DamageAfterProcess()
	{
	}

	//-------------------------------------------------------------
	public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0.0f)
	{
	}
}
