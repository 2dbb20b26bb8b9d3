/*
 * Each frame moves this object to follow the unit given to SetParentUnit: above the unit's visual,
 * at a named bip socket, or onto the visual's local position. Nothing moves until a non-null unit
 * is set.
 */
using UnityEngine;

public class CStunStartPosition : MonoBehaviour
{

	private CUnit m_pUnit;

	private Transform pTransform;

	private bool m_bCalposY = true;

	private string m_strBip = string.Empty;

	// Use this for initialization
	void Start ()
	{
		pTransform = transform;
	}
	
	// Update is called once per frame
	public void Update ()
	{
		if (m_pUnit != null) 
		{
			if (m_bCalposY)
			{
				if (string.IsNullOrEmpty(m_strBip))
				{	
					Vector3 pos = Vector3.zero;
					// For a unit of height 3 the offset is (0, 4, -1), above and behind the
					// visual.
					pos.y = m_pUnit.GetHeight ()+1;
					pos.z = -m_pUnit.GetHeight () / 3.0f;
					pTransform.localPosition = m_pUnit.pVisual.pTransform.position + pos;
				}
				else
				{
					// If the socket name is not in dicBipSocket, the position is left unchanged
					// for this frame.
					if (m_pUnit.pVisual.dicBipSocket.ContainsKey( m_strBip ) == true )
					{
						Vector3 pos = Vector3.zero;
						pos.y = (m_pUnit.GetHeight () / 2.0f) ;
						pTransform.localPosition = m_pUnit.pVisual.dicBipSocket[m_strBip].position + pos;					
					}

				}
			}
			else 
			{
				pTransform.localPosition = m_pUnit.pVisual.pTransform.localPosition;
			}
		}
	}


	public void SetParentUnit(CUnit pUnit, string strBip, bool bCalpos = true)
	{
		m_pUnit = pUnit;
		m_strBip = strBip;
		m_bCalposY = bCalpos;
	}

}
