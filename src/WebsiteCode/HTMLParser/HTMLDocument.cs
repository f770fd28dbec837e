/*
 * Turns an HTML string into a tree of Node objects as soon as it is constructed. parse scans the
 * string once and builds a flat list of start tags, end tags and text nodes, dropping anything
 * that begins with "<!". It then puts that list under a made-up "root" tag and calls MakeTree,
 * which nests the nodes found between each matching start and end tag. The finished tree is
 * exposed through the public tree field.
 */
using System;
using System.Collections;


namespace HTMLParser
{
    public class HTMLDocument
    {
        private string html;//stores the html document
        public Node tree;// Stores the tree starting with the root node



        public HTMLDocument(string html)
        {
            this.html = html;
            // tree is only assigned inside parse, so it stays null until this call has run.
            parse();
        }

        // Builds a partial tree first containing nodes and subnodes
        private void parse()
        {
            ArrayList list = new ArrayList();
            int i = 0;
            while (i < html.Length)
            {
                while (i < html.Length && Char.IsWhiteSpace(html[i]))
                    i++;
                if (i >= html.Length)
                    break;
                if (html[i] == '<')
                {
                    i++;
                    while (html[i] == ' ')
                        i++;
                    bool isEndTag = false;
                    if (html[i] == '!')
                    {
                        while (html[i] != '>')
                            i++;
                        i++;
                    }
                    else
                    {
                        if (html[i] == '/')
                        {
                            i++;
                            isEndTag = true;
                        }

                        // Parse the tag name
                        int start = i;
                        // The tag name stops at whitespace or '>'. For example, "<a href=x>" gives
                        // the name "a" and the parameter text "href=x".
                        while (!Char.IsWhiteSpace(html[i]) && html[i] != '>')
                            i++;
                        string tagName = html.Substring(start, i - start);

                        // Parse the parameters
                        string parms = "";
                        if (html[i] != '>')
                        {
                            // Skips the single whitespace character that ended the tag name, so
                            // the parameters start after it.
                            start = i = i + 1;
                            while (html[i] != '>')
                                i++;
                            parms = html.Substring(start, i - start);
                        }
                        i++;

                        // Push a tag node
                        list.Add(Node.MakeTag(tagName, parms, isEndTag));
                    }
                }
                else
                {
                    // Move back past any whitespace chars
                    i--;
                    // Steps back over the whitespace skipped above, so the text keeps its leading
                    // whitespace. For example, "<b> x" gives " x", which MakeText later collapses
                    // to one space.
                    while (i >= 0 && Char.IsWhiteSpace(html[i]))
                        i--;
                    i++;

                    // Parse the text to the next tag
                    int start = i;
                    while (i < html.Length && html[i] != '<')
                        i++;
                    string text = html.Substring(start, i - start);

                    // Push a text node
                    list.Add(Node.MakeText(text));
                }
            }

            // Add a root node
            tree = Node.MakeTag("root", "", false);
            // Replaces root's empty child list with the flat list, which MakeTree then nests in
            // place.
            tree.SubNodes = list;
            tree.MakeTree();
        }
    }
}
