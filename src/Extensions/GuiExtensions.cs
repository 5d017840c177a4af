/*
 * Adds a RichTextBox helper that appends text in a chosen color: it selects the range just
 * appended, colors that range and then collapses the selection.
 */
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

namespace StreamApiTestClient.Extensions
{
    public static class GuiExtensions
    {
        public static void AppendText(this RichTextBox box, string text, Color color)
        {
            var start = box.TextLength;
            box.AppendText(text);
            var end = box.TextLength;

            // Textbox may transform chars, so (end-start) != text.Length
            box.Select(start, end - start);
            box.SelectionColor = color;
            box.SelectionLength = 0; // clear
        }
    }
}
