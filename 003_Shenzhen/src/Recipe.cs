using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using prirotra;
using prirotra.Game2D;
using prirotra.Tools;

namespace Shenzhen
{
    class Recipe
    {
        public IType[] Ingredients { get; private set; }
        public IType Output { get; private set; }

        public Recipe(IType output, params IType[] ingredients)
        {
            Output = output;
            Ingredients = ingredients;
        }

        /// <summary>
        /// This only checks that each stacked type appears somewhere in the recipe. It does not
        /// count duplicates, so two of the same piece still fit a recipe that lists it once.
        /// </summary>
        public bool CanFit(List<Ingredient> list)
        {
            foreach (var e in list)
            {
                for (int i = 0; i < Ingredients.Length; i++)
                {
                    if (Ingredients[i] == e.Type)
                        break;
                    // Reaching the last slot without a match means this entry is not in the
                    // recipe.
                    if (i + 1 == Ingredients.Length)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The recipe must already fit the list, and the new type must appear in it. For Cap,
        /// Fabric_ followed by CapBrand passes.
        /// </summary>
        public bool CanAdd(List<Ingredient> list, IType type)
        {
            if (!CanFit(list))
                return false;

            for (int i = 0; i < Ingredients.Length; i++)
            {
                if (Ingredients[i] == type)
                    return true;
            }

            return false;
        }
    }
}
