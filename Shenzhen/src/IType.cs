/*
 * Names the item kinds as an enum with no explicit values, so each member is numbered in
 * declaration order from zero, starting with Fabric.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using prirotra;

namespace Shenzhen
{
	enum IType
	{
		Fabric,
			Fabric_,
		Garbage,
		LED,
			LED_,
		Chipset,
			Chipset_,
		LCD,
		Lens,
		Battery,
		Plastic,
		Metal,
			Metal_,
		CapBrand,
		ShoeBrand,
		GameStationBody,
		CameraBody,

		/// <summary>
		/// Cap through PackedPhone follow the parts above in declaration order.
		/// </summary>
		Cap,
		Shoes,
		Phone,
		GameStation,
		Camera,
		Stack,
		Box,
		BoxedCap,
		BoxedShoes,
		BoxedCamera,
		BoxedGameStation,
		BoxedPhone,
		PackedCap,
		PackedShoes,
		PackedCamera,
		PackedGameStation,
		PackedPhone
	}
}
