/*
 * Provides the shared step that appends a tab-indented entry, ending with a newline, just before
 * the closing head tag.
 */
using System;
using System.Text.RegularExpressions;

namespace Telerik.KendoUI.Mvc.VSX.MasterPageProcessing.Updater
{
    public abstract class HtmlUpdaterBase
    {
        private readonly Regex htmlHeadTagDetector;

        public HtmlUpdaterBase()
        {
            // The lazy groups stop at the first </head> after each opening tag. IgnoreCase also
            // accepts <HEAD>.
            htmlHeadTagDetector = new Regex(
                @"(<head[^>]*?>)(?<ParentTagContent>.*?)(</head>)",
                RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
        }

        protected Regex HtmlHeadTagDetector
        {
            get { return this.htmlHeadTagDetector; }
        }

        protected void AddContentEntry(ref string rawContent, string entry)
        {
            string indentedEntry = string.Format("\t{0}{1}", entry, Environment.NewLine);
            // The doubled braces leave ${ParentTagContent} for Regex.Replace, which rebuilds the
            // opening tag, the existing content, the entry and the closing tag.
            string replacement = string.Format("$1${{ParentTagContent}}{0}$2", indentedEntry);
            // Replace changes every matched head element. A page with no head element is returned
            // unchanged.
            rawContent = HtmlHeadTagDetector.Replace(rawContent, replacement);
        }
    }
}
