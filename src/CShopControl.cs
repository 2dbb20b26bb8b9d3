/*
 * Loads an encrypted XML shop table once, through the LoadFromFile coroutine, and answers lookups
 * against it. LoadFromFile decrypts the file into an XElement and passes it to LoadShopTable.
 * LoadShopTable sorts each top-level section into dictionaries of cash products, coupons, shop
 * items and special prices, into per-currency tab lists split into fixed-slot and random entries,
 * and into per-type gacha lists. The lookup methods read those collections, so they find nothing
 * until loading has finished. ChangeShopPrice rewrites stored cash and special entries matched by
 * SKU string, GetShopTabItems builds a tab lineup for the current user, and the GetGachaItem
 * overloads make weighted draws.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System.Xml.Linq;
using System.Xml;
using System.IO;

public class CShopControl : CControl
{
    /// <summary>
    /// Shared default values that GetShopItemInfo and the GetGachaItem overloads return on a miss,
    /// so callers get an empty record rather than an exception.
    /// </summary>
    private stShopItem sShopItemNull = new stShopItem();
    private stGachaItem sNullGachaItem = new stGachaItem();

    /// <summary>
    /// Default value that GetSpecialPrice returns when the index is unknown.
    /// </summary>
    private stShopPrice sShopPriceNull = new stShopPrice();

    /// <summary>
    /// Cash products from the "cash" section, keyed by their index attribute. Rows with index 0 are
    /// never stored here, so an iIndex of 0 in a returned value marks a miss.
    /// </summary>
    private Dictionary<int, stShopPrice> m_dicShopCash = new Dictionary<int, stShopPrice>();
    public Dictionary<int, stShopPrice> dicShopCash { get { return m_dicShopCash; } }

    /// <summary>
    /// Coupon rows from the "coupon" section, keyed by index and read by
    /// GetIgaworksCouponAtQuantity.
    /// </summary>
    private Dictionary<int, stIgaworksCoupon> m_dicIgaworksCoupon = new Dictionary<int, stIgaworksCoupon>();

    /// <summary>
    /// Rows from the "shopitem" section, keyed by index. A row with no index attribute is stored
    /// under key 0.
    /// </summary>
    private Dictionary<int, stShopItem> m_dicShopItem = new Dictionary<int, stShopItem>();
    public Dictionary<int, stShopItem> dicShopItem { get { return m_dicShopItem; } }

    /// <summary>
    /// Rows from the "special" section, keyed by index. Only the first row for each index is kept.
    /// </summary>
    private Dictionary<int, stShopPrice> m_dicSpecialPrice = new Dictionary<int, stShopPrice>();
    public Dictionary<int, stShopPrice> dicSpecialPrice { get { return m_dicSpecialPrice; } }

    /// <summary>
    /// Tab entries whose slot attribute is above 0. GetShopTabItems shows all of them ahead of any
    /// random picks, and GetShopTabSlotList searches them.
    /// </summary>
    private List<stShopTab> m_lstShopTabCashSlot = new List<stShopTab>();

    private List<stShopTab> m_lstShopTabGoldSlot = new List<stShopTab>();

    private List<stShopTab> m_lstShopTabHonerSlot = new List<stShopTab>();

    private List<stShopTab> m_lstShopTabWinnerSlot = new List<stShopTab>();

    private List<stShopTab> m_lstShopTabChallengeSlot = new List<stShopTab>();


    /// <summary>
    /// Tab entries with slot 0 or no slot attribute. GetShopTabItems draws from this pool to fill
    /// the remaining places up to slot 8.
    /// </summary>
    private List<stShopTab> m_lstShopTabCashRand = new List<stShopTab>();

    private List<stShopTab> m_lstShopTabGoldRand = new List<stShopTab>();

    private List<stShopTab> m_lstShopTabHonerRand = new List<stShopTab>();

    private List<stShopTab> m_lstShopTabWinnerRand = new List<stShopTab>();

    private List<stShopTab> m_lstShopTabChallengeRand = new List<stShopTab>();

    /// <summary>
    /// Gacha entries grouped by gachatype, kept in file order. GetGachaItem's cumulative walk
    /// depends on that order.
    /// </summary>
    private Dictionary<int, List<stGachaItem>> m_dicGachaItem = new Dictionary<int, List<stGachaItem>>();

    public CShopControl( CControl.EControlID eControlID, float fUpdateTime ) : base( eControlID, fUpdateTime )
    {
    }

    public override void OnDestroy()
    {
    }

    public override void Init()
    {
    }

    /// <summary>
    /// Coroutine that fills every collection from the shop table. It runs its work at most once,
    /// because later calls stop at the completion check.
    /// </summary>
    public override IEnumerator LoadFromFile()
    {
        // A second call after a successful load ends immediately, so the collections are not
        // filled twice. Filling them twice would throw on the Add calls that reject duplicate
        // keys.
        if( GetLoadFromFileComplete() ) { yield break; }
        TryLoadFromFile();
        // The decryption key below is built from a fixed prefix plus this file name without its
        // extension.
        string strFilePath  = ResourceSwitcher.STREAMING_ASSETS_PATH + "demong_shop_table.lkt";
        string strFile      = Path.GetFileNameWithoutExtension( strFilePath );

        XElement Xmldoc = null;
        // Android in RESOURCES mode and the Metro players read the file through WWW, and the
        // coroutine yields until the download finishes. Every other platform decrypts straight
        // from the path.
        if( (Application.platform == RuntimePlatform.Android && ResourceSwitcher.eResourceMode == ResourceSwitcher.EResourceMode.RESOURCES) ||
            (Application.platform == RuntimePlatform.MetroPlayerX86 || Application.platform == RuntimePlatform.MetroPlayerX64 || Application.platform == RuntimePlatform.MetroPlayerARM) )
        {
            using( WWW wwwUrl = new WWW( strFilePath ) )
            {
                yield return wwwUrl;
                // A download error is only logged. Decryption still runs on whatever bytes WWW
                // returned.
                if( wwwUrl.error != null )
                {
                    CDefine.DebugLog( "error : " + wwwUrl.error );
                }
                // The decrypted bytes are wrapped in a MemoryStream so that XmlReader can parse
                // them in memory.
                Stream stream   = new MemoryStream( CEncryptor.DecryptByteToByte( wwwUrl.bytes, "calmetro" + Path.GetFileName( strFile ) ) );
                XmlReader xml   = XmlReader.Create( stream );
                Xmldoc          = XElement.Load( xml );
            }
        }
        else
        {
            // Same decrypt-and-parse steps as the WWW branch, but reading the file directly from
            // its path.
            Stream stream   = new MemoryStream( CEncryptor.DecryptFileToByte( strFilePath, "calmetro" + Path.GetFileName( strFile ) ) );
            XmlReader xml   = XmlReader.Create( stream );
            Xmldoc = XElement.Load( xml );
        }

        // With no parsed root the tables stay empty.
        if( null != Xmldoc )
        {
            LoadShopTable( Xmldoc );
        }

        // Completion is marked even when nothing was parsed, so the early return above blocks any
        // retry.
        LoadFromFileComplete();
    }

    /// <summary>
    /// Walks the root's child sections and dispatches on each section's element name. Every row is
    /// a child element whose attributes fill one record. Attributes with empty values are skipped,
    /// so those fields keep their defaults. A malformed number makes int.Parse or byte.Parse throw,
    /// which ends the parse partway through. Section names that match no case are ignored.
    /// </summary>
    private void LoadShopTable( XElement Xmldoc )
    {
        IEnumerable<XElement> elements = Xmldoc.Elements();

        foreach( XElement item in elements )
        {
            switch( item.Name.ToString() )
            {
                case "cash":
                    {
                        IEnumerable<XElement> element = item.Elements();

                        foreach( XElement e in element )
                        {
                            stShopPrice sSP = new stShopPrice();

                            // 어트리뷰트들 리스트로 추출해서 접근.
                            IEnumerable<XAttribute> attributes = e.Attributes();
                            foreach( XAttribute att in attributes )
                            {
                                // Skipping empty values keeps empty cells from reaching the
                                // numeric parsers, and leaves those fields at their default
                                // values.
                                if( string.IsNullOrEmpty(att.Value) )
                                {
                                    continue;
                                }

                                switch(att.Name.ToString())
                                {
                                    case "index"        : sSP.iIndex = int.Parse( att.Value ); break;
                                    case "순서"         : sSP.iOrder = int.Parse( att.Value ); break;
                                    // The value is parsed as a byte and then cast to the enum, so
                                    // only values 0 to 255 are accepted.
                                    case "기타타입"     : sSP.eEtcType = (stShopPrice.e_EtcType)byte.Parse( att.Value ); break;
                                    case "name"         : sSP.strName = att.Value.ToString(); break;
                                    case "caption"      : sSP.strCaption = att.Value.ToString(); break;
                                    case "itempack_sprite": sSP.strItemPackSprite = att.Value.ToString(); break;

                                    case "total"        : sSP.iTotal = int.Parse( att.Value ); break;
                                    case "count"        : sSP.iCount = int.Parse( att.Value ); break;
                                    case "bonus"        : sSP.iBonus = int.Parse( att.Value ); break;
                                    // Only the value 1 turns display on. Values such as 0 or 2
                                    // leave it false.
                                    case "display"      : sSP.bDisplay = byte.Parse( att.Value )==1? true:false; break;
                                    case "bonusNaver"   : sSP.iBonusNaver = int.Parse( att.Value ); break;
                                    case "presentpoint" : sSP.iPresentPoint = int.Parse( att.Value ); break;

                                    case "pricepoint"   : sSP.iPricePoint = int.Parse(att.Value); break;
                                    case "pricegold"    : sSP.iPriceGold = int.Parse( att.Value ); break;
                                    case "pricecash"    : sSP.iPriceCash = int.Parse( att.Value ); break;
                                    case "이벤트구분"    : sSP.eItemEvent = (e_EventType)byte.Parse( att.Value ); break;

                                    case "salepricepoint"   : sSP.iSalePoint = int.Parse( att.Value ); break;
                                    case "salepricegold"    : sSP.iSaleGold = int.Parse( att.Value ); break;
                                    case "salepricecash"    : sSP.iSaleCash = int.Parse( att.Value ); break;
                                    case "IconFile"         : sSP.strIcon = att.Value.ToString(); break;
                                    case "option"           : sSP.strOption = att.Value.ToString(); break;
                                    case "maxlevel"         : sSP.sMaxLevel = short.Parse( att.Value ); break;

                                    case "name_code"        : sSP.iCodeName = int.Parse( att.Value ); break;
                                    case "caption_code"     : sSP.iCodeCaption = int.Parse( att.Value ); break;
                                    case "option_code"      : sSP.iCodeOption = int.Parse( att.Value ); break;

                                    case "skuGoogle"        : sSP.strSkuCode = att.Value.ToString(); break;

                                    case "codePayRaiz"      : sSP.strPriceCodePayRaiz = att.Value.ToString(); break;
                                    case "pricePayRaiz"     : sSP.strPriceMoneyPayRaiz = att.Value.ToString(); break;
                                    case "skuPayRaiz"       : sSP.strSkuCodePayRaiz = att.Value.ToString(); break;
                                    case "codeGoogle"       : sSP.strPriceCode = att.Value.ToString(); break;
                                    case "priceGoogle"      : sSP.strPriceMoney = att.Value.ToString(); break;
                                    case "codeMoney"        : sSP.strPriceCodeKor = att.Value.ToString(); break;
                                    case "priceMoney"       : sSP.strPriceMoneyKor = att.Value.ToString(); break;

                                    case "pricekcoin"       : sSP.iPriceKCoin = int.Parse( att.Value ); break;
                                }
                            }

                            // A row without a non-zero index cannot be found by index, so it is
                            // dropped.
                            if( sSP.iIndex == 0 )
                            {
                                continue;
                            }

                            // For a repeated index the first row wins, and later duplicates are
                            // silently ignored.
                            if ( !m_dicShopCash.ContainsKey( sSP.iIndex ) )
                            {
                                m_dicShopCash.Add( sSP.iIndex, sSP );
                            }
                        }
                    }
                    break;

                case "coupon":
                    {
                        IEnumerable<XElement> element = item.Elements();

                        foreach( XElement e in element )
                        {
                            stIgaworksCoupon sSP = new stIgaworksCoupon();
                            sSP.lstItem = new List<int>();
                            sSP.lstCount = new List<int>();

                            IEnumerable<XAttribute> attributes = e.Attributes();
                            foreach( XAttribute att in attributes )
                            {
                                if( string.IsNullOrEmpty(att.Value) )
                                {
                                    continue;
                                }

                                switch(att.Name.ToString())
                                {
                                    case "index"            : sSP.iIndex = int.Parse( att.Value ); break;
                                    case "name"             : sSP.strName = att.Value; break;
                                    case "name_code"        : sSP.iNameCode = int.Parse( att.Value ); break;
                                }
                            }
                            
                            // Reads item1, item2 and onward while each attribute exists, so the
                            // list stops at the first gap. For example, attributes item1, item2
                            // and item4 give two entries. The count attributes are read the same
                            // way, and their list can end up a different length from the item
                            // list.
                            byte btIndex0   = 1;
                            string strItem   = "item" + btIndex0;
                            if( null != e.Attribute( strItem ) )
                            {
                                while( null != e.Attribute( strItem ) )
                                {
                                    sSP.lstItem.Add( int.Parse( e.Attribute( strItem ).Value ) );
                                    strItem   = "item" + ++btIndex0;
                                }
                            }

                            btIndex0    = 1;
                            string strCount  = "count" + btIndex0;
                            if( null != e.Attribute( strCount ) )
                            {
                                while( null != e.Attribute( strCount ) )
                                {
                                    sSP.lstCount.Add( int.Parse( e.Attribute( strCount ).Value ) );
                                    strCount   = "count" + ++btIndex0;
                                }
                            }

                            // Unlike the cash section, a repeated coupon index makes
                            // Dictionary.Add throw.
                            m_dicIgaworksCoupon.Add( sSP.iIndex, sSP );
                        }
                    }
                    break;

                case "shopitem":
                    {
                        IEnumerable<XElement> element = item.Elements();

                        foreach( XElement e in element )
                        {
                            stShopItem sSI = new stShopItem();

                            // 어트리뷰트들 리스트로 추출해서 접근.
                            IEnumerable<XAttribute> attributes = e.Attributes();
                            foreach( XAttribute att in attributes )
                            {
                                if( string.IsNullOrEmpty(att.Value) )
                                {
                                    continue;
                                }

                                switch(att.Name.ToString())
                                {
                                    case "index" :          sSI.iIndex = int.Parse( att.Value ); break;
                                    case "name" :           sSI.strName = att.Value; break;
                                    case "name_code" :      sSI.iNameCode = int.Parse( att.Value ); break;
                                    case "explain" :        sSI.strExplain = att.Value; break;
                                    case "explain_code" :   sSI.iExplainCode = int.Parse( att.Value ); break;
                                    // The cash price of a shop item comes from the priceruby
                                    // attribute.
                                    case "priceruby" :      sSI.iPriceCash = int.Parse( att.Value ); break;
                                    case "pricegold" :      sSI.iPriceGold = int.Parse( att.Value ); break;
                                    case "itemindex" :      sSI.iItemIndex = int.Parse( att.Value ); break;
                                    case "itemcount" :      sSI.iItemCount = int.Parse( att.Value ); break;
                                    case "dailylimit" :     sSI.btDailyLimit = byte.Parse( att.Value ); break;
                                    case "display" :        sSI.bDisplay = byte.Parse( att.Value )==1? true:false; break;
                                }
                            }

                            // The price type is decided by the parsed cash price. Any positive
                            // priceruby value makes the item a cash item, and anything else makes
                            // it a gold item, even when pricegold is also 0.
                            if( sSI.iPriceCash > 0 )
                            {
                                sSI.ePriceType  = e_PriceType.cash;
                            }
                            else
                            {
                                sSI.ePriceType  = e_PriceType.gold;
                            }

                            // A repeated index makes Add throw. A row with no index attribute goes
                            // in under key 0.
                            dicShopItem.Add(sSI.iIndex, sSI);
                        }
                    }
                    break;

                // All five tab sections share one attribute parse. The section name is checked
                // again below to set the price type and choose the target list.
                case "buycash":
                case "buygold":
                case "buyhoner":
                case "buywinner":
                case "buychallenge":
                    {
                        IEnumerable<XElement> element = item.Elements();

                        foreach( XElement e in element )
                        {
                            stShopTab sST = new stShopTab();

                            // 어트리뷰트들 리스트로 추출해서 접근.
                            IEnumerable<XAttribute> attributes = e.Attributes();
                            foreach( XAttribute att in attributes )
                            {
                                if( string.IsNullOrEmpty(att.Value) )
                                {
                                    continue;
                                }

                                switch( att.Name.ToString() )
                                {
                                    case "itemindex" :  sST.iItemIndex = int.Parse( att.Value ); break;
                                    case "itemcount" :  sST.iItemCount = int.Parse( att.Value ); break;
                                    case "price" :      sST.iPrice = int.Parse( att.Value ); break;
                                    case "slot" :       sST.btSlot = byte.Parse( att.Value ); break;
                                }
                            }

                            // The row goes to the fixed-slot list when slot is above 0. With slot
                            // 0 or no slot attribute it goes to the random pool of the same
                            // currency.
                            switch( item.Name.ToString() )
                            {
                                case "buycash":
                                    {
                                        sST.ePriceType = e_PriceType.cash;
                                        if( sST.btSlot > 0 )   m_lstShopTabCashSlot.Add( sST );
                                        else                   m_lstShopTabCashRand.Add( sST ); 
                                    }
                                break;

                                case "buygold":
                                    {
                                        sST.ePriceType = e_PriceType.gold;
                                        if( sST.btSlot > 0 )   m_lstShopTabGoldSlot.Add( sST );
                                        else                   m_lstShopTabGoldRand.Add( sST ); 
                                    }
                                break;

                                case "buyhoner":
                                    {
                                        sST.ePriceType = e_PriceType.honer;
                                        if( sST.btSlot > 0 )   m_lstShopTabHonerSlot.Add( sST );
                                        else                   m_lstShopTabHonerRand.Add( sST ); 
                                    }
                                break;

                                case "buywinner":
                                    {
                                        sST.ePriceType = e_PriceType.winner;
                                        if( sST.btSlot > 0 )   m_lstShopTabWinnerSlot.Add( sST );
                                        else                   m_lstShopTabWinnerRand.Add( sST ); 
                                    }
                                break;

                                case "buychallenge":
                                    {
                                        sST.ePriceType = e_PriceType.challenge;
                                        if( sST.btSlot > 0 )   m_lstShopTabChallengeSlot.Add( sST );
                                        else                   m_lstShopTabChallengeRand.Add( sST ); 
                                    }
                                break;
                            }
                        }
                    }
                break;

                case "gachaitem":
                    {
                        // Running total of iPercent for each gachatype, in row order. For a type
                        // with rows weighted 3000, 5000 and 2000, the stored iPercentSum values
                        // are 3000, 8000 and 10000.
                        Dictionary<int, int> dicPercentSum  = new Dictionary<int, int>();

                        IEnumerable<XElement> element = item.Elements();
                        foreach (XElement e in element)
                        {
                            stGachaItem sGI = new stGachaItem();

                            IEnumerable<XAttribute> attributes = e.Attributes();
                            foreach (XAttribute att in attributes)
                            {
                                if ( string.IsNullOrEmpty(att.Value) )
                                {
                                    continue;
                                }

                                switch (att.Name.ToString())
                                {
                                    case "gachatype": sGI.iType = int.Parse(att.Value); break;
                                    case "iItemIndex": sGI.iItemIndex = int.Parse(att.Value); break;
                                    case "iItemCount": sGI.iItemCount = int.Parse(att.Value); break;
                                    case "iPercent": sGI.iPercent = int.Parse(att.Value); break;
                                }
                            }

                            if( !dicPercentSum.ContainsKey( sGI.iType ) )
                            {
                                dicPercentSum.Add( sGI.iType, 0 );
                            }

                            // The total is updated before it is copied, so each row's iPercentSum
                            // includes its own weight.
                            dicPercentSum[sGI.iType] += sGI.iPercent;
                            sGI.iPercentSum = dicPercentSum[sGI.iType];

                            if ( !m_dicGachaItem.ContainsKey( sGI.iType ) )
                            {
                                m_dicGachaItem.Add( sGI.iType, new List<stGachaItem>() );
                            }

                            m_dicGachaItem[sGI.iType].Add(sGI);
                        }
                    }
                break;

                // Special rows are not filtered for index 0 the way cash rows are. A row with no
                // index attribute can therefore be stored under key 0.
                case "special":
                {
                    IEnumerable<XElement> element = item.Elements();

                    foreach( XElement e in element )
                    {
                        stShopPrice sSP = new stShopPrice();

                        // 어트리뷰트들 리스트로 추출해서 접근.
                        IEnumerable<XAttribute> attributes = e.Attributes();
                        foreach( XAttribute att in attributes )
                        {
                            if( string.IsNullOrEmpty(att.Value) )
                            {
                                continue;
                            }

                            switch(att.Name.ToString())
                            {
                                case "index"            : sSP.iIndex = int.Parse( att.Value ); break;
                                case "name_code"        : sSP.iCodeName = int.Parse( att.Value ); break;
                                case "skuGoogle"        : sSP.strSkuCode = att.Value.ToString(); break;

                                case "codePayRaiz"      : sSP.strPriceCodePayRaiz = att.Value.ToString(); break;
                                case "pricePayRaiz"     : sSP.strPriceMoneyPayRaiz = att.Value.ToString(); break;
                                case "skuPayRaiz"       : sSP.strSkuCodePayRaiz = att.Value.ToString(); break;
                                case "codeGoogle"       : sSP.strPriceCode = att.Value.ToString(); break;
                                case "priceGoogle"      : sSP.strPriceMoney = att.Value.ToString(); break;
                                case "codeMoney"        : sSP.strPriceCodeKor = att.Value.ToString(); break;
                                case "priceMoney"       : sSP.strPriceMoneyKor = att.Value.ToString(); break;

                                case "pricekcoin"       : sSP.iPriceKCoin = int.Parse( att.Value ); break;
                            }
                        }

                        // As in the cash section, the first row for an index wins.
                        if ( !m_dicSpecialPrice.ContainsKey( sSP.iIndex ) )
                        {
                            m_dicSpecialPrice.Add( sSP.iIndex, sSP );
                        }
                    }
                }
                break;
            }

        }

        // Clears the parsed tree's children and attributes once every section has been copied into
        // the collections. Setting the parameter to null only affects this local reference.
        Xmldoc.RemoveAll();
        Xmldoc = null;
    }

    public override void Update()
    {

    }
    
    /// <summary>
    /// Returns a fresh default record when the index is missing. Callers can test iIndex == 0 to
    /// tell that apart from a real product.
    /// </summary>
    public stShopPrice GetShopCash( int iIndex )
    {
        if( m_dicShopCash.ContainsKey( iIndex ) )
        {
            return m_dicShopCash[iIndex];
        }

        return new stShopPrice();
    }

    /// <summary>
    /// Linear search by the skuGoogle value over the cash products, returning the first match in
    /// dictionary order. A miss gives a default record with iIndex 0.
    /// </summary>
    public stShopPrice GetShopCash(string strIndex)
    {
        foreach (int key in m_dicShopCash.Keys)
        {
            if (m_dicShopCash.ContainsKey(key))
            {
                if ( m_dicShopCash[key].strSkuCode == strIndex)
                {
                    return m_dicShopCash[key];
                }
            }
        }

        return new stShopPrice();
    }

    /// <summary>
    /// Same SKU search as GetShopCash(string), but over the special entries.
    /// </summary>
    public stShopPrice GetShopSpecial(string strIndex)
    {
        foreach( int key in m_dicSpecialPrice.Keys )
        {
            if( m_dicSpecialPrice.ContainsKey( key ) )
            {
                if( m_dicSpecialPrice[key].strSkuCode == strIndex )
                {
                    return m_dicSpecialPrice[key];
                }
            }
        }

        return new stShopPrice();
    }

    /// <summary>
    /// Searches the cash products by the skuPayRaiz value instead of skuGoogle.
    /// </summary>
    public stShopPrice GetShopCashPayRaiz(string strIndex)
    {
        foreach (int key in m_dicShopCash.Keys)
        {
            if (m_dicShopCash.ContainsKey(key))
            {
                if (m_dicShopCash[key].strSkuCodePayRaiz == strIndex)
                {
                    return m_dicShopCash[key];
                }
            }
        }

        return new stShopPrice();
    }

    /// <summary>
    /// Applies the non-empty name, caption, price text and price code from sShopPrice to the first
    /// cash entry and the first special entry whose skuGoogle equals strIndex. Both dictionaries
    /// are checked, so one SKU can update an entry in each. If no entry matches, nothing changes.
    /// </summary>
    public void ChangeShopPrice( stShopPrice sShopPrice, string strIndex )
    {
        stShopPrice sShopCash   = new stShopPrice();
        bool bEqual             = false;
        foreach( int key in m_dicShopCash.Keys )
        {
            if( m_dicShopCash.ContainsKey( key ) )
            {
                if( m_dicShopCash[key].strSkuCode == strIndex )
                {
                    sShopCash = m_dicShopCash[key];
                    bEqual  = true;
                    break;
                }
            }
        }

        // The match is taken out and stored again under the same index, so the dictionary ends up
        // holding the edited record. The break above ends the enumeration before the dictionary is
        // changed.
        if( bEqual )
        {
            if( m_dicShopCash.ContainsKey( sShopCash.iIndex ) )
            {
                m_dicShopCash.Remove( sShopCash.iIndex );
            }

            // An empty or null field in sShopPrice leaves the stored value as it was. For example,
            // passing only strPriceMoney replaces just the price text.
            if( !string.IsNullOrEmpty( sShopPrice.strName ) )           sShopCash.strName           = sShopPrice.strName;
            if( !string.IsNullOrEmpty( sShopPrice.strCaption ) )        sShopCash.strCaption        = sShopPrice.strCaption;

            if( !string.IsNullOrEmpty( sShopPrice.strPriceMoney ) )     sShopCash.strPriceMoney     = sShopPrice.strPriceMoney;
            if( !string.IsNullOrEmpty( sShopPrice.strPriceCode ) )      sShopCash.strPriceCode      = sShopPrice.strPriceCode;

            m_dicShopCash.Add( sShopCash.iIndex, sShopCash );
        }

        // sShopCash is reused here. bEqualSpecial makes sure a value left over from the cash pass
        // is never written into the special dictionary.
        bool bEqualSpecial          = false;
        foreach( int key in m_dicSpecialPrice.Keys )
        {
            if( m_dicSpecialPrice.ContainsKey( key ) )
            {
                if( m_dicSpecialPrice[key].strSkuCode == strIndex )
                {
                    sShopCash       = m_dicSpecialPrice[key];
                    bEqualSpecial   = true;
                    break;
                }
            }
        }

        if( bEqualSpecial )
        {
            if( m_dicSpecialPrice.ContainsKey( sShopCash.iIndex ) )
            {
                m_dicSpecialPrice.Remove( sShopCash.iIndex );
            }

            if( !string.IsNullOrEmpty( sShopPrice.strName ) )           sShopCash.strName           = sShopPrice.strName;
            if( !string.IsNullOrEmpty( sShopPrice.strCaption ) )        sShopCash.strCaption        = sShopPrice.strCaption;

            if( !string.IsNullOrEmpty( sShopPrice.strPriceMoney ) )     sShopCash.strPriceMoney     = sShopPrice.strPriceMoney;
            if( !string.IsNullOrEmpty( sShopPrice.strPriceCode ) )      sShopCash.strPriceCode      = sShopPrice.strPriceCode;

            m_dicSpecialPrice.Add( sShopCash.iIndex, sShopCash );
        }
    }

    /// <summary>
    /// Same lookup as GetShopCash(int): a missing index returns a default record with iIndex 0.
    /// </summary>
    public stShopPrice GetShopInfo( int iIndex )
    {
        if( m_dicShopCash.ContainsKey( iIndex ) )
        {
            return m_dicShopCash[iIndex];
        }

        return new stShopPrice();
    }

    /// <summary>
    /// Tries the skuGoogle search over cash products, then over special entries, then the
    /// skuPayRaiz search over cash products. It stops at the first result with a non-zero iIndex. A
    /// special row stored without an index attribute has iIndex 0, so it reads as a miss here.
    /// </summary>
    public stShopPrice GetShopInfo( string strIndex )
    {
        stShopPrice sInfo = GetShopCash( strIndex );
        if( sInfo.iIndex == 0 )   sInfo = GetShopCash( strIndex );
        if( sInfo.iIndex == 0 )   sInfo = GetShopSpecial( strIndex );
        if( sInfo.iIndex == 0 )   sInfo = GetShopCashPayRaiz( strIndex );

        return sInfo;
    }

    /// <summary>
    /// Coupons are keyed at ten times the quantity, so a quantity of 5 looks up index 50. A miss
    /// returns a fresh default coupon whose item lists are not created.
    /// </summary>
    public stIgaworksCoupon GetIgaworksCouponAtQuantity( int iQuantity )
    {
        int iIndex  = iQuantity * 10;
        if( m_dicIgaworksCoupon.ContainsKey( iIndex ) )
        {
            return m_dicIgaworksCoupon[iIndex];
        }

        return new stIgaworksCoupon();
    }

    public stShopItem GetShopItemInfo( int iIndex )
    {
        if( dicShopItem.ContainsKey( iIndex ) )
        {
            return dicShopItem[iIndex];
        }

        // On a miss, the shared default field is returned.
        return sShopItemNull;
    }

    /// <summary>
    /// Draws one entry of the given type, weighted by iPercent out of 10000. Random.Range with
    /// integer bounds gives 0 to 9999. The walk adds weights in list order and returns the first
    /// entry at which the running sum reaches the roll. With weights 3000, 5000 and 2000 and a roll
    /// of 6500, the sums are 3000 and then 8000, so the second entry is returned. A roll of 0
    /// returns the first entry.
    /// </summary>
    public stGachaItem GetGachaItem(int iType)
    {
        if (m_dicGachaItem.ContainsKey(iType))
        {
            int iRand = UnityEngine.Random.Range(0, 10000);

            int iSumPercent = 0;
            // iSumPercent is not reset between passes. When a type's weights total less than
            // 10000, the walk goes round the list again and keeps accumulating until the roll is
            // reached.
            while (iSumPercent < 10000)
            {
                for (int i = 0; i < m_dicGachaItem[iType].Count; ++i)
                {
                    iSumPercent += m_dicGachaItem[iType][i].iPercent;

                    if (iSumPercent >= iRand)
                    {
                        return m_dicGachaItem[iType][i];
                    }
                }
            }
        }

        return sNullGachaItem;
    }

    /// <summary>
    /// Works like GetGachaItem(int), except that the roll comes from CRandomTable for iKey instead
    /// of Unity's random generator. The same key and table therefore give the same entry.
    /// </summary>
    public stGachaItem GetGachaItem( int iType, int iKey )
    {
        if( m_dicGachaItem.ContainsKey( iType ) )
        {
            // The table value is scaled by about 3.33 and rounded through CDefine.ToHalfAdjust.
            // For example, a table value of 1500 scales to about 5000.
            int iRand = (int)CDefine.ToHalfAdjust( CSingleton<CRandomTable>.Instance.GetRandomNumber( iKey ) * 3.3333333f, 0.0d );
            // The modulo keeps a non-negative roll within 0 to 9999, the same range the weights
            // are measured against.
            iRand %= 10000;

            int iSumPercent = 0;
            while( iSumPercent < 10000 )
            {
                for( int i = 0; i < m_dicGachaItem[iType].Count; ++i )
                {
                    iSumPercent += m_dicGachaItem[iType][i].iPercent;

                    if( iSumPercent >= iRand )
                    {
                        return m_dicGachaItem[iType][i];
                    }
                }
            }
        }

        return sNullGachaItem;
    }

    /// <summary>
    /// Builds a number that changes every three hours of server time: the yyyyMMdd digits times
    /// 100, plus the hour rounded down to a multiple of 3. The hour is divided as an integer before
    /// FloorToInt, so hour 14 adds 12 and hour 2 adds 0. The last two digits therefore only take
    /// the values 0, 3, 6 and so on up to 21.
    /// </summary>
    public long GetShopTabKey()
    {
        System.DateTime sServerTime = CSingletonMono<CWebManager>.newInstance.GetServerTime();

        long iResetKey = long.Parse( sServerTime.ToString( "yyyyMMdd" ) ) * (long)100;
        int iTime   = Mathf.FloorToInt( sServerTime.Hour / 3 ) * 3;
        iResetKey += iTime;

        return iResetKey;
    }

    /// <summary>
    /// Returns up to 8 tab entries for one currency. It lists the fixed-slot entries first, in file
    /// order, and then fills the following slot numbers with random picks from that currency's
    /// pool. Picks must pass the user's CheckNeedItem test for their top-power character. The
    /// returned list is new on each call, and the random picks differ from call to call.
    /// </summary>
    public List<stShopTab> GetShopTabItems( e_PriceType eType )
    {
        List<stShopTab> lstTab = new List<stShopTab>();

        int iRandCount          = 0;
        
        CItemControl pItemControl   = (CItemControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_ITEM_CONTROL );
        CUserInfo pUserInfo         = CSingleton<CClient>.Instance.pUser.pUserInfo;
        cShopSaveInfo pShopInfo     = pUserInfo.pShopSaveInfo;
        int iDailyResetCount        =  0;
        if( pShopInfo.dicShopResetcount.ContainsKey( (byte)eType ) )
        {
            iDailyResetCount    = pShopInfo.dicShopResetcount[(byte)eType];
        }

        int iTopPower   = pUserInfo.GetTopPowerCharacter(); 

        // A price type outside the five tab currencies leaves the list empty and iRandCount at 0,
        // so no random picks are made.
        switch( eType )
        {
            case e_PriceType.cash:
                {
                    for (int i = 0; i < m_lstShopTabCashSlot.Count; ++i)
                    {
                        lstTab.Add( m_lstShopTabCashSlot[i] );
                    }
                    iRandCount  = m_lstShopTabCashRand.Count;
                }
            break;

            case e_PriceType.gold:
                {
                    for( int i = 0; i < m_lstShopTabGoldSlot.Count; ++i )
                    {
                        lstTab.Add( m_lstShopTabGoldSlot[i] );
                    }
                    iRandCount  = m_lstShopTabGoldRand.Count;
                }
            break;

            case e_PriceType.honer:
                {
                    for( int i = 0; i < m_lstShopTabHonerSlot.Count; ++i )
                    {
                        lstTab.Add( m_lstShopTabHonerSlot[i] );
                    }
                    iRandCount  = m_lstShopTabHonerRand.Count;
                }
                break;

            case e_PriceType.winner:
                {
                    for( int i = 0; i < m_lstShopTabWinnerSlot.Count; ++i )
                    {
                        lstTab.Add( m_lstShopTabWinnerSlot[i] );
                    }
                    iRandCount  = m_lstShopTabWinnerRand.Count;
                }
                break;

            case e_PriceType.challenge:
                {
                    for( int i = 0; i < m_lstShopTabChallengeSlot.Count; ++i )
                    {
                        lstTab.Add( m_lstShopTabChallengeSlot[i] );
                    }
                    iRandCount  = m_lstShopTabChallengeRand.Count;
                }
                break;
        }

        // Random picks are numbered from just after the fixed entries. For example, with 3 fixed
        // entries, random items take slots 4 to 8.
        int iIndex  = lstTab.Count + 1;
        long iResetKey  = GetShopTabKey();

        int iPlusIndex  =  iIndex;
        int iLoopCount  =  0;
        HashSet<int> setUnusable    = new HashSet<int>();

        // The loop ends when slot 8 has been filled or when every pool index has been marked
        // unusable. An empty pool skips the loop entirely, because 0 < 0 is false.
        while( iPlusIndex < 9 && setUnusable.Count < iRandCount )
        {
            // Picks are made with replacement. An item that is neither a part nor a character is
            // never marked unusable, so it can appear more than once in the lineup.
            int iCpuRand   = UnityEngine.Random.Range( 0, iRandCount );
            stShopTab tShopTabItem  = new stShopTab();

            switch( eType )
            {
                case e_PriceType.cash:      tShopTabItem = m_lstShopTabCashRand[iCpuRand];      break;
                case e_PriceType.gold:      tShopTabItem = m_lstShopTabGoldRand[iCpuRand];      break;
                case e_PriceType.honer:     tShopTabItem = m_lstShopTabHonerRand[iCpuRand];     break;
                case e_PriceType.winner:    tShopTabItem = m_lstShopTabWinnerRand[iCpuRand];    break;
                case e_PriceType.challenge: tShopTabItem = m_lstShopTabChallengeRand[iCpuRand]; break;
            }

            // Entries the user fails CheckNeedItem for are rejected, and their pool index is
            // excluded from further counting.
            if( pUserInfo.CheckNeedItem( iTopPower, tShopTabItem.iItemIndex ) )
            {
                CItem.e_Type eItemType  = pItemControl.GetItemType( tShopTabItem.iItemIndex );
                bool bEqual = false;
                // Only parts and characters are checked against the lineup built so far. That
                // check covers the fixed entries and earlier picks, so the same part or character
                // is not offered twice.
                if( eItemType == CItem.e_Type.part || eItemType == CItem.e_Type.character )
                {
                    for( int i = 0; i < lstTab.Count; ++i )
                    {
                        if( lstTab[i].iItemIndex == tShopTabItem.iItemIndex )
                        {
                            bEqual  = true;
                            break;
                        }
                    }
                }

                if( !bEqual )
                {
                    // The pick is given the next slot number before it is added, so the random
                    // entries are numbered consecutively.
                    tShopTabItem.btSlot = (byte)iPlusIndex;
                    lstTab.Add( tShopTabItem );
                    iPlusIndex++; // 증가.
                }
                else
                {
                    // A duplicate part or character marks its pool index unusable. This is what
                    // lets the loop end when the pool cannot fill every slot.
                    setUnusable.Add( iCpuRand );
                }
            }
            else
            {
                setUnusable.Add( iCpuRand );
            }

            iLoopCount++;
        }

        return lstTab;
    }

    /// <summary>
    /// Lists each currency whose fixed-slot list contains the item, in the order gold, cash, honer,
    /// winner, challenge, with each type added at most once. Random-pool entries are not searched.
    /// An item found nowhere gives an empty list.
    /// </summary>
    public List<e_PriceType> GetShopTabSlotList( int iItemIndex )
    {
        List<e_PriceType> lstSlot   = new List<e_PriceType>();

        for( int i =0; i < m_lstShopTabGoldSlot.Count; ++i )
        {
            stShopTab tShopTab  = m_lstShopTabGoldSlot[i];
            if( tShopTab.iItemIndex == iItemIndex )
            {
                if( !lstSlot.Exists( value => e_PriceType.gold == value ) )
                {
                    lstSlot.Add( e_PriceType.gold );
                }
                break;
            }
        }

        for( int i =0; i < m_lstShopTabCashSlot.Count; ++i )
        {
            stShopTab tShopTab  = m_lstShopTabCashSlot[i];
            if( tShopTab.iItemIndex == iItemIndex )
            {
                if( !lstSlot.Exists( value => e_PriceType.cash == value ) )
                {
                    lstSlot.Add( e_PriceType.cash );
                }
                break;
            }
        }

        for( int i =0; i < m_lstShopTabHonerSlot.Count; ++i )
        {
            stShopTab tShopTab  = m_lstShopTabHonerSlot[i];
            if( tShopTab.iItemIndex == iItemIndex )
            {
                if( !lstSlot.Exists( value => e_PriceType.honer == value ) )
                {
                    lstSlot.Add( e_PriceType.honer );
                }
                break;
            }
        }

        for( int i =0; i < m_lstShopTabWinnerSlot.Count; ++i )
        {
            stShopTab tShopTab  = m_lstShopTabWinnerSlot[i];
            if( tShopTab.iItemIndex == iItemIndex )
            {
                if( !lstSlot.Exists( value => e_PriceType.winner == value ) )
                {
                    lstSlot.Add( e_PriceType.winner );
                }
                break;
            }
        }

        for( int i =0; i < m_lstShopTabChallengeSlot.Count; ++i )
        {
            stShopTab tShopTab  = m_lstShopTabChallengeSlot[i];
            if( tShopTab.iItemIndex == iItemIndex )
            {
                if( !lstSlot.Exists( value => e_PriceType.challenge == value ) )
                {
                    lstSlot.Add( e_PriceType.challenge );
                }
                break;
            }
        }

        return lstSlot;
    }

    /// <summary>
    /// Looks up a special entry by index. On a miss it returns the shared default field rather than
    /// a new record.
    /// </summary>
    public stShopPrice GetSpecialPrice( int iIndex )
    {
        if( dicSpecialPrice.ContainsKey( iIndex ) )
        {
            return dicSpecialPrice[iIndex];
        }

        return sShopPriceNull;
    }
}
