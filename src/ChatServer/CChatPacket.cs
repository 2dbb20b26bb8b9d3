/*
 * Chat protocol on top of NetworkLibrary.Packet. Two enums give each packet's SUP and SUB codes,
 * nested PKS_PACKET classes declare each message's fields, and two PrimitiveType composites
 * describe entries that are nested inside list or message packets. Each packet constructor passes
 * SUP, SUB and a field count to the base class, then fills the fields array in wire order.
 * GetLastObject maps a received SUP/SUB pair to a new empty instance of the matching class, or
 * null for a pair it does not know.
 */
using System;
using NetworkLibrary;
using NetworkLibrary.PacketType;

namespace ChatServer
{
public class CChatPacket : NetworkLibrary.Packet
{
	/// <summary>
	/// Cast to a byte in every packet constructor and switched on in GetLastObject; these two
	/// values are the only ones it handles.
	/// </summary>
	public enum SUP
	{							// SUP
		// from Client
		C_CS					= 0x00,
		// from Server	(Server)
		CS_C					= 0x01,
	}

	/// <summary>
	/// Cast to ushort in the constructors. Request and reply codes come in pairs, with each C_CS
	/// code followed by its CS_C reply, e.g. 109 and 110. NONE and MAX belong to no packet class.
	/// </summary>
	public enum SUB
	{							// SUP	SUB
		NONE					= 0,

		C_CS_REQ_LOGIN			= 101,	//		C=>CS	(OK)	Ω√¿€	ø‰√ª
		CS_C_RES_LOGIN			= 102,	//		CS=>C	(OK)	Ω√¿€ ¿¿¥‰

		C_CS_LOGOUT				= 103,	//		C=>CS	(OK)	∑Œ±◊æ∆øÙ ≈Î∫∏		// ¡¢º”€Ë¡¶
		CS_C_LOGOUT				= 104,	//		CS=>C	(OK)	∑Œ±◊æ∆øÙ ≈Î∫∏		// ¡¢º”€Ë¡¶

		C_CS_CHAT_CHANNEL_LIST	= 105,	//		C=>CS	(OK)	√§∆√√§≥Œ ∏ÆΩ∫∆Æ ø‰√ª
		CS_C_CHAT_CHANNEL_LIST	= 106,	//		CS=>C	(OK)	√§∆√√§≥Œ ∏ÆΩ∫∆Æ ¿¿¥‰

		C_CS_CHAT_CHANNEL_ENTER	= 107,	//		C=>CS	(OK)	√§∆√√§≥Œ ¿‘¿Â ø‰√ª
		CS_C_CHAT_CHANNEL_ENTER	= 108,	//		CS=>C	(OK)	√§∆√√§≥Œ ¿‘¿Â ¿¿¥‰

		C_CS_CHAT_MESSAGE		= 109,	//		C=>CS	(OK)	√§∆√ ¡¯«‡¡¡ ø‰√ª
		CS_C_CHAT_MESSAGE		= 110,	//		CS=>C	(OK)	√§∆√ ¡¯«‡ ≈Î∫∏

		/// <summary>
		/// The keep-alive pair sits apart from the chat codes, at 1001 and 1002.
		/// </summary>
		C_CS_KEEP_ALIVE			= 1001,	//		C=>CS	(OK)	ƒøΩ∫≈Õ∏ ¡¯«‡¡°∞À
		CS_C_KEEP_ALIVE			= 1002,	//		CS=>C	(OK)	ƒøΩ∫≈Õ∏ ¡¯«‡¡°∞À

		/// <summary>
		/// One above the highest code in use.
		/// </summary>
		MAX						= 1003,
	}


	//**********************************************
	// √§∆√∏ﬁΩ√¡ˆ
	//**********************************************
	public class PackChatMessage : PrimitiveType
	{
		// ∏ﬁΩ√¡ˆ≈∏¿‘
		public PByte			btType		= new PByte();

		// ≥ªøÎ		
		public PString			strName		= new PString();
		public PString			strMessage	= new PString();

