/*
 * A zero-duration trigger that, on start, fetches the map manager and asks it to advance to the
 * round number given at construction.
 */
using UnityEngine;
	
public class CTriggerNextRound : CTrigger
{
  public CTriggerNextRound( float fStartTime, int iNextRound )
    : base( fStartTime, 0.0f )
  {
    m_iNextRound = iNextRound;
  }

  public override void Start()
  {
    CMapManager mapManager = (CMapManager)Manager( CManager.EManagerID.MI_MAP_MANAGER );
    mapManager.NextRound( m_iNextRound );
  }

  public override void OnDestroy()
  {
  }

  public override void Update()
  {
  }

  private int m_iNextRound;
}
