/*
 * Lets a TextBlock show text with simple inline formatting and clickable links through the
 * attached FormattedText property. On each change the callback wraps the string between ba.bp.Z()
 * and ba.bp.z(), checks that every nested element is one of the listed inline tags with no
 * attributes, loads the result with XamlReader as a Span, and turns matches of urlExpression in
 * its runs into Hyperlinks that pass the address to Process.Start. If the check or any load step
 * fails, the text is escaped and loaded again as plain content without links.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Xml;
using System.Windows.Navigation;
using System.Security;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace Arsenal.Core.Utils
{
    public class TextBlockExt
    {
        private static Regex urlExpression = new Regex(ba.bp.aA(), RegexOptions.Compiled);

        /// <summary>
        /// AffectsMeasure makes the TextBlock re-measure when the text changes.
        /// </summary>
        public static readonly DependencyProperty FormattedTextProperty =
            DependencyProperty.RegisterAttached(
                ba.bp.aa(),
                typeof(string),
                typeof(TextBlockExt),
                new FrameworkPropertyMetadata(
                    string.Empty,
                    FrameworkPropertyMetadataOptions.AffectsMeasure,
                    OnFormattedTextChanged));

        public static void SetFormattedText(DependencyObject textBlock, string value)
        {
            textBlock.SetValue(FormattedTextProperty, value);
        }

        public static string GetFormattedText(DependencyObject textBlock)
        {
            return (string)textBlock.GetValue(FormattedTextProperty);
        }

        private static void OnFormattedTextChanged(
            DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            TextBlock textBlock = dependencyObject as TextBlock;


            if (textBlock == null)
                return;

            string content = e.NewValue as string ?? string.Empty;
            var xaml = ba.bp.Z() + content + ba.bp.z();

            // Inlines are cleared before parsing, so if both attempts fail the TextBlock ends up
            // empty.
            textBlock.Inlines.Clear();

            using (XmlReader reader = XmlReader.Create(new StringReader(xaml)))
            {
                try
                {
                    // Only text and plain inline formatting go to the XAML loader; other markup is shown as text.
                    if (!IsInlineMarkup(xaml))
                        throw new XmlException();
                    var span = (Span)XamlReader.Load(reader);
                    ApplyFormatting(span);
                    textBlock.Inlines.Add(span);
                }
                catch
                {
                    // Any failure lands here, including malformed XML, the tag check, a failed
                    // cast to Span, or a UriFormatException from ApplyFormatting; escaping turns
                    // markup characters into entities so the content loads as literal text, and no
                    // links are added on this path.
                    content = SecurityElement.Escape(content);
                    xaml = ba.bp.Z() + content + ba.bp.z();
                    using (XmlReader reader2 = XmlReader.Create(new StringReader(xaml)))
                    {
                        try
                        {
                            var span = (Span)XamlReader.Load(reader2);
                            textBlock.Inlines.Add(span);
                        }
                        catch
                        {
                        }
                    }
                }
            }


        }

        private static readonly string[] inlineTags = { "Span", "Run", "Bold", "Italic", "Underline", "LineBreak", "Hyperlink" };

        private static bool IsInlineMarkup(string xaml)
        {
            // The root wrapper sits at depth 0 and is not checked; any deeper element with
            // attributes or a name outside inlineTags fails the check. Malformed input makes Read
            // throw, which the caller's catch handles.
            using (XmlReader reader = XmlReader.Create(new StringReader(xaml)))
                while (reader.Read())
                    if (reader.NodeType == XmlNodeType.Element && reader.Depth > 0
                        && (reader.HasAttributes || Array.IndexOf(inlineTags, reader.Name) < 0))
                        return false;
            return true;
        }

        private static void ApplyFormatting(Inline item)
        {
            Span span = item as Span;
            if (span == null)
                return;

            // Replacements are collected first and applied after the loop, so the span's
            // collection is rebuilt in one pass instead of being edited while its runs are
            // scanned.
            var replaceList = new Dictionary<Inline, List<Inline>>();
            var inlineList = new List<Inline>(span.Inlines);
            foreach (var inline in inlineList)
            {
                Run run;
                switch (inline)
                {
                    // Existing Hyperlinks are left as they are, so links are not nested.
                    case Hyperlink _link:
                        continue;

                    case Run _run:
                        run = _run;
                        break;

                    // Other inlines recurse: Bold, Italic, Underline and Span derive from Span and
                    // get their runs scanned, while others such as LineBreak return at once.
                    default:
                        ApplyFormatting(inline);
                        continue;
                }

                if (!urlExpression.IsMatch(run.Text))
                    continue;

                var inlineItemList = ApplyRunFormatting(run);
                replaceList.Add(run, inlineItemList);
            }

            if (!replaceList.Any())
                return;

            // The span is rebuilt in the original order, with each replaced run's pieces placed
            // where the run was.
            var temp = new List<Inline>(span.Inlines);
            span.Inlines.Clear();
            foreach (var inline in temp)
            {
                if (replaceList.ContainsKey(inline))
                    span.Inlines.AddRange(replaceList[inline]);
                else
                    span.Inlines.Add(inline);
            }
        }

        static List<Inline> ApplyRunFormatting(Run run)
        {
            var resultInlineList = new List<Inline>();
            string text = run.Text;

            // Splits the run text around each match: for "a X b Y" with matches X and Y it yields
            // Run("a "), a link for X, Run(" b ") and a link for Y. The loop ends when no match
            // remains, adding any tail text.
            while (true)
            {
                if (!urlExpression.IsMatch(text))
                {
                    if (!string.IsNullOrEmpty(text))
                        resultInlineList.Add(new Run(text));

                    break;
                }

                Match m = urlExpression.Match(text);

                if (m.Index > 0)
                {
                    var item = new Run(text.Substring(0, m.Index));
                    resultInlineList.Add(item);
                }

                var link = new Hyperlink()
                {
                    NavigateUri = new Uri(m.Value)
                };
                // The link cannot take keyboard focus.
                link.Focusable = false;

                link.Inlines.Add(m.Value);
                link.RequestNavigate += HyperlinkRequestNavigate;

                resultInlineList.Add(link);

                text = text.Substring(m.Index + m.Length);
            }

            return resultInlineList;
        }

        private static void HyperlinkRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // Any failure to launch is swallowed, so clicking a link never throws into the UI.
                Process.Start(e.Uri.ToString());
            }
            catch { }
        }
    }
}