		public PackChatMessage() : base() {}

		/// <summary>
		/// Writes type, name and message in this order, each call advancing pointer past what it
		/// wrote; ToType, GetSize and Assign must keep the same fields, or reading goes out of
		/// step.
		/// </summary>
		public override void ToBytes(byte[] buff, ref int pointer)
		{
			btType.ToBytes(buff, ref pointer);

			strName.ToBytes(buff, ref pointer);
			strMessage.ToBytes(buff, ref pointer);
		}

		/// <summary>
		/// Reads back in exactly the order ToBytes wrote, moving pointer past each field.
		/// </summary>
		public override void ToType(byte[] buff, ref int pointer)
		{
			btType.ToType(buff, ref pointer);

			strName.ToType(buff, ref pointer);
			strMessage.ToType(buff, ref pointer);
		}

		/// <summary>
		/// The size is the sum of the three field sizes, a byte plus the two encoded strings, and
		/// is used alongside ToBytes.
		/// </summary>
		public override int GetSize()
		{
			int nSize	= 0;
			nSize += btType.GetSize();

			nSize += strName.GetSize();
			nSize += strMessage.GetSize();
			return nSize;
		}

		/// <summary>
		/// value must be a PackChatMessage; each field is copied with its own Assign.
		/// </summary>
		public override void Assign(PrimitiveType value)
		{
			PackChatMessage	a	= value as PackChatMessage;

			btType.Assign(a.btType);

			strName.Assign(a.strName);
			strMessage.Assign(a.strMessage);
		}
	};

	//**********************************************
	// √§∆√√§≥Œ
	//**********************************************
	public class PackChatChannel : PrimitiveType
	{
		// ∏ﬁΩ√¡ˆ≈∏¿‘
		public PInteger			iIndex		= new PInteger();

		// ≥ªøÎ		
		public PString			strCode		= new PString();
		public PString			strName		= new PString();
		public PInteger			iUserCount	= new PInteger();

		public PackChatChannel() : base() {}

		/// <summary>
		/// Wire order is index, code, name, then user count, and the other three methods repeat it.
		/// </summary>
		public override void ToBytes(byte[] buff, ref int pointer)
		{
			iIndex.ToBytes(buff, ref pointer);

			strCode.ToBytes(buff, ref pointer);
			strName.ToBytes(buff, ref pointer);
			iUserCount.ToBytes(buff, ref pointer);
		}

		/// <summary>
		/// Reads the four fields in the same order ToBytes writes them.
		/// </summary>
		public override void ToType(byte[] buff, ref int pointer)
		{
			iIndex.ToType(buff, ref pointer);

			strCode.ToType(buff, ref pointer);
			strName.ToType(buff, ref pointer);
			iUserCount.ToType(buff, ref pointer);
		}

		/// <summary>
		/// Sum of the two integer sizes and the two encoded string sizes.
		/// </summary>
		public override int GetSize()
		{
			int nSize	= 0;
			nSize += iIndex.GetSize();

			nSize += strCode.GetSize();
			nSize += strName.GetSize();
			nSize += iUserCount.GetSize();
			return nSize;
		}

		/// <summary>
		/// value must be a PackChatChannel; the four fields are copied one by one.
		/// </summary>
		public override void Assign(PrimitiveType value)
		{
			PackChatChannel	a	= value as PackChatChannel;

			iIndex.Assign(a.iIndex);

			strCode.Assign(a.strCode);
			strName.Assign(a.strName);
			iUserCount.Assign(a.iUserCount);
		}
	};


	//*********************************
	//		Constructor
	//*********************************
	public CChatPacket() {}

