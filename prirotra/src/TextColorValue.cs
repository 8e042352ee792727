/*
 * Pairs a label and a colour with three float values, of which only Value can be eased toward a
 * target.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace prirotra
{
    public class TextColorValue
    {
        public string Text;
        public Color Color;
        public float Value;
        public float Value2;
        public float Value3;

        public TextColorValue(string text, Color color, float value, float value2, float value3)
        {
            Text = text;
            Color = color;
            Value = value;
            Value2 = value2;
            Value3 = value3;
        }

        public void ChangeValue(float Target, float innertia)
        {
            // Moves by the fraction innertia of the remaining gap: going from 0 toward 10 with
            // 0.25 gives 2.5, then 4.375. A value of 1 jumps straight to the target.
            Value += (Target - Value) * innertia;
        }
    }
}
