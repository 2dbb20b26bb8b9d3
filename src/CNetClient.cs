/*
 * Keeps the game's socket clients in a list indexed by E_CLIENT, of which Init builds only the
 * chat client from the chat default setting. Update reconnects the chat client when it has a
 * server address and then updates each client. A reconnect opens a TCP socket with BeginConnect,
 * and the OnSocketConnected callback hands the socket to the client. The class also holds account
 * and session values as plain properties.
 */
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;
using Table;
using ChatServer;
using NetworkLibrary;

public class CNetClient
{
    /// <summary>
    /// A client's position in this list is its E_CLIENT value, so clients must be added in enum
    /// order.
    /// </summary>
    private List<NetworkLibrary.Server.Client> m_lstClient = new List<NetworkLibrary.Server.Client>();

    public enum E_CLIENT
    {
        CLIENT_CHAT,
    }
    
    public CNetClient()
    {     
                
        m_bKakaoProcess = false;
    }

    public void OnDestroy()
    {
        for (int i = 0; i < m_lstClient.Count; ++i)
        {
            m_lstClient[i].Disconnect();
            m_lstClient[i].ExitApplication();
            m_lstClient[i] = null;
            System.GC.Collect();
        }

        m_lstClient.Clear();
        m_lstClient = null;
    }

    private bool m_bInit = false;

    /// <summary>
    /// Runs only once; later calls return at once, even after Clear has emptied the list.
    /// </summary>
    public void Init()
    {
        if (m_bInit) return;

        ResourceSwitcher.DefaultSetting setting = null;
        string strServerIP = string.Empty;
        int iServerPort = 0;

        m_lstClient = new List<NetworkLibrary.Server.Client>();

        // With no chat setting the client gets an empty IP and port 0, and Update then never tries
        // to connect.
        setting = ResourceSwitcher.GetDefaultSetting("chat");
        if (setting != null)
        {
            strServerIP = setting.url;
            iServerPort = setting.port;
        }

        m_lstClient.Add(new CChatClient(new CChatPacket(), strServerIP, iServerPort, "chat"));

       
        m_bInit = true;
    }
    /// <summary>
    /// Unlike OnDestroy, keeps the list object, so GetClient returns null afterwards instead of
    /// throwing.
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < m_lstClient.Count; ++i)
        {
            m_lstClient[i].Disconnect();
            m_lstClient[i].ExitApplication();
            m_lstClient[i] = null;
        }

        m_lstClient.Clear();
    }

    public void Update()
    {
        // 채팅서버 연결
        CChatClient pChat = (CChatClient)CSingleton<CNetClient>.Instance.GetClient(CNetClient.E_CLIENT.CLIENT_CHAT);

        // A null or empty IP skips connecting, but the clients are still updated.
        if (pChat.pConnectInfo.strIP != null && pChat.pConnectInfo.strIP != string.Empty)
        {
            ConnectServer(E_CLIENT.CLIENT_CHAT);
        }

        for (int i = 0; i < m_lstClient.Count; ++i)
        {
            m_lstClient[i].Update();
        } 
    }

    private void ConnectServer(E_CLIENT eClient)
    {
        NetworkLibrary.Server.Client client = GetClient(eClient);

        if (client != null && !client.IsAlive() && client.pConnectInfo != null)
        {                      
            // The first attempt goes out immediately. Later attempts wait until process time
            // exceeds the last try plus one; after a try at 100, a time of 101 does not qualify
            // but 102 does.
            if (bConnectServer == false || client.pConnectInfo.lTryConnectTime + 1 < CSingleton<CClock>.Instance.ProcessTime())
            {
                bConnectServer = true;

                client.pConnectInfo.lTryConnectTime = CSingleton<CClock>.Instance.ProcessTime();
                // Creates a fresh socket for each attempt rather than reusing the previous one.
                client.pConnectInfo.socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                try
                {                    
                    // The connection completes asynchronously; only errors thrown while starting
                    // it are caught here.
                    client.pConnectInfo.socket.BeginConnect(IPAddress.Parse(client.pConnectInfo.strIP), client.pConnectInfo.iPort, new System.AsyncCallback(OnSocketConnected), client);
                }
                catch (SocketException se)
                {
                    Log.PrintError("ConnectServer() Error: " + se.Message);
                }
            }
        }
    }

    /// <summary>
    /// Set by the first attempt and never cleared in this class, so from then on the time gate
    /// alone decides.
    /// </summary>
    private bool bConnectServer = false;
    private void OnSocketConnected(System.IAsyncResult ar)
    {
        NetworkLibrary.Server.Client client = (NetworkLibrary.Server.Client)ar.AsyncState;

        // Acts only on a connected socket. After a failed connect the client stays not alive, so
        // the next Update retries once the time gate allows.
        if (client != null && client.pConnectInfo != null && client.pConnectInfo.socket != null && client.pConnectInfo.socket.Connected)
        {     
            bool bEncrypt = true;
            // Hands the connected socket to the client with encryption enabled.
            client.InitClient(client.pConnectInfo.socket, false, bEncrypt, false);

            if(bEncrypt == false && client.pConnectInfo.strName.Contains("chat"))
            {
                ((CChatClient)client).SendC_CS_REQ_LOGIN();
            }
        }
    }

    public List<NetworkLibrary.Server.Client> lstClient
    {
        get { return m_lstClient; }
        set { m_lstClient = value; }
    }

    /// <summary>
    /// The enum value doubles as the list index; returns null when the list is shorter.
    /// </summary>
    public NetworkLibrary.Server.Client GetClient(E_CLIENT eClient)
    {
        if (eClient < (E_CLIENT)m_lstClient.Count)
            return m_lstClient[(int)eClient];
        else
            return null;
    }

    /// <summary>
    /// Account and session values kept on this singleton for other code to set and read. Within
    /// this class only m_bKakaoProcess is touched, and the constructor clears it.
    /// </summary>
    public string m_strEmail { get; set; }
    public string m_strPassword { get; set; }
    public long m_lUserSeq { get; set; }
    public bool m_bConnectType { get; set; }
    public bool m_bTermsFlag { get; set; }
    public string m_strNickname { get; set; }
    public bool m_bRenameFlag { get; set; }
    public bool m_bLoginFlag { get; set; }
    public bool m_bKakaoProcess { get; set; }

    public bool m_bDisAccount { get; set; }
    public System.DateTime m_disAccount_time { get; set; }

    public System.DateTime m_dateTime { get; set; }
    public bool m_bBlock { get; set; }
    public string m_strBlockWhy { get; set; }

}
