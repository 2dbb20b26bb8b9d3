/*
 * Holds one gameplay scene's round, sort order, name and pending asynchronous load.
 */
using UnityEngine;

public class CGamePlayScene
{
	public bool bFirst;
	public int iRound;
	public int iSort;
	public string strName;
	public AsyncOperation pAsyncOperation;
}
