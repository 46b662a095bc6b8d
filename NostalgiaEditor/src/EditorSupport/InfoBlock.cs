/*
 * Draws a horizontal card inside the style given to ApplyStyle: a 48 by 48 circular image button
 * on the left, and on the right a bold header, a word-wrapped body and any extra content. Header
 * and text are localization keys resolved through Localization.GetTextContent each time the card
 * is drawn. Subclasses react to the button through OnClicked and add controls below the body
 * through DrawExtraContent; both are empty here.
 */
using NostalgiaEditor;
using UnityEditor;
using UnityEngine;

namespace EditorSupport
{
    using Localization = NostalgiaEditor.Localization;
    internal class InfoBlock : IStyleApplicator
    {
        protected GUIContent image;
        protected string text;
        protected string header;

        public InfoBlock(Texture2D image, string header, string text)
        {
            // The image is wrapped in a GUIContent once, at construction, and reused on every
            // draw.
            this.image = new GUIContent(image);
            this.text = text;
            this.header = header;
        }

        protected virtual void OnClicked()
        {
        }

        protected virtual void DrawExtraContent()
        {
        }

        public void ApplyStyle(GUIStyle style)
        {
            using (new EditorGUILayout.HorizontalScope(style))
            {
                // ExpandHeight(false) keeps the button column at its content height instead of
                // stretching to fill the row.
                using (new EditorGUILayout.VerticalScope(Styles.noMargin, GUILayout.ExpandHeight(false)))
                {
                    GUILayout.Space(10);
                    if (EditorTools.CircleButton(image, GUILayout.Width(48), GUILayout.Height(48)))
                    {
                        OnClicked();
                    }
                    GUILayout.Space(10);
                }
                GUILayout.Space(5);
                using (new EditorGUILayout.VerticalScope(GUILayout.ExpandHeight(false)))
                {
                    GUILayout.Space(10);
                    GUILayout.Label(Localization.GetTextContent(header), Styles.largeBoldLabel);
                    GUILayout.Label(Localization.GetTextContent(text), EditorStyles.wordWrappedLabel);
                    // Runs after the body label, so subclass content always appears under the
                    // text.
                    DrawExtraContent();
                    GUILayout.Space(10);
                }
            }
        }
    }
}
