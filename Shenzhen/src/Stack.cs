/*
 * An ingredient that collects other ingredients toward a recipe and turns into that recipe's
 * output when the set is complete. TryAdd accepts an item only if some recipe can still take it,
 * and removes the item from the world when it does. When the contents exactly fill a recipe, the
 * stack leaves the world and the output ingredient appears at its position. Draw shows the
 * contents in place of a stack sprite.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using prirotra;


namespace Shenzhen
{
    class Stack : Ingredient
    {
        List<Ingredient> Ingredients = new List<Ingredient>();

        public Stack() : base(IType.Stack)
        {
        }

        public override void Draw(Frame frame, SpriteBatch sb)
        {
            // Each item inside is drawn at 70% scale and offset 6 px diagonally per index, by
            // switching the stack's own sprite to that item's animation.
            for (int i = 0; i < Ingredients.Count; i++)
            {
                Sprite.Play(Ingredients[i].Type.ToString(), 1);
                Sprite.Scale = new Vector2(0.7f, 0.7f);
                Sprite.Draw(sb, new Vector2(Position.X + i * 6, Position.Y + i * 6));
            }
        }

        /// <summary>
        /// Shared scratch list of candidate recipes, rebuilt on every TryAdd call.
        /// </summary>
        static List<Recipe> recs = new List<Recipe>();

        public bool TryAdd(Ingredient ingredient)
        {
            recs.Clear();
            foreach (var kvp in Master.Recipes)
                recs.Add(kvp.Value);
            foreach (var i in Ingredients)
            {

                for (int r = recs.Count - 1; r >= 0; r--)
                {
                    if (!recs[r].CanFit(Ingredients))
                        recs.RemoveAt(r);
                }
            }

            // Keeps the recipes with a free slot for the new type: a stack holding a Box that
            // receives a Camera leaves BoxedCamera among them.
            for (int r = recs.Count - 1; r >= 0; r--)
                if (!recs[r].CanAdd(Ingredients, ingredient.Type))
                    recs.RemoveAt(r);

            if (recs.Count > 0)
            {
                ingredient.World.Remove(ingredient);
                Ingredients.Add(ingredient);

                bool dupe = false;
                // A recipe matches when it has as many parts as the stack and the contents fit it:
                // Box plus Camera is replaced by a BoxedCamera. A second match only logs a
                // warning.
                foreach (var kvp in Master.Recipes)
                    if (Ingredients.Count == kvp.Value.Ingredients.Length)
                    {
                        if (kvp.Value.CanFit(Ingredients))
                        {
                            if(dupe)
                                Logger.Warning("Duplicate recipe combination!");
                            var w = World;
                            World.Remove(this);
                            World.Add(new Ingredient(kvp.Value.Output) {World = w, Position = Position });
                            dupe = true;
                        }
                    }

                return true;
            }

            return false;
        }
    }
}