	//*********************************
	//*********************************
	private object GetPacketCltToSvr(SUB sub)
	{
		// Any SUB without a C_CS class here, including CS_C codes, gives null.
		switch (sub)
		{
		case SUB.C_CS_REQ_LOGIN:			return new C_CS_REQ_LOGIN();
		case SUB.C_CS_LOGOUT:				return new C_CS_LOGOUT();
		case SUB.C_CS_CHAT_CHANNEL_LIST:	return new C_CS_CHAT_CHANNEL_LIST();
		case SUB.C_CS_CHAT_CHANNEL_ENTER:	return new C_CS_CHAT_CHANNEL_ENTER();
		case SUB.C_CS_CHAT_MESSAGE:			return new C_CS_CHAT_MESSAGE();

		case SUB.C_CS_KEEP_ALIVE:			return new C_CS_KEEP_ALIVE();
		}
		return null;
	}

	/// <summary>
	/// Any SUB without a CS_C class here, including C_CS codes, gives null.
	/// </summary>
	private object GetPacketSvrToClt(SUB sub)
	{
		switch (sub)
		{
		case SUB.CS_C_RES_LOGIN:			return new CS_C_RES_LOGIN();
		case SUB.CS_C_LOGOUT:				return new CS_C_LOGOUT();
		case SUB.CS_C_CHAT_CHANNEL_LIST:	return new CS_C_CHAT_CHANNEL_LIST();
		case SUB.CS_C_CHAT_CHANNEL_ENTER:	return new CS_C_CHAT_CHANNEL_ENTER();
		case SUB.CS_C_CHAT_MESSAGE:			return new CS_C_CHAT_MESSAGE();

		case SUB.CS_C_KEEP_ALIVE:			return new CS_C_KEEP_ALIVE();
		}
		return null;
	}

	//*********************************************
	//*********************************************
	override public object GetLastObject(int supi, int subi)
	{
		// The ints are cast with no range check; an unknown SUP leaves obj null, and a known SUP
		// with an unknown SUB gets null from the helper.
		SUP sup = (SUP)supi;
		SUB sub = (SUB)subi;

		object obj = null;

		switch (sup)
		{
		case SUP.C_CS:	obj = GetPacketCltToSvr(sub);	break;
		case SUP.CS_C:	obj = GetPacketSvrToClt(sub);	break;
		}
		return obj;
	}

	//**********************************************
	// Client to Server
	//**********************************************
	// 101.	Ω√¿€	ø‰√ª	(OK)
	public class C_CS_REQ_LOGIN		: NetworkLibrary.Packet.PKS_PACKET
	{	// 0-101-7
		public PByte	btGameType			= new PByte();		// ∞‘¿”≈∏¿‘.
		public PByte	btPlatform			= new PByte();		// platform
		public PByte	btStoreType			= new PByte();		// Store Type
		public PString	strClientVersion	= new PString();	// client version
		public PString	strID				= new PString();	// ID//MACID or DEVICEID // 2ΩÂ»π ∞√¿∫ID∏¶ πﬁæ∆æﬂ«œπ«∑Œ GameType πÆ¿⁄ø≠¿« Prefix∏¶ ∫Ÿ¿Ã¥¬ ∫Œ∫–¿Ã ∆˜«‘µ ƒ⁄µÂ¿‘¥œ¥Ÿ.(¿ßƒ° E: android F: facebook g : google i : apple)
		public PString	strName				= new PString();	// naver id
		public PString	strLanguageCode		= new PString();	// (∏︿)			LanguageCode

		/// <summary>
		/// Base arguments (0, 101, 7) are what the header comment 0-101-7 records; the count 7 must
		/// match the seven slots filled below, and slot order is wire order.
		/// </summary>
		public C_CS_REQ_LOGIN() : base((byte)SUP.C_CS, (ushort)SUB.C_CS_REQ_LOGIN, 7)
		{
			int nField = 0;
			fields[nField++]	= btGameType;
			fields[nField++]	= btPlatform;
			fields[nField++]	= btStoreType;
			fields[nField++]	= strClientVersion;
			fields[nField++]	= strID;
			fields[nField++]	= strName;
			fields[nField++]	= strLanguageCode;
		}
	};

