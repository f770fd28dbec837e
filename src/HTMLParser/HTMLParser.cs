using System;
using System.Text;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.VisualC;

using Utilities;

namespace _HTMLParser
{
    // TW Errors 
    public enum TWErrorCode
    {
        /// <summary>
        /// TW_NO_INDEX means the page parsed but its robots meta forbids indexing.
        /// </summary>
        TW_NO_INDEX = 5,
	    TW_CANT_PARSE_FILE = 4,
	    TW_CANT_SET_WRAPLEN = 3,
	    TW_CANT_SET_OPTS = 2,
	    TW_FILE_NOT_FOUND = 1,
	    TW_NO_ERROR = 0
    };
    
    public enum OutlinkType
    {
        HTML = 0,
        IMAGE = 1,
        CSS = 2,
        JAVASCRIPT = 3,
        FORM_ACTION = 4, 
        META_REFRESH = 5,
        UNKNOWN = 6
    }

    [Serializable]
    [MiscellaneousBits(1)]
    public class OutlinkObject
    {
        /// <summary>
        /// Partial urls are examples: images/test.gif
        /// </summary>
        public string PartialUrl;

        /// <summary>
        /// Full urls are examples: http://www.abc.com
        /// </summary>
        public string FullUrl;

        /// <summary>
        /// Base of the above url( )
        /// </summary>
        public string BaseUrl;

        public OutlinkType Type;      
    }

    /// <summary>
    /// This class has two important functions
    /// 1. Cleans up HTML, so that it is parsable
    /// 2. Parses using Nodes
    /// </summary>
    public class HTMLParser
    {
        /// <summary>
        /// Native document created by each parseFile call and freed only by Release.
        /// </summary>
        protected unsafe _TidyDoc* m_tdoc = null;

        protected ArrayList    m_arLinks = null; // Contains all the links that we found, external edges (weighted)
        protected StringBuilder m_sbText = null; // Contains all the text no up/tags. i.e. GetUnhitText
        protected string        m_strTitle = null; // Contains the title
        protected Uri           m_uriBaseUrl = null; // Base Link to this document
        protected Hashtable     m_htLinks = null; // Contains all the cited links
        /// <summary>
        /// Created in parseFile, not in the constructor.
        /// </summary>
        protected ArrayList     m_excerptList = null; // Array of excerpts

        // This contains emphasised text, all the text that we found using
        // the strong, bold, and em nodes
        protected StringBuilder m_strEmphasisText = null; // Emphasised text in html

        // Different options for web crawlers
        protected bool bIndex = false;
        protected bool bFollow = false;
        protected bool bGetImages = false;

        /// 
        /// Constructor for the parser
        /// 
        public HTMLParser()
        {
            m_sbText = new StringBuilder();
            m_htLinks = new Hashtable();
            m_arLinks = new ArrayList();
            m_strTitle = string.Empty;
            m_strEmphasisText = new StringBuilder();
        }

        // Tidy 5.6's TidyOptionId values (tidyenum.h)
        protected const int TidyCharEncoding = 8;
        protected const int TidyWrapLen = 92;

        /// 
        /// Parses the page saved in fileName, that was fetched from url
        /// 
        public unsafe TWErrorCode parseFile(string fileName, string url)
        {
            if (!File.Exists(fileName))
                return TWErrorCode.TW_FILE_NOT_FOUND;

            // The constructor throws on a relative or malformed url. The base must be absolute
            // because every link is resolved against it.
            m_uriBaseUrl = new Uri(url);
            m_excerptList = new ArrayList();
            // The flags are reset for every file, so robots settings from an earlier page never
            // carry over. Only a robots meta in the head turns them off.
            bIndex = bFollow = bGetImages = true;

            m_tdoc = Module.tidyCreate();
            Module.tidySetReportFilter(m_tdoc, Module.errorFilterCallback);

            // fixed pins the byte array so the pointer stays valid for the native call. A zero
            // result is taken as failure.
            fixed (byte* pEncoding = TidyString.getBytes("utf8"))
                if (Module.tidyOptSetValue(m_tdoc, TidyCharEncoding, (sbyte*)pEncoding) == 0)
                    return TWErrorCode.TW_CANT_SET_OPTS;
            // A wrap length of 0 turns off line wrapping, so node text comes back without inserted
            // line breaks.
            if (Module.tidyOptSetInt(m_tdoc, TidyWrapLen, 0) == 0)
                return TWErrorCode.TW_CANT_SET_WRAPLEN;

            // Only a negative result stops the parse. Positive results, which are warnings, still
            // produce a tree that is walked.
            fixed (byte* pHtml = TidyString.getBytes(File.ReadAllText(fileName)))
                if (Module.tidyParseString(m_tdoc, (sbyte*)pHtml) < 0)
                    return TWErrorCode.TW_CANT_PARSE_FILE;

            // The head must be read before the body walk: the base url, the robots flags and the
            // meta refresh link all apply to it. With noindex the body is never walked, so the
            // text, excerpts and body links stay empty.
            parseHead(Module.tidyGetHead(m_tdoc));
            if (!bIndex)
                return TWErrorCode.TW_NO_INDEX;

            parseNode(Module.tidyGetRoot(m_tdoc), false, false);
            return TWErrorCode.TW_NO_ERROR;
        }

