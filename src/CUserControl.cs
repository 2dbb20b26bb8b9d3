/*
 * Keeps a registry of CUser objects keyed by user sequence number, with every access guarded by a
 * lock on the dictionary. SetUser, by sequence or by string ID, looks a user up and caches it in
 * m_pUser; most other members call it first and then read or change m_pUser, so that cache is
 * shared state, and removals reset it. C# locks are reentrant, so SetUser taking the lock again
 * inside a caller that already holds it does not block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class CUserControl : CControl
{
	/// <summary>
	/// Last user found by SetUser; a matching sequence or ID is returned without a dictionary
	/// lookup.
	/// </summary>
	private CUser		m_pUser;
	private Int64		m_lUserCount	= 0L;
	private Dictionary< Int64, CUser > m_dicUser = new Dictionary<long, CUser>();

	
	public CUserControl( CControl.EControlID eControlID, float fUpdateTime ) : base( eControlID, fUpdateTime )
	{
		
	}
	
	public override void OnDestroy()
	{
		ClearUser();

		// After this, every member that locks m_dicUser throws, so this must be the last call.
		lock( m_dicUser )
		{
			m_dicUser = null;
		}
	}

	private void ClearUser()
	{
		lock( m_dicUser )
		{
			// Keys are copied first because removing from a Dictionary while enumerating its keys
			// throws InvalidOperationException; the other removal methods follow the same pattern.
			List<Int64> lstID = new List<Int64>();

			foreach( Int64 id in m_dicUser.Keys )
			{
				lstID.Add( id );
			}
			
			for( Int32 i = 0; i < lstID.Count; ++ i )
			{
				m_dicUser[lstID[i]] = null;
				m_dicUser.Remove( lstID[i] );
			}

			m_dicUser.Clear();
			m_pUser = null;
		}
	}

	
	public override void Init()
	{
	}
	
	public override IEnumerator LoadFromFile()
	{
		if( GetLoadFromFileComplete() == true )
		{
			yield break;
		}


		TryLoadFromFile();
		
		
		
		LoadFromFileComplete();
	}
	
	
	public override void Update()
	{
		
	}


	public void RemoveUserExceptMe( long lUserSeq )
	{
		lock( m_dicUser )
		{
			List<Int64> lstID = new List<Int64>();
			
			foreach( Int64 id in m_dicUser.Keys )
			{
				if( id != lUserSeq )
				{
					lstID.Add( id );
				}
			}
			
			for( Int32 i = 0; i < lstID.Count; ++ i )
			{
				// Only this removal calls OnDestroy on each user. If lUserSeq is absent, every
				// user is removed.
				m_dicUser[lstID[i]].OnDestroy();
				m_dicUser[lstID[i]] = null;
				m_dicUser.Remove( lstID[i] );
			}

			lstID.Clear();
			lstID = null;

			m_pUser = null;
		}
	}

	public void EditUserSeq( Int64 lOldUserSeq, Int64 lNewUserSeq )
	{
		lock( m_dicUser )
		{
			if( SetUser( lOldUserSeq ) == false )
			{
				return;
			}

			// Rekeys the cached user and updates its lUserSeq to match; an existing entry at
			// lNewUserSeq is overwritten.
			m_dicUser.Remove( lOldUserSeq );
			m_pUser.lUserSeq	= lNewUserSeq;
			m_dicUser[lNewUserSeq] = m_pUser;
		}
	}
	
	public Int64 AddUser( CUser pUser )
	{
		lock( m_dicUser )
		{
			if( m_dicUser.ContainsKey( pUser.lUserSeq ) == false )
			{
				m_dicUser.Add( pUser.lUserSeq, pUser );
				
				return pUser.lUserSeq;
			}
		}
		
		// 0 signals a duplicate sequence; CreateUserSeq never hands out 0, since its first call
		// returns 1.
		return 0;
	}

	public CUser GetUser( Int64 lUserSeq )
	{
		lock( m_dicUser )
		{
			if( SetUser( lUserSeq ) == false )
			{
				return null;
			}
			
			return m_pUser;
		}
	}
	
	public bool SetUser( Int64 lUserSeq )
	{
		lock( m_dicUser )
		{
			if( m_pUser != null && m_pUser.lUserSeq == lUserSeq )
			{
				return true;
			}
			
			// Cleared before the lookup so that a miss leaves no stale user cached.
			m_pUser = null;
			
			if( m_dicUser.ContainsKey( lUserSeq ) == true )
			{
				m_pUser = m_dicUser[lUserSeq];
				
				return true;
			}
		}
		
		return false;
	}
	
	public CUser GetUser( string strID )
	{
		lock( m_dicUser )
		{
			if( SetUser( strID ) == false )
			{
				return null;
			}
			
			return m_pUser;
		}
	}
	
	public bool SetUser( string strID )
	{
		lock( m_dicUser )
		{
			if( m_pUser != null && m_pUser.strID == strID )
			{
				return true;
			}
			
			m_pUser = null;
			
			// Linear scan in key order, where the first user whose strID matches wins.
			foreach( Int64 id in m_dicUser.Keys )
			{
				if( m_dicUser.ContainsKey( id ) == true &&
					m_dicUser[id].strID == strID )
				{
					m_pUser = m_dicUser[id];
					
					return true;
				}
			}
		}
		
		return false;
	}

	public void RemoveAllillusion()
	{
		lock( m_dicUser )
		{
			List<Int64> lstID = new List<Int64>();
			
			foreach( Int64 id in m_dicUser.Keys )
			{
				// Illusion and division users are dropped without OnDestroy.
				if( m_dicUser[id].eFriendType == CUser.e_FriendType.illusion ||
				    m_dicUser[id].eFriendType == CUser.e_FriendType.division )
				{
					lstID.Add( id );
				}
			}
			
			for( Int32 i = 0; i < lstID.Count; ++ i )
			{
				m_dicUser[lstID[i]] = null;
				m_dicUser.Remove( lstID[i] );
			}

			m_pUser = null;
		}
	}
	
	public bool RemoveUser( Int64 lUserSeq )
	{
		// Existence is checked before the lock is taken, and the removal happens under it.
		if( SetUser( lUserSeq ) == false )
		{
			return false;
		}
		
		lock( m_dicUser )
		{
			m_pUser = null;
			m_dicUser.Remove( lUserSeq );
		}
		
		return true;
	}

	public void RemoveUserDisconnect()
	{
		lock( m_dicUser )
		{
			List<Int64> lstID = new List<Int64>();

			foreach( Int64 id in m_dicUser.Keys )
			{
				m_pUser = m_dicUser[id];

				// Only entries whose value is null are removed; m_pUser is reset afterward.
				if( m_pUser == null )
				{
					lstID.Add( id );

					continue;
				}
			}

			for( Int32 i = 0; i < lstID.Count; ++ i )
			{
				m_dicUser.Remove( lstID[i] );
			}
			
			lstID.Clear();
			m_pUser = null;
		}
	}
	
	/// <summary>
	/// Atomic, but it never checks the dictionary for a sequence number already in use.
	/// </summary>
	public Int64 CreateUserSeq()
	{
		return System.Threading.Interlocked.Increment( ref m_lUserCount );
	}
	
	public Int32 UserCount()
	{
		lock( m_dicUser )
		{
			return m_dicUser.Count;
		}
	}

	/// <summary>
	/// Lists users of friend type list, leaving out lUserSeq. The scan runs under the lock.
	/// </summary>
	public List< Int64 > GetFriendSeq( Int64 lUserSeq )
	{
		List< Int64 > lstFriend = new List<Int64>();

		// The lock covers the whole if statement, including the scan.
		lock( m_dicUser )
		if( SetUser( lUserSeq ) == true )
		{
			foreach( Int64 id in m_dicUser.Keys )
			{
				if( m_dicUser[id].eFriendType != CUser.e_FriendType.list )
				{
					continue;
				}

				// m_pUser is the requester here, so the requester is left out of the list.
				if( id == m_pUser.lUserSeq )
				{
					continue;
				}

				lstFriend.Add( id );
			}
		}

		return lstFriend;
	}

	public CUser.e_FriendType GetFriendType( Int64 lUserSeq )
	{
		lock( m_dicUser )
		{
			if( SetUser( lUserSeq ) == false )
			{
				return CUser.e_FriendType.none;
			}
			
			return m_pUser.eFriendType;
		}
	}
	
	public void SetFriendType( Int64 lUserSeq, CUser.e_FriendType eFriendType )
	{
		lock( m_dicUser )
		{
			if( SetUser( lUserSeq ) == false )
			{
				return;
			}
			
			m_pUser.eFriendType = eFriendType;
		}
	}


	/// <summary>
	/// Reads and replacements bypass the lock, and assigning a new dictionary changes the object
	/// that every other member locks on.
	/// </summary>
	public Dictionary<long, CUser> dicUser
	{
		get
		{
			return m_dicUser;
		}
		set
		{
			m_dicUser = value;
		}
	}
}
