/*
 * Checks the phone recipe: CanAdd takes a part only as often as the recipe lists it and refuses
 * parts it does not list; CanFit refuses a list with two LCDs.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Shenzhen.Tests
{
	public class ShenzhenTests
	{
		static List<Ingredient> Items(params IType[] types)
		{
			return types.Select(t => new Ingredient(t)).ToList();
		}

		[Fact]
		public void RecipeTakesEachPartOnlyAsOftenAsItListsIt()
		{
			var phone = Master.Recipes[IType.Phone];
			Assert.True(phone.CanAdd(Items(IType.Chipset_, IType.LCD), IType.Battery));
			Assert.False(phone.CanAdd(Items(IType.Chipset_, IType.LCD), IType.LCD));
			Assert.False(phone.CanAdd(Items(IType.Chipset_, IType.LCD), IType.Lens));
			Assert.True(phone.CanFit(Items(IType.Battery, IType.Chipset_, IType.LCD)));
			Assert.False(phone.CanFit(Items(IType.Chipset_, IType.LCD, IType.LCD)));
		}
	}
}
