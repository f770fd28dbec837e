/*
 * Declares the native entry points into tidy.dll that HTMLParser uses, plus two managed helpers.
 * The calls follow a fixed order: tidyCreate, install the report filter, set options by numeric
 * id, tidyParseString, then walk from tidyGetHead or tidyGetRoot, and finally tidyRelease. Nodes
 * are walked with tidyGetChild followed by repeated tidyGetNext until a null pointer comes back.
 * Each tidyNodeIs* test returns an int, and callers treat any nonzero value as a match.
 * emphasisFilter decides which emphasised text is kept.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

/// <summary>
/// This attribute skips the code-access security stack walk on each of these native calls, which
/// are made for every node of a page.
/// </summary>
[SuppressUnmanagedCodeSecurity]
internal class Module
{
    /// <summary>
    /// Frees the document made by tidyCreate, so no node, attribute or buffer pointer taken from it
    /// may be used afterwards.
    /// </summary>
    [DllImport("tidy.dll")]
    public unsafe static extern void tidyRelease(_TidyDoc* pTD);

    /// <summary>
    /// Returns the next sibling, or null after the last one, which ends the loops in parseHead and
    /// parseNode.
    /// </summary>
    [DllImport("tidy.dll")]
    public static extern unsafe _TidyNode* tidyGetNext(_TidyNode* pTdn);

    [DllImport("tidy.dll")]
    public static extern unsafe _TidyAttr* tidyAttrGetHREF(_TidyNode* pTdn);

    [DllImport("tidy.dll")]
    public static extern unsafe int tidyNodeIsBASE(_TidyNode* pTdn);

    [DllImport("tidy.dll")]
    public static extern unsafe _TidyAttr* tidyAttrGetHTTP_EQUIV(_TidyNode* pTdn);

    [DllImport("tidy.dll")]
    public static extern unsafe _TidyAttr* tidyAttrGetCONTENT(_TidyNode* pTdn);

    /// <summary>
    /// Returns the attribute's raw character string, which HTMLParser turns into a managed string
    /// through TidyString.getString.
    /// </summary>
    [DllImport("tidy.dll")]
    public static extern unsafe sbyte* tidyAttrValue(_TidyAttr* pTdna);

    [DllImport("tidy.dll")]
    public static extern unsafe _TidyAttr* tidyAttrGetNAME(_TidyNode* pTdn);

    [DllImport("tidy.dll")]
    public static extern unsafe int tidyNodeIsMETA(_TidyNode* pTdn);

    [DllImport("tidy.dll")]
    public static extern unsafe _TidyNode* tidyGetChild(_TidyNode* pTdn);

    [DllImport("tidy.dll")]
    public static extern unsafe sbyte* tidyNodeGetName(_TidyNode* pTdn);

    [DllImport("tidy.dll")]
    public static extern unsafe int tidyNodeIsText(_TidyNode* pTdn);

    [DllImport("tidy.dll")]
    public static extern unsafe _TidyAttr* tidyAttrGetACTION(_TidyNode* pTdn);

    [DllImport("tidy.dll")]
    public static extern unsafe int tidyNodeIsFORM(_TidyNode* pTdn);

    [DllImport("tidy.dll")]
    public static extern unsafe int tidyNodeIsOPTION(_TidyNode* pTdn);

    [DllImport("tidy.dll")]
    public static extern unsafe int tidyNodeIsNOSCRIPT(_TidyNode* pTdn);

    [DllImport("tidy.dll")]
    public static extern unsafe int tidyNodeIsSTYLE(_TidyNode* pTdn);

    [DllImport("tidy.dll")]
    public static extern unsafe int tidyNodeIsINPUT(_TidyNode* pTdn);

    [DllImport("tidy.dll")]
    public static extern unsafe int tidyNodeIsSCRIPT(_TidyNode* pTdn);

    [DllImport("tidy.dll")]
    public static extern unsafe _TidyAttr* tidyAttrGetTYPE(_TidyNode* pTdn);

    [DllImport("tidy.dll")]
    public static extern unsafe int tidyNodeIsLINK(_TidyNode* pTdn);

    [DllImport("tidy.dll")]
    public static extern unsafe int tidyNodeIsAREA(_TidyNode* pTdn);

    [DllImport("tidy.dll")]
    public static extern unsafe _TidyAttr* tidyAttrGetSRC(_TidyNode* pTdn);

    [DllImport("tidy.dll")]
    public static extern unsafe int tidyNodeIsIMG(_TidyNode* pTdn);

    [DllImport("tidy.dll")]
    public static extern unsafe _TidyAttr* tidyAttrGetREL(_TidyNode* pTdn);

    [DllImport("tidy.dll")]
    public static extern unsafe int tidyNodeIsA(_TidyNode* pTdn);

    /// <summary>
    /// getNodeText calls tidyBufInit, then tidyNodeGetText, then tidyBufFree on one stack buffer,
    /// and the text must be copied out before the free.
    /// </summary>
    [DllImport("tidy.dll")]
    public static extern unsafe void tidyBufFree(_TidyBuffer* pTbuf);

    [DllImport("tidy.dll")]
    public static extern unsafe int tidyNodeGetText(_TidyDoc* pTDoc, _TidyNode* pTdn, _TidyBuffer* pTBuf);

    [DllImport("tidy.dll")]
    public static extern unsafe void tidyBufInit(_TidyBuffer* pTBuf);

    [DllImport("tidy.dll")]
    public static extern unsafe int tidyNodeIsTITLE(_TidyNode* pTdn);

    [DllImport("tidy.dll")]
    public static extern unsafe _TidyAttr* tidyAttrGetSTYLE(_TidyNode* pTdn);

    [DllImport("tidy.dll")]
    public static extern unsafe _TidyAttr* tidyAttrGetBACKGROUND(_TidyNode* pTdn);

    [DllImport("tidy.dll")]
    public static extern unsafe int tidyNodeIsSTRONG(_TidyNode* pTdn);
    [DllImport("tidy.dll")]
    public static extern unsafe int tidyNodeIsB(_TidyNode* pTdn);
    [DllImport("tidy.dll")]
    public static extern unsafe int tidyNodeIsH4(_TidyNode* pTdn);
    [DllImport("tidy.dll")]
    public static extern unsafe int tidyNodeIsH3(_TidyNode* pTdn);
    [DllImport("tidy.dll")]
    public static extern unsafe int tidyNodeIsH2(_TidyNode* pTdn);
    [DllImport("tidy.dll")]
    public static extern unsafe int tidyNodeIsH1(_TidyNode* pTdn);

    [DllImport("tidy.dll")]
    public static extern unsafe _TidyNode* tidyGetRoot(_TidyDoc* pTD);

    [DllImport("tidy.dll")]
    public static extern unsafe _TidyNode* tidyGetHead(_TidyDoc* pTDoc);

    /// <summary>
    /// parseFile treats a negative result as a failed parse and stops before reading the head or
    /// the root.
    /// </summary>
    [DllImport("tidy.dll")]
    public static extern unsafe int tidyParseString(_TidyDoc* pTD, sbyte* pcContent);

    /// <summary>
    /// Options are set by numeric id, such as TidyWrapLen, and parseFile treats a zero result as
    /// failure.
    /// </summary>
    [DllImport("tidy.dll")]
    public static extern unsafe int tidyOptSetInt(_TidyDoc* pTD, int optId, uint val);
    [DllImport("tidy.dll")]
    public static extern unsafe int tidyOptSetValue(_TidyDoc* pTD, int optId, sbyte* pcVal);

    [DllImport("tidy.dll")]
    public static extern unsafe sbyte* GetOptNameFromName(sbyte* optn);

    [DllImport("tidy.dll")]
    public static extern unsafe _TidyDoc* tidyCreate();

    /// <summary>
    /// Matches Tidy's report filter signature, so that the managed errorFilter can be handed to the
    /// library as a function pointer.
    /// </summary>
    public unsafe delegate int TidyReportFilter(_TidyDoc* tdoc, int lvl, uint line, uint col, sbyte* mssg);

    [DllImport("tidy.dll")]
    public static extern unsafe int tidySetReportFilter(_TidyDoc* pTD, TidyReportFilter filtCallback);

    // errorFilter as Tidy's report filter, kept here so that it is never collected
    public static unsafe TidyReportFilter errorFilterCallback = new TidyReportFilter(errorFilter);

    /// 
    /// This is used just capture errors even though they are not used
    /// 
    public static unsafe int errorFilter(_TidyDoc* t, int lvl, uint line, uint col, sbyte* msg)
    {
        // Returning 0 tells Tidy not to output the message, so parse reports are dropped.
        return 0;
    }

    /// 
    /// Use this if we find text emphasised with 
    /// strong, bold, or em tags(?)
    /// 
    public static bool emphasisFilter(string empText)
    {
        // Any text over 50 characters is rejected before its characters are checked, so a
        // 60-letter heading gives false.
        if (empText.Length > 50) // We don't want very long text
            return false;
        else
        {
            // There must be at least one number or letter
            for (int i = 0; i < empText.Length; ++i)
                if (Char.IsLetterOrDigit(empText, i))
                    return true;
        }
        // Reached for empty text, or for text of 50 characters or fewer with no letter or digit.
        // For example, "-- !" gives false, while "A!" returns true at its first character.
        return false;
    }
}
