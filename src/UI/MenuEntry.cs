/*
 * A text line in a menu screen: it sizes itself from the menu font so layout code can place it,
 * draws outlined text at Position, and forwards a selection to Selected listeners.
 */
using System;
using Microsoft.Xna.Framework;

namespace LorreNor.KingSwing.UI
{
    public class MenuEntry
    {
        public const float Padding = 8f;      
        public static readonly Color Color = new Color(249, 238, 227);

        private string mText;
        
        public MenuEntry(Screen owner, string text, string desc)
        {
            Owner = owner;
            Text = text;
            Description = desc;
            // Height is the font's line spacing plus 8 units of padding and is fixed at
            // construction; UIManager.MenuFont must be loaded first.
            Height = UIManager.MenuFont.LineSpacing + Padding;
        }

        public event EventHandler<EventArgs> Selected;

        public Screen Owner { get; private set; }
        public string Text
        {
            get { return mText; }
            set
            {
                // Width is remeasured only when the text changes; null text gives a width of 0.
                if (mText != value)
                {
                    mText = value;
                    Width = value != null ? UIManager.MenuFont.MeasureText(value).X : 0f;
                }
            }
        }
        public string Description { get; set; }
        public Vector2 Position { get; set; }
        public float Width { get; private set; }
        public float Height { get; private set; }

        public virtual void Draw(Graphics graphics)
        {
            graphics.DrawOutlinedText(UIManager.MenuFont, Text, Color.Black, Color.White, Position);
        }
        
        /// <summary>
        /// Internal, so only code in this assembly can fire Selected; without subscribers it does
        /// nothing.
        /// </summary>
        internal void InvokeSelected()
        {
            if (Selected != null)
                Selected(this, EventArgs.Empty);
        }
    }
}