	// 102.	Ω√¿€ ¿¿¥‰	(OK)
	public class CS_C_RES_LOGIN		: NetworkLibrary.Packet.PKS_PACKET
	{	// 1-102-4
		public PLong		lUserSeq			= new PLong();
		public PBool		bServerCheck		= new PBool();		// FALSE∏È ¡¢º”¡¶«—
		public PBool		bBlock				= new PBool();		// ∫Ì∑œ ¿Ø¿˙ø©∫Œ
		public PString		strBlock			= new PString();		// ∫Ì∑œ ªÁ¿Ø

		/// <summary>
		/// Arguments (1, 102, 4) match the four slots filled below, from user sequence through to
		/// the block string.
		/// </summary>
		public CS_C_RES_LOGIN() : base((byte)SUP.CS_C, (ushort)SUB.CS_C_RES_LOGIN, 4)
		{
			int nField = 0;
			fields[nField++]	= lUserSeq;
			fields[nField++]	= bServerCheck;
			fields[nField++]	= bBlock;
			fields[nField++]	= strBlock;
		}
	};

	// 103.	∑Œ±◊æ∆øÙ ≈Î∫∏		// ¡¢º”€Ë¡¶
	public class C_CS_LOGOUT			: NetworkLibrary.Packet.PKS_PACKET
	{	// 0-103-0
		/// <summary>
		/// A count of 0 means the packet is only its header.
		/// </summary>
		public C_CS_LOGOUT() : base((byte)SUP.C_CS, (ushort)SUB.C_CS_LOGOUT, 0)
		{
		}
	};

	// 104.	∑Œ±◊æ∆øÙ ≈Î∫∏
	public class CS_C_LOGOUT		: NetworkLibrary.Packet.PKS_PACKET
	{	// 1-104-0
		public CS_C_LOGOUT() : base((byte)SUP.CS_C, (ushort)SUB.CS_C_LOGOUT, 0)
		{
		}
	};

	// 105.	(OK)	√§∆√√§≥Œ ∏ÆΩ∫∆Æ ø‰√ª
	public class C_CS_CHAT_CHANNEL_LIST : NetworkLibrary.Packet.PKS_PACKET
	{	// 0-105-0
		public C_CS_CHAT_CHANNEL_LIST() : base((byte)SUP.C_CS, (ushort)SUB.C_CS_CHAT_CHANNEL_LIST, 0)
		{
		}
	};

	// 106.	(OK)	√§∆√√§≥Œ ∏ÆΩ∫∆Æ ¿¿¥‰
	public class CS_C_CHAT_CHANNEL_LIST : NetworkLibrary.Packet.PKS_PACKET
	{	// 1-106-1
		/// <summary>
		/// Set in the constructor rather than at declaration; it must exist before it is placed in
		/// fields.
		/// </summary>
		public PArray<PackChatChannel>	lstPackChatChannel;

		/// <summary>
		/// A single field holding the whole array of PackChatChannel entries.
		/// </summary>
		public CS_C_CHAT_CHANNEL_LIST() : base((byte)SUP.CS_C, (ushort)SUB.CS_C_CHAT_CHANNEL_LIST, 1)
		{
			lstPackChatChannel		= new PArray<PackChatChannel>();

			int nField = 0;
			fields[nField++]	= lstPackChatChannel;
		}
	};

	// 107.	(OK)	√§∆√√§≥Œ ¿‘¿Â ø‰√ª
	public class C_CS_CHAT_CHANNEL_ENTER : NetworkLibrary.Packet.PKS_PACKET
	{	// 0-107-1
		public PInteger			iIndex				= new PInteger();	// √§∆√Ω√ √§≥Œ ¿Œµ¶Ω∫
		/// <summary>
		/// One field, the channel index as the client passes it.
		/// </summary>
		public C_CS_CHAT_CHANNEL_ENTER() : base((byte)SUP.C_CS, (ushort)SUB.C_CS_CHAT_CHANNEL_ENTER, 1)
		{
			int nField = 0;
			fields[nField++]	= iIndex;
		}
	};

