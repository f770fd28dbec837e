using System;
using System.Collections;


namespace HTMLParser
{
    /// <summary>
    /// A parsed HTML token: either a tag (TAGTYPE, with Tag, parameters and IsEndTag) or a text run
    /// (TEXTTYPE).
    /// </summary>
    public class Node
    {
        public const int TAGTYPE = 1;
        public const int TEXTTYPE = 2;

        private int nodeType; // Stores if node is a TAGTYPE or a TEXTTYPE
        private string type; // If it is a TAGTYPE then this string holds the type ie HTML,HTML or BODY
        private string text;  // If it is a TEXTTYPE then this string holds the text value
        private Hashtable param = new Hashtable(); // Hashtable id for each parameter value  
        private bool isEndTag; // detrmines if the node is an end-tag >'



        private ArrayList subNodes = new ArrayList(); //Contains subnodes



        private Node() { }

        public bool IsEndTag { get { return isEndTag; } }
        public int Type { get { return nodeType; } }
        public string Tag { get { return type; } }
        public string Text { get { return text; } }
        public ArrayList SubNodes { get { return subNodes; } set { subNodes = value; } } //you need this one to build the tree inside a tree

        // Returns the whole list of parameters
        public string ParamString
        {
            get
            {
                string str = "";
                foreach (string key in param.Keys)
                {
                    string val = (string)param[key];
                    // Values holding a double quote are wrapped in single quotes. Pairs come out
                    // in Hashtable order, not source order.
                    if (val.IndexOf('"') == -1)
                        str += " " + key + " = \"" + val + "\"";
                    else
                        str += " " + key + " = '" + val + "'";
                }
                return str;
            }
        }

        // Parses all the paramaters in the "key=value" form into the hashtable
        private void parseParams(string parms)
        {
            for (int i = 0; i < parms.Length; i++)
            {
                // Move past any whitespace chars and a closing "/"
                while (i < parms.Length && (Char.IsWhiteSpace(parms, i) || parms[i] == '/'))
                    i++;
                if (i == parms.Length)
                    break;

                // Parse the parm name
                int start = i;
                while (i < parms.Length && !Char.IsWhiteSpace(parms, i) && parms[i] != '=')
                    i++;
                string key = parms.Substring(start, i - start);

                // Move to the next "=" symbol, a parm without one has an empty value
                while (i < parms.Length && Char.IsWhiteSpace(parms, i)) i++;
                if (i == parms.Length || parms[i] != '=')
                {
                    param[key] = "";
                    // i now sits on the next key's first char or at the end; step back so the
                    // loop's i++ lands on it.
                    i--;
                    continue;
                }
                i++;

                // Move past any whitespace chars
                while (i < parms.Length && Char.IsWhiteSpace(parms, i))
                    i++;

                // Parse the value
                start = i;
                // A space delimiter marks an unquoted value that ends at any whitespace; a quoted
                // value ends at its matching quote, which the loop's i++ then skips.
                char delimiter = ' ';
                if (i < parms.Length && (parms[i] == '"' || parms[i] == '\''))
                {
                    start++;
                    delimiter = parms[i];
                    i++;
                }
                while (i != parms.Length && parms[i] != delimiter && !(delimiter == ' ' && Char.IsWhiteSpace(parms, i)))
                    i++;
                string value = parms.Substring(start, i - start);

                // No need to use add, this way
                // it will work even if the key
                // already exists.
                param[key] = value;
            }
        }

        public static Node MakeTag(string type, string parms, bool endTag)
        {
            Node node = new Node();
            node.nodeType = Node.TAGTYPE;
            node.type = type;
            node.parseParams(parms);
            node.isEndTag = endTag;
            return node;
        }

        /// <summary>
        /// Each whitespace run keeps only its first char, so a lone tab stays as is, e.g. "a
        /// \r\n\tb" becomes "a b".
        /// </summary>
        public static Node MakeText(string text)
        {
            Node node = new Node();

            // Replace newlines with a single space
            text = text.Replace("\r\n", " ");

            // Replace groups of whitespace 
            // chars with a single space char
            for (int i = 0; i < text.Length - 1; i++)
                while (i < text.Length - 1 && Char.IsWhiteSpace(text, i) && Char.IsWhiteSpace(text, i + 1))
                    text = text.Remove(i + 1, 1);

            node.text = text;
            node.nodeType = Node.TEXTTYPE;
            return node;
        }

        // This method builds the final tree from the data given by
        // the HTMLDocument class
        public void MakeTree()
        {
            // Moves the nodes after each start tag, up to its matching end tag of the same
            // case-sensitive name, into that tag and drops the end tag. A start tag with no match
            // gets no children and the nodes after it stay siblings.
            for (int i = 0; i < subNodes.Count; i++)
            {
                Node node = (Node)subNodes[i];
                if (node.Type != Node.TAGTYPE)
                    continue;

                // Ignore ending tags
                if (node.isEndTag)
                    continue;

                // Find the ending tag
                int count = 1; // We've got one open tag already
                // count tracks nesting of same-named tags, so <div><div></div></div> pairs the
                // outer start with the last end.
                for (int j = i + 1; j < subNodes.Count; j++)
                {
                    Node nd = (Node)subNodes[j];
                    if (nd.Tag != node.Tag)
                        continue;
                    if (nd.isEndTag)
                        count--;
                    else
                        count++;
                    if (count == 0)
                    {
                        // Take all the nodes in between these two tags
                        // and make them a child of the current node

                        // Index of the new end tag is j-1 while 
                        // i+1 is the index of the node to use as sub
                        for (int k = i + 1; k < j; k++)
                        {
                            // Always index i+1: each RemoveAt shifts the rest left, so this moves
                            // the j-i-1 in-between nodes in order; e.g. i=0, j=3 moves nodes 1 and
                            // 2, leaving the end tag at 1.
                            node.subNodes.Add(subNodes[i + 1]);
                            subNodes.RemoveAt(i + 1);
                        }

                        // Remove the ending tag
                        subNodes.RemoveAt(i + 1);

                        // Make a tree of the current node
                        node.MakeTree();

                        // Break out of the loop
                        break;
                    }
                }
            }
        }
    }
}