        /// 
        /// Reads the base url, the robots options, a refresh and the title
        /// 
        protected unsafe void parseHead(_TidyNode* pHead)
        {
            string strRefresh = null;
            Uri uriBase;
            for (_TidyNode* pNode = Module.tidyGetChild(pHead); pNode != null; pNode = Module.tidyGetNext(pNode))
            {
                if (Module.tidyNodeIsBASE(pNode) != 0)
                {
                    // The base href is resolved against the page url, so a relative base works
                    // too. If it cannot be resolved, the page url stays the base.
                    if (Uri.TryCreate(m_uriBaseUrl, getValue(Module.tidyAttrGetHREF(pNode)), out uriBase))
                        m_uriBaseUrl = uriBase;
                }
                else if (Module.tidyNodeIsTITLE(pNode) != 0)
                    m_strTitle = getNodeText(Module.tidyGetChild(pNode));
                else if (Module.tidyNodeIsMETA(pNode) != 0)
                {
                    // Concatenating with "" turns a missing content into an empty string, so the
                    // ToLower and IndexOf calls below cannot throw.
                    string strRawContent = getValue(Module.tidyAttrGetCONTENT(pNode)) + "";
                    string strContent = strRawContent.ToLower();
                    // The position is found in the lowercased copy but cut from the raw one, so
                    // the url keeps its case. For "5; URL=/Next.html", iUrl is 3 and Substring(7)
                    // gives "/Next.html".
                    int iUrl = strContent.IndexOf("url=");
                    if (string.Compare(getValue(Module.tidyAttrGetNAME(pNode)), "robots", true) == 0)
                    {
                        // These are substring tests. "none" clears both index and follow, while
                        // "noindex, follow" clears only index.
                        bIndex = strContent.IndexOf("noindex") == -1 && strContent.IndexOf("none") == -1;
                        bFollow = strContent.IndexOf("nofollow") == -1 && strContent.IndexOf("none") == -1;
                        bGetImages = strContent.IndexOf("noimageindex") == -1;
                    }
                    else if (string.Compare(getValue(Module.tidyAttrGetHTTP_EQUIV(pNode)), "refresh", true) == 0 && iUrl != -1)
                        strRefresh = strRawContent.Substring(iUrl + 4).Trim();
                }
            }
            // The refresh is added after the loop, so a robots meta anywhere in the head decides
            // it. Only the last refresh found is kept.
            if (bFollow && strRefresh != null)
                addLink(strRefresh, OutlinkType.META_REFRESH);
        }

        /// 
        /// Walks the sub nodes, gathering their text, emphasis and links
        /// 
        protected unsafe void parseNode(_TidyNode* pParent, bool bSkipText, bool bEmphasis)
        {
            for (_TidyNode* pNode = Module.tidyGetChild(pParent); pNode != null; pNode = Module.tidyGetNext(pNode))
            {
                if (Module.tidyNodeIsText(pNode) != 0)
                {
                    if (bSkipText)
                        continue;
                    string strText = getNodeText(pNode);
                    if (strText.Length == 0)
                        continue;
                    // Pieces are joined by one space, with no leading space before the first.
                    m_sbText.Append(m_sbText.Length > 0 ? " " : "").Append(strText);
                    // Each non-empty, trimmed text node is kept separately, in document order.
                    m_excerptList.Add(strText);
                    if (bEmphasis && Module.emphasisFilter(strText))
                        m_strEmphasisText.Append(m_strEmphasisText.Length > 0 ? " " : "").Append(strText);
                    continue;
                }
                // A node's links are taken before its children are walked, so links come out in
                // document order.
                if (bFollow)
                    parseLinks(pNode);
                // Both flags are inherited by every descendant. Text inside script, style,
                // noscript, option or title is never collected; the title is read in parseHead
                // instead. Text inside strong, b or h1 to h4 counts as emphasis.
                parseNode(pNode, bSkipText || Module.tidyNodeIsSCRIPT(pNode) != 0 || Module.tidyNodeIsSTYLE(pNode) != 0
                    || Module.tidyNodeIsNOSCRIPT(pNode) != 0 || Module.tidyNodeIsOPTION(pNode) != 0 || Module.tidyNodeIsTITLE(pNode) != 0,
                    bEmphasis || Module.tidyNodeIsSTRONG(pNode) != 0 || Module.tidyNodeIsB(pNode) != 0 || Module.tidyNodeIsH1(pNode) != 0
                    || Module.tidyNodeIsH2(pNode) != 0 || Module.tidyNodeIsH3(pNode) != 0 || Module.tidyNodeIsH4(pNode) != 0);
            }
        }

