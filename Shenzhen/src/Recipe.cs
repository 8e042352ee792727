using System;
using System.Collections.Generic;
using System.Linq;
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
        /// Each stacked type must appear in the recipe at least as often as it is stacked, so two
        /// of the same piece do not fit a recipe that lists it once.
        /// </summary>
        public bool CanFit(List<Ingredient> list)
        {
            foreach (var e in list)
            {
                if (list.Count(o => o.Type == e.Type) > Ingredients.Count(t => t == e.Type))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// The recipe must already fit the list, and the new type must have a slot in it the list
        /// has not filled. For Cap, Fabric_ followed by CapBrand passes.
        /// </summary>
        public bool CanAdd(List<Ingredient> list, IType type)
        {
            if (!CanFit(list))
                return false;

            return list.Count(e => e.Type == type) < Ingredients.Count(t => t == type);
        }
    }
}
