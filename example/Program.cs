using System;
using System.IO;
using _HTMLParser;

/// 
/// Prints the tree of the HTML file named on the command line, then what
/// the Tidy based parser finds in it: Example page.html [url]
/// 
class Program
{
    static void Main(string[] args)
    {
        // args[0] must name the HTML file: the tree is built from its text, and the Tidy parser
        // below reads the same file by path.
        printNode(new HTMLParser.HTMLDocument(File.ReadAllText(args[0])).tree, 0);

        _HTMLParser.HTMLParser parser = new _HTMLParser.HTMLParser();
        Console.WriteLine("parseFile: " + parser.parseFile(args[0], args.Length > 1 ? args[1] : "http://localhost/"));
        Console.WriteLine("Title: " + parser.getTitle());
        Console.WriteLine("Text: " + parser.getText());
        Console.WriteLine("Emphasis: " + parser.getEmphasisText());
        foreach (OutlinkObject link in parser.getOutLinks())
            Console.WriteLine("Link: " + link.Type + " " + link.PartialUrl + " " + link.FullUrl);
        parser.Release();
    }

    static void printNode(HTMLParser.Node node, int depth)
    {
        // Each level of depth indents two spaces, and text nodes print in quotes.
        if (node.Type == HTMLParser.Node.TAGTYPE)
            Console.WriteLine(new string(' ', 2 * depth) + node.Tag + node.ParamString);
        else
            Console.WriteLine(new string(' ', 2 * depth) + "\"" + node.Text + "\"");
        foreach (HTMLParser.Node sub in node.SubNodes)
            printNode(sub, depth + 1);
    }
}
