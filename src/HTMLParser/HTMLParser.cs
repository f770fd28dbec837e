using System;
using System.Text;
using System.Collections;
using Microsoft.VisualC;

using Utilities;

namespace _HTMLParser
{
    // TW Errors 
    public enum TWErrorCode
    {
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
        protected unsafe _TidyDoc* m_tdoc = null;

        protected ArrayList    m_arLinks = null; // Contains all the links that we found, external edges (weighted)
        protected StringBuilder m_sbText = null; // Contains all the text no up/tags. i.e. GetUnhitText
        protected string        m_strTitle = null; // Contains the title
        protected Uri           m_uriBaseUrl = null; // Base Link to this document
        protected Hashtable     m_htLinks = null; // Contains all the cited links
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

        /// 
        /// This function releases all the memory that is allocated by libTidy
        /// 
        public unsafe bool Release()
        {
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
