/*
 * Holds one on-screen button as a mutable record: an identifier fixed at construction, plus text,
 * placement, size, colours, alignment and flags. Callers set these fields directly or through the
 * longer constructors.
 */
using System;

namespace LiveForSpeed.InSim.Garnelin
{
    public class Button
    {
        /// <summary>
        /// Readonly, so the identifier can only be chosen in a constructor, and every overload
        /// below takes it as its first argument.
        /// </summary>
        public readonly Byte ClickID;
        public string Text = "";
        public int Left = 90; // Default values.
        public int Top = 98;
        public int Width = 20;
        public int Height = 5;
        public Enums.BTN_TEXT_COL TextColour;
        public Enums.BTN_BACK_COL BackColour;
        public Enums.BTN_TEXT_ALI TextAlignment;
        public bool Clickable;
        public bool AlwaysVisible;
        public int NumChars;
        public string Caption = "";
        public bool Initialize;

        public Button(Byte clickID)
        {
            this.ClickID = clickID;
        }

        /// <summary>
        /// Leaves both colours and the alignment at their enum's zero value, and leaves Caption,
        /// NumChars and the remaining flags at their field defaults.
        /// </summary>
        public Button(Byte clickID, string text, int left, int top, int width, int height, bool clickable)
        {
            this.ClickID = clickID;
            this.Text = text;
            this.Left = left;
            this.Top = top;
            this.Width = width;
            this.Height = height;
            this.Clickable = clickable;
        }

        /// <summary>
        /// Same as the previous overload, but also sets the background colour and text alignment;
        /// the text colour still stays at its enum's zero value.
        /// </summary>
        public Button(Byte clickID, string text, int left, int top, int width, int height, bool clickable, Enums.BTN_BACK_COL backcolor, Enums.BTN_TEXT_ALI textalign)
        {
            this.ClickID = clickID;
            this.Text = text;
            this.Left = left;
            this.Top = top;
            this.Width = width;
            this.Height = height;
            this.Clickable = clickable;
            this.BackColour = backcolor;
            this.TextAlignment = textalign;
        }
    }
}
