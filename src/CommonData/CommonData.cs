namespace CommonData
{
    public struct ClinetVersionInfo
    {
        /// <summary>
        /// These codes start at 1 and do not follow e_ClientPlatform, where Android is 11.
        /// </summary>
        public byte byPlatform;  //플랫폼 IOS 1 AOS2 NAVER3 QQ4
        public long lVersion;	  //클라이언트 버전번호
        public string strAddress;		//에셋번들 주소
        public string strName;       //버전 표기 명
    }

    /// <summary>
    /// 클라이언트 버전 확인 결과
    /// </summary>
    public enum eCheckVersion
    {
        eAgreement,			// 일치함.
        eDisagreement,		// 일치하지 않음.

        eOverlap,			// 중복 로그인
        eVersionNotMatch,		// 클라이언트 버전이 맞지 않음.
        eNotExistsGameServer,	// 게임 서버가 존제하지 않음.
        eServerChecking,			// 서버 점검중입니다.

        /// <summary>
        /// eMax is 6, the count of the results above it.
        /// </summary>
        eMax
    }

    public enum e_ClientPlatform
    {
        OSXEditor,
        OSXPlayer,
        WindowsPlayer,
        OSXWebPlayer,
        OSXDashboardPlayer,
        WindowsWebPlayer,
        WiiPlayer,
        WindowsEditor,
        IPhonePlayer,
        PS3,
        XBOX360,
        Android,
        NaCl,
        LinuxPlayer,
        /// <summary>
        /// Explicit values leave 14, 16 and 17 unnamed. The members after take 19–22, so max is 23,
        /// not the 20 platforms listed.
        /// </summary>
        FlashPlayer = 15,
        MetroPlayerX86 = 18,
        MetroPlayerX64,
        MetroPlayerARM,
        WP8Player,
        BB10Player,
        max
    }

}
