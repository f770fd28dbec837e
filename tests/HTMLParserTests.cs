/*
 * Runs the Tidy based parser on files. The parse helper writes HTML to a temporary file and parses
 * it against a fixed page URL. It then calls Release and deletes the file. The tests then read
 * title, text, emphasis and out links, so these results stay readable after Release.
 */
using System.Collections;
using System.IO;
using _HTMLParser;
using Xunit;

public class HTMLParserTests
{
    static _HTMLParser.HTMLParser parse(string html, TWErrorCode expected)
    {
        string fileName = Path.GetTempFileName();
        File.WriteAllText(fileName, html);
        _HTMLParser.HTMLParser parser = new _HTMLParser.HTMLParser();
        Assert.Equal(expected, parser.parseFile(fileName, "http://example.com/dir/page.html"));
        parser.Release();
        File.Delete(fileName);
        return parser;
    }

    static string links(_HTMLParser.HTMLParser parser)
    {
        string str = "";
        foreach (OutlinkObject link in parser.getOutLinks())
            str += link.Type + " " + link.PartialUrl + " " + link.FullUrl + " " + link.BaseUrl + "\n";
        return str;
    }

    [Fact]
    public void GivesTitleAndText()
    {
        _HTMLParser.HTMLParser parser = parse("<html><head><title>The  title</title><style>p { }</style></head><body>"
            + "<p>First   line</p><script>var a;</script><noscript>no</noscript><div>Second <i>line</i></div>"
            + "<select><option>opt</option></select></body></html>", TWErrorCode.TW_NO_ERROR);
        Assert.Equal("The title", parser.getTitle());
        // Text inside style, script, noscript and select is left out. Text from separate elements
        // is joined with one space.
        Assert.Equal("First line Second line", parser.getText());
        // getTextNodes keeps each text piece apart, so "Second" and the italic "line" are separate
        // entries.
        Assert.Equal(new ArrayList { "First line", "Second", "line" }, parser.getTextNodes());
    }

    [Fact]
    public void GivesEmphasisText()
    {
        _HTMLParser.HTMLParser parser = parse("<title>t</title><h1>Head</h1><p><b>Bold</b> <strong>!!!</strong> <b>"
            + new string('x', 51) + "</b> <em>em</em> <b><i>Inner</i></b></p><h4>Four</h4><h5>Five</h5>", TWErrorCode.TW_NO_ERROR);
        // h1, h4, bold and bold-italic text are kept. Strong, em, h5, the 51-character bold run
        // and "!!!" are not.
        Assert.Equal("Head Bold Inner Four", parser.getEmphasisText());
    }

    [Fact]
    public void GivesTypedOutLinks()
    {
        _HTMLParser.HTMLParser parser = parse("<html><head><title>t</title><meta http-equiv=\"Refresh\" content=\"5; URL=next.html\">"
            + "<link rel=\"stylesheet\" href=\"/s.css\"><link rel=\"icon\" href=\"i.ico\"><script src=\"a.js\"></script></head>"
            + "<body background=\"bg.png\"><a href=\"b.html\">b</a><map name=\"m\"><area href=\"http://other.org/\" alt=\"o\"></map>"
            + "<img src=\"i.gif\" alt=\"i\"><form action=\"go\"><input type=\"image\" src=\"go.png\" alt=\"g\"></form>"
            + "<div style=\"background: url('d.png')\">d</div><a href=\"b.html\">again</a><a href=\"http://[bad\">x</a></body></html>",
            TWErrorCode.TW_NO_ERROR);
        // The base URL of every link is the page URL given to parseFile.
        string b = " http://example.com/dir/page.html\n";
        Assert.Equal("META_REFRESH next.html http://example.com/dir/next.html" + b
            + "CSS /s.css http://example.com/s.css" + b
            + "UNKNOWN i.ico http://example.com/dir/i.ico" + b
            + "JAVASCRIPT a.js http://example.com/dir/a.js" + b
            + "IMAGE bg.png http://example.com/dir/bg.png" + b
            + "HTML b.html http://example.com/dir/b.html" + b
            + "HTML http://other.org/ http://other.org/" + b
            + "IMAGE i.gif http://example.com/dir/i.gif" + b
            + "FORM_ACTION go http://example.com/dir/go" + b
            + "IMAGE go.png http://example.com/dir/go.png" + b
            + "IMAGE d.png http://example.com/dir/d.png" + b, links(parser));
    }

    [Fact]
    public void ResolvesLinksAgainstBaseHref()
    {
        _HTMLParser.HTMLParser parser = parse("<head><title>t</title><base target=\"_top\"><base href=\"http://base.org/x/\"></head><a href=\"y.html\">y</a>",
            TWErrorCode.TW_NO_ERROR);
        // The base tag without href is skipped. The href base replaces the page URL, both for
        // resolving links and as BaseUrl.
        Assert.Equal("HTML y.html http://base.org/x/y.html http://base.org/x/\n", links(parser));
    }

    /// <summary>
    /// noindex and none give TW_NO_INDEX with no text and no links. nofollow keeps the text but
    /// drops both links, and noimageindex drops only the image.
    /// </summary>
    [Theory]
    [InlineData("noindex", TWErrorCode.TW_NO_INDEX, 0)]
    [InlineData("none", TWErrorCode.TW_NO_INDEX, 0)]
    [InlineData("index, nofollow", TWErrorCode.TW_NO_ERROR, 0)]
    [InlineData("noimageindex", TWErrorCode.TW_NO_ERROR, 1)]
    [InlineData("all", TWErrorCode.TW_NO_ERROR, 2)]
    public void FollowsRobotsMeta(string robots, TWErrorCode expected, int links)
    {
        _HTMLParser.HTMLParser parser = parse("<head><title>t</title><meta name=\"ROBOTS\" content=\"" + robots + "\"></head>"
            + "<p>text <a href=\"a.html\">a</a><img src=\"i.gif\" alt=\"i\"></p>", expected);
        Assert.Equal(links, parser.getOutLinks().Count);
        Assert.Equal(expected == TWErrorCode.TW_NO_INDEX ? "" : "text a", parser.getText());
    }

    [Fact]
    public void MissingFileIsNotFound()
    {
        // A path that does not exist is reported as TW_FILE_NOT_FOUND through the return code.
        Assert.Equal(TWErrorCode.TW_FILE_NOT_FOUND, new _HTMLParser.HTMLParser().parseFile("/no/such/file.html", "http://example.com/"));
    }
}
