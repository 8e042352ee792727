/*
 * Contract for text elements that hold their colour as a Color and as a float vector, a font and
 * text, and place other elements inline at text indexes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tools.Draw2D
{
    public interface ITextElement
    {
        Color Colour { get; set; }
        Vector4 ColourFloat { get; set; }
        SpriteFont Font { get; set; }
        TextValue Text { get; set; }

        void AddInline(Element element, uint textIndex);
        void AddInline(Element element, uint textIndex, Vector2 elementOffset);
        void AddInline(Element element, uint textIndex, ref Vector2 elementOffset);
        bool RemoveInline(Element element);
        bool RemoveInlineAt(uint textIndex);
        void RemoveInlineChildren();
    }
}