	// 108.	(OK)	√§∆√√§≥Œ ¿‘¿Â ¿¿¥‰
	public class CS_C_CHAT_CHANNEL_ENTER : NetworkLibrary.Packet.PKS_PACKET
	{	// 1-108-3
		public PInteger			iIndex;					// √§∆√Ω√ √§≥Œ ¿Œµ¶Ω∫
		public PInteger			iLimitChat;				// √§∆√ √÷¥Î ≥≤¿∫ ±€¿⁄Ωƒ¿Ã∏È ¥ÎƒÆ
		public PArray<PackChatMessage>	lstPackChatMessage;		// √§∆√ ∏ﬁΩ√¡ˆ ¡§∫∏ ∏ÆΩ∫∆Æ

		/// <summary>
		/// Count 3, for index, limit and the message array, all created before they go into fields.
		/// </summary>
		public CS_C_CHAT_CHANNEL_ENTER() : base((byte)SUP.CS_C, (ushort)SUB.CS_C_CHAT_CHANNEL_ENTER, 3)
		{
			iIndex				= new PInteger();
			iLimitChat			= new PInteger();
			lstPackChatMessage	= new PArray<PackChatMessage>();

			int nField = 0;
			fields[nField++]	= iIndex;
			fields[nField++]	= iLimitChat;
			fields[nField++]	= lstPackChatMessage;
		}
	};

	// 109.	(OK)	√§∆√ ¡¯«‡¡¡ ø‰√ª
	public class C_CS_CHAT_MESSAGE : NetworkLibrary.Packet.PKS_PACKET
	{	// 0-109-1
		public PString			strMessage			= new PString();	// ±€¿⁄Ωƒ
		/// <summary>
		/// One field carrying the message text.
		/// </summary>
		public C_CS_CHAT_MESSAGE() : base((byte)SUP.C_CS, (ushort)SUB.C_CS_CHAT_MESSAGE, 1)
		{
			int nField = 0;
			fields[nField++]	= strMessage;
		}
	};

	// 110.	√§∆√ ¡¯«‡ ≈Î∫∏
	public class CS_C_CHAT_MESSAGE : NetworkLibrary.Packet.PKS_PACKET
	{	// 1-110-1
		/// <summary>
		/// A whole PackChatMessage travels as one field, serialized through its own ToBytes and
		/// ToType.
		/// </summary>
		public PackChatMessage	packChatMessage		= new PackChatMessage();	// √§∆√ ∏ﬁΩ√¡ˆ ¡§∫∏

		public CS_C_CHAT_MESSAGE() : base((byte)SUP.CS_C, (ushort)SUB.CS_C_CHAT_MESSAGE, 1)
		{
			int nField = 0;
			fields[nField++]	= packChatMessage;
		}
	};

	//**********************************************
	// 1001.	ƒøΩ∫≈Õ∏ ¡¯«‡¡°∞À
	//**********************************************
	public class C_CS_KEEP_ALIVE		: NetworkLibrary.Packet.PKS_PACKET
	{	// 0-1001-0
		/// <summary>
		/// Header only, sent by CChatClient as its keep-alive.
		/// </summary>
		public C_CS_KEEP_ALIVE() : base((byte)SUP.C_CS, (ushort)SUB.C_CS_KEEP_ALIVE, 0)
		{
		}
	};

	//**********************************************
	// 1002.	ƒøΩ∫≈Õ∏ ¡¯«‡¡°∞À
	//**********************************************
	public class CS_C_KEEP_ALIVE		: NetworkLibrary.Packet.PKS_PACKET
	{	// 1-1002-0
		/// <summary>
		/// Header only; CChatClient answers it and stamps m_fKeepRecvTime.
		/// </summary>
		public CS_C_KEEP_ALIVE() : base((byte)SUP.CS_C, (ushort)SUB.CS_C_KEEP_ALIVE, 0)
		{
		}
	};
};	// end of class CChatPacket : NetworkLibrary.Packet
}	// end of namespace ChatServer
