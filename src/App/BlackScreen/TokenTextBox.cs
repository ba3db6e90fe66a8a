namespace App.BlackScreen
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;

    /// <summary>
    /// Represents rich text box with customizable tokens which can be non-text elements displayed in
    /// text with the help of special template DataTemplate (which is TokenTemplate datafield).
    /// </summary>
        public sealed class TokenTextBox : RichTextBox
        {
            /// <summary>
            /// Every text change, including those made by SetTokens and AppendText, runs the token
            /// factory on the text before the caret.
            /// </summary>
            public TokenTextBox()
            {
                this.TextChanged += this.HandleTextChanged;
            }

            private Func<string, object> tokenFactory;

            public Func<string, object> GetTokenFactory()
            {
                return this.tokenFactory;
            }

            public void SetTokenFactory(Func<string, object> factory)
            {
                this.tokenFactory = factory;
            }

            public static readonly DependencyProperty TokenTemplateProperty =
                DependencyProperty.Register("TokenTemplate", typeof(DataTemplate), typeof(TokenTextBox));

            public DataTemplate TokenTemplate
            {
                get { return (DataTemplate)this.GetValue(TokenTemplateProperty); }
                set { this.SetValue(TokenTemplateProperty, value); }
            }

            private void HandleTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
            {
                // Only the run immediately before the caret is checked, so a token typed in the
                // middle of earlier text is matched against that run alone.
                this.ProcessText(this.CaretPosition.GetTextInRun(LogicalDirection.Backward));
            }

            private void ProcessText(string text)
            {
                // Without a factory no text is ever converted, and the box behaves as a plain rich
                // text box.
                if (this.GetTokenFactory() == null)
                {
                    return;
                }

                // The factory returns null for text that is not yet a complete token; a non-null
                // value replaces the text with a templated element.
                var token = this.GetTokenFactory().Invoke(text);

                if (token != null)
                {
                    this.InsertToken(text: text, token: token);
                }
            }

            /// <summary>
            /// Only the caret's paragraph is scanned, and only presenters carrying a non-empty
            /// string tag count, so plain text is never returned.
            /// </summary>
            public IEnumerable<string> GetTokens()
            {
                var tokens = new List<string>();
                var paragraph = this.CaretPosition.Paragraph;
                if (paragraph == null)
                {
                    return tokens;
                }

                foreach (var container in paragraph.Inlines.OfType<InlineUIContainer>())
                {
                    var presenter = container.Child as ContentPresenter;
                    if (presenter != null)
                    {
                        var tag = presenter.Tag as string;
                        if (!string.IsNullOrEmpty(tag))
                        {
                            tokens.Add(tag);
                        }
                    }
                }

                return tokens;
            }

            /// <summary>
            /// Clearing first means the given tokens replace the whole document rather than adding
            /// to it. Each token gets ", " appended so the factory can recognise it as complete.
            /// </summary>
            public void SetTokens(IEnumerable<string> tokens)
            {
                this.Document.Blocks.Clear();

                foreach (var token in tokens)
                {
                    var text = token + ", ";

                    this.AppendText(text);
                    // Called directly because the caret may not sit after the appended text, so
                    // the TextChanged handler cannot be relied on.
                    this.ProcessText(text);
                }
            }

            private void InsertToken(string text, object token)
            {
                // Unhooked while the inlines are rebuilt so the edits below do not re-enter token
                // processing; restored at the end.
                this.TextChanged -= this.HandleTextChanged;

                // Once SetTokens has cleared the blocks, the caret is in no paragraph; the text it
                // appended is then in the last one.
                var paragraph = this.CaretPosition.Paragraph ?? this.Document.Blocks.LastBlock as Paragraph;
                // Uses the first run containing the text, so if the same text appears twice, the
                // earlier occurrence is replaced.
                var run = paragraph.Inlines.FirstOrDefault(i => i.ContentStart.GetTextInRun(LogicalDirection.Forward).Contains(text)) as Run;
                if (run != null)
                {
                    var container = this.CreateTokenContainer(text, token);

                    paragraph.Inlines.InsertBefore(run, container);
                    // When the run is exactly the token text, the run is dropped. Otherwise the
                    // parts before and after the first match are kept around the token. For
                    // "ab, cd" with text "ab, ", the rest is "cd"; for "x ab, " it is "x " before
                    // the token.
                    if (run.Text == text)
                    {
                        paragraph.Inlines.Remove(run);
                    }
                    else
                    {
                        var restStart = run.Text.IndexOf(text) + text.Length;

                        paragraph.Inlines.InsertBefore(container, new Run(run.Text.Substring(0, restStart - text.Length)));
                        var rest = new Run(run.Text.Substring(restStart));
                        paragraph.Inlines.InsertAfter(run, rest);
                        paragraph.Inlines.Remove(run);
                    }
                }

                this.TextChanged += this.HandleTextChanged;
            }

            private InlineUIContainer CreateTokenContainer(string text, object token)
            {
                // Drops the trailing ", ", so "red, " is tagged "red"; other text is tagged
                // unchanged.
                var tag = text.EndsWith(", ") ? text.Substring(0, text.Length - 2) : text;

                var presenter = new ContentPresenter
                            {
                                Content = token,
                                ContentTemplate = this.TokenTemplate,
                                Tag = tag
                            };

                var container = new InlineUIContainer(presenter)
                            {
                                BaselineAlignment = BaselineAlignment.TextBottom
                            };
                return container;
            }
        }
    }
