/*
 * Fetches notice and event lists as JSON, keeps them in memory, caches their images, and builds
 * the notice and event popups. RequestNotice and RequestEvent are coroutines that wait on a WWW
 * request, rebuild m_lstWebNotice or m_lstWebEvent, and set the matching loaded flag. Each image
 * URL found goes to DownloadNoticeTexture, which serves it from the in-memory dictionary, then
 * from a file under RESOURCE_PATH, and only then downloads it, saving the bytes to disk for later
 * runs. The Show methods read the lists and the dictionary, so a popup built before an image
 * arrives lacks that image. A separate embedded web view is driven through WebMediator.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SimpleJSON;

using ICSharpCode.SharpZipLib.Zip;

public class CNoticeControl : CControl
{
	#region Struct

	public struct stNoticeImage
	{
		public string strImageUrl;
		public string strImageKey;
	}
	
	public struct stWebNotice
	{
		public string title;            //제목
		public string summary;         	//축약
		public string content;          //내용
		public string strdate;          //날짜
		public List<stNoticeImage> lstImage;
	}

	public struct stWebEvent
	{
		public string title;		//제목
		public string strStartDate;		//시작날짜
		public string strEndDate;       //종료날짜
		public string strSummary;       //축약
		public string strImageKey;      //배너
	}

	#endregion
	#region Variables

	/// <summary>
	/// Evaluated once when the class is first used; the disk cache stores files by the last segment
	/// of their URL, extension included.
	/// </summary>
	protected static readonly string RESOURCE_PATH = Application.persistentDataPath + "/image_notice/";

	public List<stWebNotice> m_lstWebNotice = new List<stWebNotice>();
	/// <summary>
	/// Keyed by image key (URL file name without extension), filled by both the disk path and the
	/// download path, and read by the Show methods.
	/// </summary>
	private Dictionary<string, Texture2D> m_dicNoticeImage = new Dictionary<string, Texture2D>();	

	public List<stWebEvent> m_lstWebEvent = new List<stWebEvent>();

	private string note;
    #endregion
	#region Property

    public bool bWebEventLoad;
    public bool bWebNoticeLoad;

	public bool bActiveNotice;
    public bool bActiveNoticeList;
    public bool bActiveEvent;
	public bool bActiveEventList;

	/// <summary>
	/// Shared by ActiveNotice and ActiveEvent, so the later call overwrites the index set by the
	/// earlier one.
	/// </summary>
	public int iActiveIndex;

	public bool bCurrentActiveNotice;
	#endregion
	#region CControl Method

	public CNoticeControl( EControlID eControlID, float fUpdateTime ) : base( eControlID, fUpdateTime )
	{
	}
	
	public override void OnDestroy()
	{
	}

	public override void Init()
	{
	}

	public override IEnumerator LoadFromFile()
	{
		// Returns at once when loading already finished, so repeated calls do not reload.
		if( GetLoadFromFileComplete() )
			yield break;
		
		TryLoadFromFile();
		
		LoadFromFileComplete();
	}

	public override void Update()
	{
	}
	#endregion

    #region WebNotice
	public void ActivateWebView(string strLoadUrl)
	{
		WebMediator.LoadUrl(strLoadUrl);
		// The top margin uses integer division; for example a 1100-pixel-high screen gives a
		// 100-pixel top margin.
		WebMediator.SetMargin(5, Screen.height / 11, 5, 5);
	}

	public void ShowWebView()
	{
		WebMediator.Show();
	}

	public void DeactivateWebView()
	{
		pUI.RemovePopupUI("popup_notice");
		WebMediator.Hide();
		// Loading a blank page after hiding clears the previous page, so the next Show does not
		// briefly display stale content.
		WebMediator.LoadUrl("about:blank");
	}

	private void ProcessMessages()
    {
        WebMediator.PollMessage();
    }

	public void init()
	{			
		WebMediator.Install();
	}
	
	public void ActiveNoticeList()
	{
		bActiveNoticeList = true;
	}

	public void ActiveEventList()
	{
		bActiveEventList = true;
	}

	/// <summary>
	/// Only records the request in fields; no UI is built here.
	/// </summary>
	public void ActiveNotice(int iIndex = 0)
	{
        bActiveNotice = true;
		iActiveIndex = iIndex;        
	}

    public void ActiveEvent(int iIndex = 0)
    {
        bActiveEvent = true;
        iActiveIndex = iIndex;
    }

	public void ActiveInWebNotice()
	{
        ActivateWebView("https://game.nanoo.so/BattleSquad");
        ShowWebView();
	}

	public void SetNoticeData()
	{
	    // Each list is requested only while its loaded flag is still false, so a list that has
	    // loaded is not fetched again.
	    if(!bWebNoticeLoad)
        {
            SetWebNotice();
        }
			
	    if(!bWebEventLoad)
        {
	        SetWebEvent();
	    }
	}

	private void SetWebNotice()
	{
	}

    private  void SetWebEvent()
    {
    }

	private IEnumerator RequestNotice(WWW www)
	{
        yield return www;
   		// On a request error the existing list and loaded flag are left unchanged.
   		if (www.error != null)
    	{
    	}
    	else
    	{
            // The list is cleared before parsing, so a successful response fully replaces earlier
            // notices.
            m_lstWebNotice.Clear();
			JSONNode xmlParse = JSON.Parse(www.text);

			// listCnt arrives as a string; int.Parse throws if it is not a number, and the loop
			// then trusts it as the length of noticeList.
			int iCount = int.Parse((string)xmlParse["listCnt"]);
			if (iCount > 0)
			{
                // <img src="image url">과 같은 태그에서 src에 해당하는 URL을 추출해낸다.
                string pattern = @"<img\b[^\<\>]+?\bsrc\s*=\s*[""'](?<IMG>.+?)[""'][^\<\>]*?\>";
                Regex rxUrls = new Regex(pattern);

                for (int i = 0; i < iCount; i++)
				{
					stWebNotice stNotice;
					stNotice = new stWebNotice();

                    stNotice.title = (string)xmlParse["noticeList"][i]["noticeTitle"];
                    stNotice.summary = (string)xmlParse["noticeList"][i]["noticeSummary"];
                    string noticeContent = (string)xmlParse["noticeList"][i]["noticeContents"];
                    stNotice.strdate = (string)xmlParse["noticeList"][i]["noticeDate"];

                    // 공지 이미지 URL 추출과 로딩
                    MatchCollection matches = rxUrls.Matches(noticeContent);
                    stNotice.lstImage = new List<stNoticeImage>();

                    if (matches.Count > 0)
                    {
                        foreach (Match m in matches)
                        {
                            stNoticeImage NoticeImage;
                            NoticeImage = new stNoticeImage();
                            NoticeImage.strImageUrl = m.Groups["IMG"].Value;
                            // The key is the file name without extension, e.g.
                            // ".../img/banner_01.png" gives "banner_01", so two URLs ending in the
                            // same file name share one key and one cached texture.
                            NoticeImage.strImageKey = System.IO.Path.GetFileNameWithoutExtension(NoticeImage.strImageUrl);
                            stNotice.lstImage.Add(NoticeImage);
                            DownloadNoticeTexture(NoticeImage.strImageKey, NoticeImage.strImageUrl);
                        }
                    }

                    // Tags and "&nbsp" are stripped only after the image URLs have been taken from
                    // the raw HTML; the ";" after "&nbsp" is left in the text.
                    stNotice.content = Regex.Replace(noticeContent, @"<(.|\n)*?>|&nbsp", string.Empty);

                    m_lstWebNotice.Add(stNotice);
                }
			}

            // Set even when listCnt is 0, which marks an empty list as loaded.
            bWebNoticeLoad = true;
    	}
	}

    private IEnumerator RequestEvent(WWW www)
    {
        yield return www;
        if (www.error != null)
        {
        }
        else
        {
            // Cleared only after a successful response, so a failed request keeps the previous
            // events.
            m_lstWebEvent.Clear();


			JSONNode xmlParse = JSON.Parse(www.text);
			int iCount = int.Parse((string)xmlParse["listCnt"]);
			
			if (iCount > 0)
			{
                for (int i = 0; i < iCount; i++)
                {
					stWebEvent stEvent;
					stEvent = new stWebEvent();

                    stEvent.title = (string)xmlParse["eventList"][i]["eventTitle"];
                    stEvent.strStartDate = (string)xmlParse["eventList"][i]["eventSDate"];
                    stEvent.strEndDate = (string)xmlParse["eventList"][i]["eventEDate"];

                    stEvent.strSummary = (string)xmlParse["eventList"][i]["eventSummary"];
                    // Each event has exactly one banner image, keyed the same way as notice
                    // images.
                    string strEventBanner = (string)xmlParse["eventList"][i]["eventBanner"];

                    stNoticeImage NoticeImage;
                    NoticeImage = new stNoticeImage();
                    NoticeImage.strImageUrl = strEventBanner;
                    NoticeImage.strImageKey = System.IO.Path.GetFileNameWithoutExtension(NoticeImage.strImageUrl);
                    DownloadNoticeTexture(NoticeImage.strImageKey, NoticeImage.strImageUrl);

                    // Only the key is stored; ShowEventPopup later looks the texture up in
                    // m_dicNoticeImage by this key.
                    stEvent.strImageKey = NoticeImage.strImageKey;

                    m_lstWebEvent.Add(stEvent);
                }
			}

	        bWebEventLoad = true;
	    }
	}

    /// <summary>
    /// strUI is both the cache key and the UI name the texture is applied to; lookup order is
    /// memory, then disk file, then network.
    /// </summary>
    public void DownloadNoticeTexture(string strUI, string strUrl)
    {
        if (string.IsNullOrEmpty(strUI))
            return;

        if (string.IsNullOrEmpty(strUrl))
            return;

        if (pUI == null)
            return;

        // A cache hit applies the texture immediately, so duplicate keys never trigger a second
        // load.
        if (m_dicNoticeImage.ContainsKey(strUI))
        {
            pUI.EditUITexture(strUI, m_dicNoticeImage[strUI]);
            return;
        }

        #region LocalPath

        // The disk file is named from the URL with its extension, e.g. "banner_01.png", while the
        // cache key is "banner_01".
        string strFileName = Path.GetFileName(strUrl);
        if (File.Exists(RESOURCE_PATH + strFileName))
        {
            byte[] bytes = File.ReadAllBytes(RESOURCE_PATH + strFileName);
        
            // The first load into a 1x1 texture only discovers the image size; the second texture
            // is created at that size and loaded again from the same bytes.
            Texture2D tempTexture2D = new Texture2D(1, 1);
            tempTexture2D.LoadImage(bytes);

            Texture2D texture = new Texture2D(tempTexture2D.width, tempTexture2D.height);
            texture.LoadImage(bytes);

            // Add is safe here because the ContainsKey check above returned early for existing
            // keys.
            m_dicNoticeImage.Add(strUI, texture);

            pUI.EditUITexture(strUI, m_dicNoticeImage[strUI]);

            return;
        }

        #endregion

        // pUI runs the coroutine, so the result arrives in a later frame and the texture is
        // applied then.
        pUI.StartCoroutine(DownloadNoticeImage(strUI, strUrl));
    }

    private IEnumerator DownloadNoticeImage(string strUI, string strUrl) 
    {
        using (WWW wwwUrl = new WWW(strUrl))
        {
            // Polls once per frame until the request finishes, whether it succeeded or failed.
            while (!wwwUrl.isDone)
            {
                yield return null;
            }

            // A failed download is only logged; nothing is cached or written, so the next call for
            // this key tries the network again.
            if (wwwUrl.error != null)
            {
                CDefine.DebugLog("---Download error: " + strUrl);
            }
            else
            {
                if (!Directory.Exists(RESOURCE_PATH))
                {
                    Directory.CreateDirectory(RESOURCE_PATH);
                }

                string strFileName = Path.GetFileName(strUrl);
                // Written before the texture is built, so later runs find the image through the
                // disk path in DownloadNoticeTexture.
                File.WriteAllBytes(RESOURCE_PATH + strFileName, wwwUrl.bytes);

                Texture2D texture = new Texture2D(wwwUrl.texture.width, wwwUrl.texture.height);
                texture.LoadImage(wwwUrl.bytes);
                // The indexer, unlike Add, overwrites rather than throwing if two downloads for
                // the same key both complete.
                m_dicNoticeImage[strUI] = texture;

                pUI.EditUITexture(strUI, m_dicNoticeImage[strUI]);
            }
        }
    }

    public void ShowNoticePopup(int iIndex = 0)
    {        
        GameObject objNoticePopup;
        objNoticePopup = GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_notice")) as GameObject;
        pUI.AddDynamicUI(objNoticePopup.transform, "Anchor");

        // Unity names instantiated objects with a "(Clone)" suffix, so the popup is registered
        // under that name.
        pUI.AddPopupUI("popup_notice(Clone)", CChildUI.EChildID.none);

        pUI.EditButtonLinkScript("Btt_notice_close", pUI, UIButtonMessage.Trigger.OnClick);
        pUI.EditButtonLinkFunction("Btt_notice_close", "EH_btn_Notice_close", UIButtonMessage.Trigger.OnClick);

        // An index at or past the list end still shows an empty popup with a working close button.
        if (iIndex < m_lstWebNotice.Count)
        {
            GameObject objNoticeElement;
            objNoticeElement = GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/notice_title_element")) as GameObject;
            pUI.AddDynamicUI(objNoticeElement.transform, "notice_item_element");

            pUI.EditUILabelText("txt_notice_title", m_lstWebNotice[iIndex].title);
            pUI.EditUILabelText("txt_notice_date", m_lstWebNotice[iIndex].strdate);
            // The detail button here is relabelled "목록보기" (view list) and wired to EH_btn_Notice
            // rather than to a detail handler.
            pUI.EditUILabelText("txt_ok_detail", "목록보기");

            pUI.EditButtonLinkFunction("Btt_ok_detail", "EH_btn_Notice", UIButtonMessage.Trigger.OnClick);
            pUI.EditButtonLinkScript("Btt_ok_detail", pUI, UIButtonMessage.Trigger.OnClick);

            pUI.SetLocalPosition("notice_title_element(Clone)", new Vector3(-3.0f, 147.0f, 3.0f));

            // Content를 넣음.
            GameObject objNoticeContent = GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/notice_txt")) as GameObject;
            pUI.AddDynamicUI(objNoticeContent.transform, "notice_item_element", "content");

            // Content를 넣음.
            pUI.EditUILabelText("notice_txt(Clone)content", m_lstWebNotice[iIndex].content);
            pUI.SetUIWidgetSize("notice_txt(Clone)content", new Vector3(16.0f, 16.0f));
            pUI.SetLocalPosition("notice_txt(Clone)content", new Vector3(-338.0f, 107.0f));
            float fLabelHeight = pUI.GetUILabelHeight("notice_txt(Clone)content");
            // fLabelHeight becomes a running offset from the top of the content area: text height
            // plus 50 of padding, then each image's height plus 10.
            fLabelHeight += 50;

            for (int i = 0; i < m_lstWebNotice[iIndex].lstImage.Count; ++i)
            {
                GameObject objNoticePic = GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/notice_pic")) as GameObject;
                pUI.AddDynamicUI(objNoticePic.transform, "notice_item_element", i.ToString());

                // Images not yet in the dictionary get an empty instantiated element and add
                // nothing to fLabelHeight.
                if (m_dicNoticeImage.ContainsKey(m_lstWebNotice[iIndex].lstImage[i].strImageKey))
                {
                    Texture2D texture = m_dicNoticeImage[m_lstWebNotice[iIndex].lstImage[i].strImageKey];
                    pUI.EditUITexture("notice_pic(Clone)" + i, texture);
                    pUI.SetUIWidgetSize("notice_pic(Clone)" + i, new Vector2(texture.width, texture.height));
                    // The image centre sits half its height below the running offset; e.g. with
                    // fLabelHeight 250 and a 100-high texture, y = 147 - (250 + 50) = -153, and
                    // fLabelHeight then becomes 360 (texture.height / 2 is integer division).
                    pUI.SetLocalPosition("notice_pic(Clone)" + i, new Vector3(-3.0f, 147.0f - (fLabelHeight + texture.height / 2), 0.0f));
                    fLabelHeight += texture.height + 10;
                }
            }

            GameObject obj = pUI.GetUI("notice_item_element").gameObject;
            BoxCollider boxCollider = (BoxCollider)obj.GetComponent(typeof(BoxCollider));
            // The collider height matches the total content height and its centre moves down by
            // half, so it spans downward from the top edge for scrolling or clicking.
            boxCollider.size = new Vector3(boxCollider.size.x, fLabelHeight, -2.0f);
            boxCollider.center = new Vector3(boxCollider.center.x, -(fLabelHeight / 2.0f), boxCollider.center.z);
        }

        // Runs even when no content was added, so the grid is laid out in both cases.
        pUI.SetUIGridRepositionNow("notice_grid", true);
    }

    private void ShowNoticeListPopup()
    {
		GameObject objNoticePopup;
		objNoticePopup = GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_notice_list")) as GameObject;
        pUI.AddDynamicUI(objNoticePopup.transform, "Anchor");

        pUI.AddPopupUI("popup_notice_list(Clone)", CChildUI.EChildID.none);
        
        pUI.EditButtonLinkScript("Btt_notice_close", pUI, UIButtonMessage.Trigger.OnClick);
        pUI.EditButtonLinkFunction("Btt_notice_close", "EH_btn_Notice_close", UIButtonMessage.Trigger.OnClick);

        for (int i = 0; i < m_lstWebNotice.Count; i++)
        {
            GameObject objNoticeElement;
            objNoticeElement = GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/notice_title_element")) as GameObject;
            // The index suffix keeps each row's element names unique, which the per-row label and
            // button names below depend on.
            pUI.AddDynamicUI(objNoticeElement.transform, "notice_grid", i.ToString());

            pUI.EditUILabelText("txt_notice_title" + i, m_lstWebNotice[i].title);
            pUI.EditUILabelText("txt_notice_date" + i, m_lstWebNotice[i].strdate);

            pUI.EditButtonLinkFunction("Btt_ok_detail" + i, "EH_btn_Detail", UIButtonMessage.Trigger.OnClick);
            pUI.EditButtonLinkScript("Btt_ok_detail" + i, pUI, UIButtonMessage.Trigger.OnClick);

            // The row index is stored on its button so EH_btn_Detail can tell which notice was
            // chosen.
            pUI.SetUIData("Btt_ok_detail" + i, i, UIButtonMessage.Trigger.OnClick);
        }

        pUI.SetUIGridRepositionNow("notice_grid", true);
    }    

    public void ShowEventPopup(int iIndex = 0)
    {
        // An out-of-range index creates no popup at all, unlike ShowNoticePopup.
        if (iIndex < m_lstWebEvent.Count)
        {
            GameObject objNoticePopup;
            objNoticePopup = GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_notice_list")) as GameObject;
            pUI.AddDynamicUI(objNoticePopup.transform, "Anchor");

            // Registered under the instantiated object's real name, which Unity gives the
            // "(Clone)" suffix.
            pUI.AddPopupUI(objNoticePopup.transform.name, CChildUI.EChildID.none);

            pUI.EditButtonLinkScript("Btt_event_close", pUI, UIButtonMessage.Trigger.OnClick);
            pUI.EditButtonLinkFunction("Btt_event_close", "EH_btn_Event_close", UIButtonMessage.Trigger.OnClick);

            // The banner is left unset if it has not finished downloading or failed.
            Texture2D texture;
            if (m_dicNoticeImage.TryGetValue(m_lstWebEvent[iIndex].strImageKey, out texture))
                pUI.EditUITexture("popup_bg_event", texture);
        }
    }
#endregion
}