        /// 
        /// Adds the out links of one node
        /// 
        protected unsafe void parseLinks(_TidyNode* pNode)
        {
            if (Module.tidyNodeIsA(pNode) != 0 || Module.tidyNodeIsAREA(pNode) != 0)
                addLink(getValue(Module.tidyAttrGetHREF(pNode)), OutlinkType.HTML);
            else if (Module.tidyNodeIsLINK(pNode) != 0)
                addLink(getValue(Module.tidyAttrGetHREF(pNode)), string.Compare(getValue(Module.tidyAttrGetREL(pNode)), "stylesheet", true) == 0 ? OutlinkType.CSS : OutlinkType.UNKNOWN);
            else if (Module.tidyNodeIsSCRIPT(pNode) != 0)
                addLink(getValue(Module.tidyAttrGetSRC(pNode)), OutlinkType.JAVASCRIPT);
            else if (Module.tidyNodeIsFORM(pNode) != 0)
                addLink(getValue(Module.tidyAttrGetACTION(pNode)), OutlinkType.FORM_ACTION);

            // noimageindex drops only image links. The link kinds above are already added.
            if (!bGetImages)
                return;
            if (Module.tidyNodeIsIMG(pNode) != 0 || (Module.tidyNodeIsINPUT(pNode) != 0 && string.Compare(getValue(Module.tidyAttrGetTYPE(pNode)), "image", true) == 0))
                addLink(getValue(Module.tidyAttrGetSRC(pNode)), OutlinkType.IMAGE);
            // background and style are checked on every element, not only on img.
            addLink(getValue(Module.tidyAttrGetBACKGROUND(pNode)), OutlinkType.IMAGE);
            // For style "background: url( 'img/a.png' )" group 1 is "img/a.png". The quotes are
            // optional and the match stops at a quote or ')'.
            foreach (Match match in Regex.Matches(getValue(Module.tidyAttrGetSTYLE(pNode)) + "", @"url\(\s*['""]?([^'"")]+)"))
                addLink(match.Groups[1].Value.Trim(), OutlinkType.IMAGE);
        }

        /// 
        /// Adds a link resolved against the base url, once for each full url
        /// 
        protected void addLink(string strPartialUrl, OutlinkType type)
        {
            Uri uriFull;
            if (!Uri.TryCreate(m_uriBaseUrl, strPartialUrl, out uriFull) || m_htLinks.ContainsKey(uriFull.AbsoluteUri))
                return;

            OutlinkObject link = new OutlinkObject();
            link.PartialUrl = strPartialUrl;
            link.FullUrl = uriFull.AbsoluteUri;
            link.BaseUrl = m_uriBaseUrl.AbsoluteUri;
            link.Type = type;
            // The hashtable is only for the duplicate check. m_arLinks keeps the order.
            m_htLinks[link.FullUrl] = link;
            m_arLinks.Add(link);
        }

        /// 
        /// Gets the value of an attribute, null if there is none
        /// 
        protected unsafe string getValue(_TidyAttr* pAttr)
        {
            return TidyString.getString(Module.tidyAttrValue(pAttr));
        }

        /// 
        /// Gets the text of a node through libTidy, trimmed
        /// 
        protected unsafe string getNodeText(_TidyNode* pNode)
        {
            _TidyBuffer buf;
            // The buffer must be initialised before tidy fills it and freed after use. The string
            // is built before tidyBufFree runs.
            Module.tidyBufInit(&buf);
            // This needs m_tdoc, so it only works between parseFile and Release.
            Module.tidyNodeGetText(m_tdoc, pNode, &buf);
            string strText = TidyString.getString(&buf).Trim();
            Module.tidyBufFree(&buf);
            return strText;
        }

        /// 
        /// This function releases all the memory that is allocated by libTidy
        /// 
        public unsafe bool Release()
        {
            // After this, m_tdoc and every node pointer from it must not be used. Text, title and
            // links already gathered stay readable.
            Module.tidyRelease(m_tdoc);
            return true;
        }

        /// 
        /// Gets all the out links
        /// 
        public ArrayList getOutLinks()
        {
            return m_arLinks;
        }

        /// 
        /// Gets the text
        /// 
        public string getText()
        {
            return m_sbText.ToString();
        }

        /// 
        /// Gets the title
        /// 
        public string getTitle()
        {
            return m_strTitle;
        }

        public ArrayList getTextNodes()
        {
            return m_excerptList;
        }

        public string getEmphasisText()
        {
            return m_strEmphasisText.ToString();
        }
    }
}
