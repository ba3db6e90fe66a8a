/*
 * Turns typed text in a rich text box into tokens drawn by a template. After each text change, the
 * text before the caret in its run goes to TokenMatcher. A non-null result replaces that text with
 * an inline container whose ContentPresenter shows the result through TokenTemplate and keeps the
 * text, minus a trailing semicolon, as its Tag. Tags reads those tags back, and it rebuilds the
 * document from a list by sending each entry through the same replacement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace BlackScreenDesktopWPF.Tokenizer
{
    public class TokenizingControl : RichTextBox
    {
        public static readonly DependencyProperty TokenTemplateProperty = DependencyProperty.Register(
            "TokenTemplate", typeof (DataTemplate), typeof (TokenizingControl));

        public DataTemplate TokenTemplate
        {
            get { return (DataTemplate) GetValue(TokenTemplateProperty); }
            set { SetValue(TokenTemplateProperty, value); }
        }

        /// <summary>
        /// Receives raw text such as "ab;" and returns the token object, or null to leave the text
        /// plain. While it is unset, no replacement happens.
        /// </summary>
        public Func<string, object> TokenMatcher { get; set; }

        public TokenizingControl()
        {
            TextChanged += OnTokenTextChanged;
        }

        private void OnTokenTextChanged(object sender, TextChangedEventArgs e)
        {
            // Only the part of the current run before the caret is read, so text after the caret
            // or in other runs is not matched.
            string text = CaretPosition.GetTextInRun(LogicalDirection.Backward);

            ReplaceTextWithToken(text);
        }

        private void ReplaceTextWithToken(string text)
        {
            if (TokenMatcher == null)
            {
                return;
            }

            object token = TokenMatcher(text);

            if (token != null)
            {
                ReplaceTextWithToken(text, token);
            }
        }

        public IEnumerable<string> Tags
        {
            get
            {
                // Reads only the paragraph holding the caret, so tokens in other paragraphs are
                // not returned.
                var paragraph = CaretPosition.Paragraph;

                var tags = new List<string>();

                if (paragraph == null)
                {
                    return tags;
                }

                var tokenContainers = paragraph.Inlines.OfType<InlineUIContainer>();

                foreach (var tokenContainer in tokenContainers)
                {
                    var contentPresenter = tokenContainer.Child as ContentPresenter;

                    if (contentPresenter == null)
                    {
                        continue;
                    }

                    var tag = contentPresenter.Tag as string;

                    if (!string.IsNullOrEmpty(tag))
                    {
                        tags.Add(tag);
                    }
                }

                return tags;
            }
            set
            {
                Document.Blocks.Clear();

                foreach(string tag in value)
                {
                    // The semicolon mimics a typed separator that CreateTokenContainer strips
                    // again, so the tag "ab" round-trips as "ab".
                    string text = tag + ";";

                    AppendText(text);

                    // An entry for which TokenMatcher returns null stays as plain text and is
                    // missing from a later Tags read.
                    ReplaceTextWithToken(text);
                }
            }
        }

        private void ReplaceTextWithToken(string inputText, object token)
        {
            // Editing inlines below raises TextChanged again, and detaching the handler keeps the
            // replacement from re-entering on its own edits.
            TextChanged -= OnTokenTextChanged;

            // Once the Tags setter has cleared the blocks, the caret is in no paragraph; the text it
            // appended is then in the last one.
            var paragraph = CaretPosition.Paragraph ?? Document.Blocks.LastBlock as Paragraph;

            // Takes the first run that ends with the input. For example, with runs "x" and "ab;"
            // and the input "ab;", it takes the second.
            var run = paragraph.Inlines.FirstOrDefault(inline =>
            {
                var textRun = inline as Run;

                if (textRun == null)
                {
                    return false;
                }

                return textRun.Text.EndsWith(inputText);
            }) as Run;

            if (run != null)
            {
                var tokenContainer = CreateTokenContainer(inputText, token);

                paragraph.Inlines.InsertBefore(run, tokenContainer);

                // A run that is exactly the input is dropped whole; any other run is split around
                // the token.
                if (run.Text == inputText)
                {
                    paragraph.Inlines.Remove(run);
                }
                else
                {
                    // Keeps what follows the first occurrence after the token and what precedes it
                    // before the token, e.g. run "ab;x" with input "ab;" leaves "x", and run "x;ab;"
                    // leaves "x;".
                    int inputTextIndex = run.Text.IndexOf(inputText) + inputText.Length;

                    paragraph.Inlines.InsertBefore(tokenContainer, new Run(run.Text.Substring(0, inputTextIndex - inputText.Length)));
                    var textRun = new Run(run.Text.Substring(inputTextIndex));

                    paragraph.Inlines.InsertAfter(run, textRun);
                    paragraph.Inlines.Remove(run);
                }
            }
            
            TextChanged += OnTokenTextChanged;
        }

        private InlineUIContainer CreateTokenContainer(string inputText, object token)
        {
            // For example, "ab;" gives the tag "ab", while "ab" without a semicolon is kept as it
            // is.
            string tokenTag = inputText.EndsWith(";")
                ? inputText.Substring(0, inputText.Length - 1)
                : inputText;

            var container = new InlineUIContainer(new ContentPresenter
            {
                Content = token,
                ContentTemplate = TokenTemplate,
                Tag = tokenTag
            });
            
            // Puts the token's bottom on the bottom of the text line so it sits in line with the
            // surrounding text.
            container.BaselineAlignment = BaselineAlignment.TextBottom;

            return container;
        }
    }
}
