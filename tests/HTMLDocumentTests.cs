/*
 * Checks the tree that HTMLDocument builds from a string: a single node tagged "root" holding tag
 * nodes and text nodes. The tests show that whitespace runs become one space, that br and img get
 * no sub nodes, that every attribute is written into ParamString as ` name = "value"`, and that
 * empty input gives a bare root.
 */
using HTMLParser;
using Xunit;

public class HTMLDocumentTests
{
    /// <summary>
    /// The cast lets each entry of SubNodes be read as a Node, so tests can chain calls down the
    /// tree.
    /// </summary>
    static Node sub(Node node, int i)
    {
        return (Node)node.SubNodes[i];
    }

    [Fact]
    public void ParsesPageIntoTree()
    {
        Node root = new HTMLDocument("<!DOCTYPE html>\n<html><head><title>A   page</title></head>\n<!-- note -->"
            + "<body><p>Hi   <b>you</b> all</p><br>after \n\t br<img src=\"a.gif\"><table><tr><td>x</td></tr></table></body></html>").tree;

        Assert.Equal("root", root.Tag);
        Node html = sub(root, 0);
        // The doctype and the comment give no nodes, so html is the root's only sub node.
        Assert.Single(root.SubNodes);
        Assert.Equal(new[] { "head", "body" }, new[] { sub(html, 0).Tag, sub(html, 1).Tag });
        Assert.Equal("A page", sub(sub(sub(html, 0), 0), 0).Text);

        Node body = sub(html, 1);
        // The five are p, br, the text after br, img and table.
        Assert.Equal(5, body.SubNodes.Count);
        Node p = sub(body, 0);
        // The b element is a tag node, so its Text is null; "Hi   " collapses to "Hi ".
        Assert.Equal(new[] { "Hi ", null, " all" }, new[] { sub(p, 0).Text, sub(p, 1).Text, sub(p, 2).Text });
        Assert.Equal("you", sub(sub(p, 1), 0).Text);
        Assert.Equal("br", sub(body, 1).Tag);
        Assert.Empty(sub(body, 1).SubNodes);
        // The run of space, newline, tab and space collapses to one space.
        Assert.Equal("after br", sub(body, 2).Text);
        Assert.Equal(Node.TEXTTYPE, sub(body, 2).Type);
        Assert.Equal("img", sub(body, 3).Tag);
        Assert.Empty(sub(body, 3).SubNodes);
        // The path is table, tr, td, then text, with no tbody between table and tr.
        Assert.Equal("x", sub(sub(sub(sub(body, 4), 0), 0), 0).Text);
    }

    [Fact]
    public void ParsesTextAtEitherEnd()
    {
        Node root = new HTMLDocument(" Hello <b>you</b> all").tree;
        // Text before the first tag and after the last keeps its leading and trailing spaces.
        Assert.Equal(new[] { " Hello ", null, " all" }, new[] { sub(root, 0).Text, sub(root, 1).Text, sub(root, 2).Text });
    }

    [Fact]
    public void ParsesValuelessParamsSlashAndWhitespace()
    {
        Node root = new HTMLDocument("<input checked name=c value= ><img src=\"a.gif\" /><p class=\"x\"  >").tree;
        string parms = sub(root, 0).ParamString;
        // A valueless "checked" and a "value=" with nothing after it both get an empty quoted
        // value.
        Assert.Contains(" checked = \"\"", parms);
        Assert.Contains(" name = \"c\"", parms);
        Assert.Contains(" value = \"\"", parms);
        // Counting the " = " separators shows exactly three parameters, so the trailing space adds
        // none.
        Assert.Equal(3, parms.Split(" = ").Length - 1);
        Assert.Equal(" src = \"a.gif\"", sub(root, 1).ParamString);
        Assert.Equal(" class = \"x\"", sub(root, 2).ParamString);

        // Newlines inside a tag separate parameters the same way spaces do.
        Node a = sub(new HTMLDocument("<a\n href=\"x\"\n class=y\n>link</a>").tree, 0);
        Assert.Equal("a", a.Tag);
        Assert.Contains(" class = \"y\"", a.ParamString);
        Assert.Equal("link", sub(a, 0).Text);
    }

    [Fact]
    public void EmptyStringGivesBareRoot()
    {
        Node root = new HTMLDocument("").tree;
        Assert.Equal("root", root.Tag);
        Assert.Empty(root.SubNodes);
    }

    [Fact]
    public void ParamStringGivesEveryAttribute()
    {
        string parms = sub(new HTMLDocument("<table border=1 class=\"a b\" id='t' title='say \"hi\"'></table>").tree, 0).ParamString;
        Assert.Contains(" border = \"1\"", parms);
        Assert.Contains(" class = \"a b\"", parms);
        Assert.Contains(" id = \"t\"", parms);
        // A value that holds double quotes is written in single quotes, while 't' is rewritten in
        // double quotes.
        Assert.Contains(" title = 'say \"hi\"'", parms);
        Assert.Equal(4, parms.Split(" = ").Length - 1);
    }
}
