using GuiElements.Dialogs.BaseDialogControls;
using Xunit;

namespace GuiElements.Tests
{
    public class HtmlToXamlConverterTests
    {
        private const string Ns = "xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"";

        [Fact]
        public void Error_details_html_becomes_a_flow_document()
        {
            string xaml = HtmlToXamlConverter.ConvertHtmlToXaml(
                "<html><head><title>x</title></head><body><h1>Read error</h1><p>File <b>a.dwg</b> &amp; <a href=\"http://help/1\">help</a><br>line 2</p>" +
                "<ul><li>first</li><li>second</li></ul></body></html>", true);

            Assert.Equal("<FlowDocument " + Ns + ">" +
                "<Paragraph FontWeight=\"Bold\"><Run>Read error</Run></Paragraph>" +
                "<Paragraph><Run>File </Run><Bold><Run>a.dwg</Run></Bold><Run> &amp; </Run><Hyperlink NavigateUri=\"http://help/1\"><Run>help</Run></Hyperlink><LineBreak /><Run>line 2</Run></Paragraph>" +
                "<List><ListItem><Paragraph><Run>first</Run></Paragraph></ListItem><ListItem><Paragraph><Run>second</Run></Paragraph></ListItem></List>" +
                "</FlowDocument>", xaml);
        }

        [Fact]
        public void Loose_text_gets_a_paragraph_and_unclosed_tags_do_not_break_it()
        {
            string xaml = HtmlToXamlConverter.ConvertHtmlToXaml("plain <i>text</b> <script>alert(1)</script>end", false);

            Assert.Equal("<Section " + Ns + "><Paragraph><Run>plain </Run><Italic><Run>text</Run><Run> </Run><Run>end</Run></Italic></Paragraph></Section>", xaml);
        }
    }
}
