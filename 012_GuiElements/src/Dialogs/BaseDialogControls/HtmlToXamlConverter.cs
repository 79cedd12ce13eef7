using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace GuiElements.Dialogs.BaseDialogControls
{
    /// <summary>
    /// Turns the plain HTML of an error description into FlowDocument XAML for XamlReader: p, div and
    /// h1-h6 become paragraphs, ul/ol/li lists, br line breaks, b/strong, i/em, u, span/font and a
    /// (href) the matching inlines. Other tags are dropped with their text kept, except the text of
    /// head, title, script and style.
    /// </summary>
    public static class HtmlToXamlConverter
    {
        private static readonly XNamespace Ns = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly Regex Tokens = new Regex(@"<!--.*?-->|<(/?)([a-zA-Z][a-zA-Z0-9]*)([^>]*?)(/?)>|([^<]+)", RegexOptions.Singleline);
        private static readonly Regex Href = new Regex(@"href\s*=\s*[""']?([^""'\s>]+)", RegexOptions.IgnoreCase);
        private static readonly Regex Spaces = new Regex(@"\s+");
        private static readonly Dictionary<string, string> InlineTags = new Dictionary<string, string>
        {
            { "b", "Bold" }, { "strong", "Bold" }, { "i", "Italic" }, { "em", "Italic" }, { "u", "Underline" },
            { "span", "Span" }, { "font", "Span" }, { "a", "Hyperlink" },
        };
        private static readonly string[] BlockTags = { "p", "div", "h1", "h2", "h3", "h4", "h5", "h6" };
        private static readonly string[] SkippedTags = { "head", "title", "script", "style" };

        /// <param name="asFlowDocument">true: the root is a FlowDocument, false: a Section.</param>
        public static string ConvertHtmlToXaml(string htmlString, bool asFlowDocument)
        {
            var root = new XElement(Ns + (asFlowDocument ? "FlowDocument" : "Section"));
            var blocks = new Stack<XElement>();
            var inlines = new Stack<XElement>();
            string skipping = null;
            blocks.Push(root);

            foreach (Match m in Tokens.Matches(htmlString ?? string.Empty))
            {
                if (m.Groups[5].Success)
                {
                    if (skipping != null)
                        continue;
                    var text = Spaces.Replace(WebUtility.HtmlDecode(m.Value), " ");
                    if (text.Trim().Length == 0 && inlines.Count == 0)
                        continue;
                    EnsureParagraph(blocks, inlines).Add(new XElement(Ns + "Run", text));
                    continue;
                }
                if (!m.Groups[2].Success)
                    continue;

                var name = m.Groups[2].Value.ToLowerInvariant();
                bool isEnd = m.Groups[1].Value == "/";
                if (skipping != null)
                {
                    if (isEnd && name == skipping)
                        skipping = null;
                    continue;
                }
                if (SkippedTags.Contains(name))
                {
                    if (!isEnd && m.Groups[4].Value != "/")
                        skipping = name;
                    continue;
                }

                if (name == "br")
                {
                    EnsureParagraph(blocks, inlines).Add(new XElement(Ns + "LineBreak"));
                }
                else if (BlockTags.Contains(name))
                {
                    inlines.Clear();
                    if (!isEnd)
                    {
                        var paragraph = new XElement(Ns + "Paragraph");
                        if (name[0] == 'h')
                            paragraph.SetAttributeValue("FontWeight", "Bold");
                        AddBlock(blocks, paragraph);
                        inlines.Push(paragraph);
                    }
                }
                else if (name == "ul" || name == "ol")
                {
                    inlines.Clear();
                    if (isEnd)
                    {
                        while (blocks.Count > 1 && blocks.Pop().Name.LocalName != "List")
                        {
                        }
                    }
                    else
                    {
                        var list = new XElement(Ns + "List");
                        if (name == "ol")
                            list.SetAttributeValue("MarkerStyle", "Decimal");
                        AddBlock(blocks, list);
                        blocks.Push(list);
                    }
                }
                else if (name == "li")
                {
                    inlines.Clear();
                    if (blocks.Peek().Name.LocalName == "ListItem")
                        blocks.Pop();
                    if (!isEnd)
                    {
                        var item = new XElement(Ns + "ListItem");
                        AddBlock(blocks, item);
                        blocks.Push(item);
                    }
                }
                else if (InlineTags.TryGetValue(name, out var xamlName))
                {
                    if (isEnd)
                    {
                        if (inlines.Any(e => e.Name.LocalName == xamlName))
                        {
                            while (inlines.Pop().Name.LocalName != xamlName)
                            {
                            }
                        }
                    }
                    else
                    {
                        var element = new XElement(Ns + xamlName);
                        var href = Href.Match(m.Groups[3].Value);
                        if (name == "a" && href.Success)
                            element.SetAttributeValue("NavigateUri", WebUtility.HtmlDecode(href.Groups[1].Value));
                        EnsureParagraph(blocks, inlines).Add(element);
                        if (m.Groups[4].Value != "/")
                            inlines.Push(element);
                    }
                }
            }
            return root.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// A List takes only ListItems, so a block met directly inside a list opens an item.
        /// </summary>
        private static void AddBlock(Stack<XElement> blocks, XElement block)
        {
            if (blocks.Peek().Name.LocalName == "List" && block.Name.LocalName != "ListItem")
            {
                var item = new XElement(Ns + "ListItem");
                blocks.Peek().Add(item);
                blocks.Push(item);
            }
            blocks.Peek().Add(block);
        }

        private static XElement EnsureParagraph(Stack<XElement> blocks, Stack<XElement> inlines)
        {
            if (inlines.Count == 0)
            {
                var paragraph = new XElement(Ns + "Paragraph");
                AddBlock(blocks, paragraph);
                inlines.Push(paragraph);
            }
            return inlines.Peek();
        }
    }
}
