/*
 * Chat connection built on the library's server client: it sends login, logout, keep-alive,
 * channel and message packets through its connection and sorts the packets it receives.
 * ProcessPacket queues every packet whose SUP is CS_C, under a lock, so that another thread can
 * take them one at a time with GetPostProcessPacket. A CS_C keep-alive is also answered at once
 * with a C_CS keep-alive, and the time it arrived is recorded. The login request is sent from
 * OnInitCryptCallBack, so it goes out once the base client signals that crypt setup is done.
 */
using NetworkLibrary;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ChatServer
{
	class CChatClient : NetworkLibrary.Server.Client
	{
		// Ω﫨ƒ° ∏±Ã
		public float m_fKeepRecvTime;

		// packet
		private Queue<NetworkLibrary.Packet.PKS_PACKET>	m_queuePostProcessPacket		= new Queue<NetworkLibrary.Packet.PKS_PACKET>();
		private List<NetworkLibrary.Packet.PKS_PACKET>	m_lstPacket						= new List<NetworkLibrary.Packet.PKS_PACKET>();


		/// <summary>
		/// Passes packet type, address, port and name straight to the base client; nothing else is
		/// set up, so the post-process queue starts empty.
		/// </summary>
		public CChatClient(NetworkLibrary.Packet packetType, string strIP, int iPort, string strName) : 
				base(packetType, strIP, iPort, strName)
		{
		}

		//**********************************************************************
		public override void OnDisconnected()
		{
		}

		//**********************************************************************
		public override void ProcessPacket(NetworkLibrary.Packet.PKS_PACKET packet)
		{
			// A null packet is ignored and never queued.
			if (packet == null)
				return;

			// Header values are cast to the chat enums without a range check; an unknown value
			// just matches no case, and the packet is dropped.
			CChatPacket.SUP	sup	= (CChatPacket.SUP)packet.GetSUP();
			CChatPacket.SUB	sub	= (CChatPacket.SUB)packet.GetSUB();

			// Only CS_C is handled; packets with SUP C_CS or any other value are neither queued
			// nor answered.
			switch (sup)
			{
			case CChatPacket.SUP.CS_C:
				// Queued before the SUB switch, so every CS_C packet, keep-alive included, reaches
				// the reader of GetPostProcessPacket; the switch only adds immediate handling.
				AddPostProcessPacket(packet);

				switch (sub)
				{
				case CChatPacket.SUB.CS_C_KEEP_ALIVE:
					{
						// The reply goes out first; then m_fKeepRecvTime takes whatever CClock's
						// ProcessTime returns, so it always holds the time of the latest
						// keep-alive.
						SendC_CS_KEEP_ALIVE();
						m_fKeepRecvTime	= CSingleton<CClock>.Instance.ProcessTime();
					}
					break;
				}
				break;
			}
		}

		//**********************************************************************
		public override void OnInitCryptCallBack()
		{
			// Login is tied to this callback rather than to the constructor, so it is sent only
			// after the base client reports crypt setup.
			SendC_CS_REQ_LOGIN();
		}

		//**********************************************************************
		private void AddPostProcessPacket(NetworkLibrary.Packet.PKS_PACKET packet)
		{
			// Locks the queue object itself, the same lock GetPostProcessPacket takes, so enqueue
			// and dequeue on different threads cannot interleave.
			lock (m_queuePostProcessPacket)
			{
				m_queuePostProcessPacket.Enqueue(packet);
			}
		}

		//**********************************************************************
		public NetworkLibrary.Packet.PKS_PACKET GetPostProcessPacket()
		{
			lock (m_queuePostProcessPacket)
			{
				try
				{
					// An empty queue falls through to return null, so a drain loop can stop at the
					// first null.
					if (m_queuePostProcessPacket.Count > 0)
					{
						return m_queuePostProcessPacket.Dequeue();
					}
				}
				catch (Exception e)
				{
					// Any exception from Dequeue is logged and swallowed, and the caller gets null
					// as if the queue were empty.
					NetworkLibrary.Log.PrintError("GetPostProcessPacket() Error: " + e.Message);
				}
			}

			return null;
		}

		//**********************************************************************
		public Queue<NetworkLibrary.Packet.PKS_PACKET> queuePostProcessPacket
		{
			get
			{
				// Reads and writes through this property do not take the lock used by
				// AddPostProcessPacket and GetPostProcessPacket, and the setter replaces the
				// object those methods lock on.
				return m_queuePostProcessPacket;
			}
			set
			{
				m_queuePostProcessPacket	= value;
			}
		}

		//**********************************************************************
		public void SendPacket(NetworkLibrary.Packet.PKS_PACKET packet)
		{
			// With no connection the packet is dropped silently, and every Send method here goes
			// through this check.
			if (m_connection == null)
				return;

			m_connection.SendPacket(packet, true);
		}

		//**********************************************************************
		// ¡¢º” ø‰√ª
		//**********************************************************************
		public void SendC_CS_REQ_LOGIN()
		{
			// Looks up the language control through the client singleton and casts it to
			// CLanguageControl, whose language string fills the last field.
			CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

			CChatPacket.C_CS_REQ_LOGIN packet = new CChatPacket.C_CS_REQ_LOGIN();

			// Assignment order here does not matter; the wire order is fixed by the fields array
			// in the C_CS_REQ_LOGIN constructor. Platform is Unity's RuntimePlatform value
			// narrowed to a byte.
			packet.btGameType.n			= 2;
			packet.btPlatform.n			= (byte)(int)UnityEngine.Application.platform;
			packet.btStoreType.n		= (byte)(int)CDefine.STORETYPE;
			packet.strClientVersion.str	= ResourceSwitcher.GetCurrentVersionCode().ToString();
			packet.strID.str			= CSingleton<CGlobalUI>.Instance.m_strDeviceID;
			packet.strName.str  		= CSingleton<CClient>.Instance.pUser.pUserInfo.strName;
			packet.strLanguageCode.str	= pLanguageControl.GetLanguageString();
			SendPacket(packet);
		}

		//**********************************************************************
		// Logout
		//**********************************************************************
		public void SendC_CS_LOGOUT()
		{
			// The logout packet has no fields, so only its header is sent.
			CChatPacket.C_CS_LOGOUT packet = new CChatPacket.C_CS_LOGOUT();
			SendPacket(packet);
		}

		//**********************************************************************
		// Keep Alive Packet
		//**********************************************************************
		public void SendC_CS_KEEP_ALIVE()
		{
			// ProcessPacket calls this as the answer to each incoming CS_C keep-alive.
			CChatPacket.C_CS_KEEP_ALIVE packet = new CChatPacket.C_CS_KEEP_ALIVE();
			SendPacket(packet);
		}

		//**********************************************************************
		// √§∆√√§≥Œ ∏ÆΩ∫∆Æ ø‰√ª
		//**********************************************************************
		public void SendC_CS_CHAT_CHANNEL_LIST()
		{
			// The reply, a CS_C_CHAT_CHANNEL_LIST, ends up in the post-process queue like every
			// CS_C packet.
			CChatPacket.C_CS_CHAT_CHANNEL_LIST packet = new CChatPacket.C_CS_CHAT_CHANNEL_LIST();
			SendPacket(packet);
		}

		//**********************************************************************
		// √§∆√÷§Œ¿‘¿Â
		//**********************************************************************
		public void SendC_CS_CHAT_CHANNEL_ENTER(int iIndex)
		{
			CChatPacket.C_CS_CHAT_CHANNEL_ENTER packet = new CChatPacket.C_CS_CHAT_CHANNEL_ENTER();
			// The index is sent exactly as passed; no range check is made here.
			packet.iIndex.n	= iIndex;
			SendPacket(packet);
		}

		//**********************************************************************
		// √§∆√∏ﬁΩ√¡ˆ ø‰√ª
		//**********************************************************************
		public void SendC_CS_CHAT_MESSAGE(string strMessage)
		{
			CChatPacket.C_CS_CHAT_MESSAGE packet = new CChatPacket.C_CS_CHAT_MESSAGE();
			// The message text is sent unchanged, with no length or emptiness check.
			packet.strMessage.str	= strMessage;
			SendPacket(packet);
		}
	}
}
