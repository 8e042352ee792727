// SKELETON: temporary, member-complete declarations (from the census) of types that are still missing,
// so the tree compiles while each area writes the real type. Delete a type here when its real file lands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Lidgren.Network;
using prirotra.Tools;
using prirotra.Game2D;
using prirotra.Game3D;
using prirotra.Interface;
using prirotra.Network;
using prirotra.Generation;

namespace prirotra.Game3D
{
	public abstract class Camera3DController
	{
		public Camera3D Camera { get; set; }
		public CameraLookMode LookMode { get; set; }
		public virtual bool CheckCenterMouse() { throw prirotra.Skeleton.Missing(); }
		public virtual void Update(GTime gt) { }
		public virtual void UpdateFromCamera() { }
	}
	public class CamPlanefly : Camera3DController
	{
		public CamPlanefly(PlayerIndexExt index) { }
	}
	public class Camera3DRenderer
	{
		public Camera3DRenderer(Camera3D camera) { }
		public float FrustumLengthOverride { get; set; }
		public void SetSelectionBox(Rectangle box) { }
		public void Update() { }
		public void Draw(ref Matrix view, ref Matrix projection, bool mouseRay, bool centerRay, Texture2D projectedSceneRenderTarget) { }
	}
}
